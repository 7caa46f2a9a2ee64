/*
 * A parking-marker trigger. While the vehicle stays inside, an image fills at 0.25 per second, so
 * about four seconds. When it is full, the car is frozen and controls hidden. Then either the
 * seated passenger is dropped off (door animation, camera swap, counters advanced, taxiState set
 * for Gameplay) or a sibling Passenger starts boarding.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Parking : MonoBehaviour
{

	private Image parkingFiller;
	public GameObject RCCCanvas;
	public GameObject parkingFillerGameObject;

	// Use this for initialization
	void Start ()
	{
		parkingFiller = parkingFillerGameObject.GetComponent<Image> ();
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.CompareTag ("Vehicle")) {
			parkingFiller.enabled = true;
			// Entering resets the fill, so leaving and coming back restarts the four-second wait.
			parkingFiller.fillAmount = 0;
		}

	}

	void OnTriggerExit (Collider other)
	{
		if (other.gameObject.CompareTag ("Vehicle")) {
			// OnTriggerStay checks enabled, so leaving halts progress.
			parkingFiller.enabled = false;
		}

	}
	
	void OnTriggerStay (Collider other)
	{

        

		if(parkingFiller.enabled && other.gameObject.CompareTag ("Vehicle"))
		{
			if(parkingFiller.fillAmount < 1) {
				parkingFiller.fillAmount +=  .25f * Time.deltaTime;
			} else
			{
				other.gameObject.GetComponent<Rigidbody>().isKinematic = true;
				RCCCanvas.SetActive(false);
				// Disabling the filler makes this completion branch run once instead of every
				// frame.
				parkingFiller.enabled= false;
		if (FindObjectOfType<Car>().passengerSeated) {
					FindObjectOfType<Car> ().doorAnimator.enabled = true;
					StartCoroutine (GetOutOfCar ());
					StartCoroutine (Delay ());
				} else {
			                    // The Passenger is looked up under this marker's parent. Without
			                    // one, the car is released and controls come back.
			                    if (transform.parent.GetComponentInChildren<Passenger>()) {
                        transform.parent.GetComponentInChildren<Passenger>().enabled = true;
                        transform.parent.GetComponentInChildren<Passenger>().shouldStartAnimating = true;
                       
                        StartCoroutine(DisableGameObject());
                    } else { 
                        other.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                        RCCCanvas.SetActive(true);                    
                    }                   
                }
            } 			
        }
	}

    private IEnumerator DisableGameObject()
    {
		yield return new WaitForSeconds (1);
		// Hides this marker one second after boarding starts.
		gameObject.SetActive( false);


    }
    private IEnumerator Delay(){

		yield return new WaitForSeconds (1);
		// One second after the door starts opening, shows the exiting model and switches to the
		// stop's camera.
		FindObjectOfType<Car> ().exitingCharacter.SetActive (true);
		FindObjectOfType<Car> ().myCamera.SetActive(true);
		FindObjectOfType<Car> ().mainCamera.SetActive(false);
	}
	private IEnumerator GetOutOfCar()
	{

		// Waits 4.71 seconds for the door animation.
		yield return new WaitForSeconds (4.71f);
		FindObjectOfType<Car> ().doorAnimator.enabled = false;
		FindObjectOfType<SoundManager> ().PlaySound (6);
		FindObjectOfType<Car> ().doorAnimator.gameObject.transform.localEulerAngles = Vector3.zero;
		Variables.stopNumber++;
		Variables.passengerNumber++;
		// Example: with 4 cameras, the drop at stop 3 raises stopNumber to 4, which selects
		// ReachedDestination, and Gameplay then completes the level. Otherwise ReachedNowPicking
		// makes Gameplay load the next pickup.
		if (Variables.stopNumber <FindObjectOfType<Gameplay>().levels[GameConfiguration.levelSelected].cameras.Length) {
			Gameplay.taxiState = (int)Gameplay.TaxiState.ReachedNowPicking;
			FindObjectOfType<Car> ().passengerSeated = false;
			for (int i = 0; i < FindObjectOfType<Car>().characters.Length; i++) {
					FindObjectOfType<Car> ().characters [i].SetActive (false);
			}	
		} else {
			Gameplay.taxiState = (int)Gameplay.TaxiState.ReachedDestination;
		}
		RCCCanvas.SetActive (true);
		FindObjectOfType<Car> ().myCamera.SetActive(false);
		FindObjectOfType<Car> ().mainCamera.SetActive(true);
		// Hides the marker last, after the camera and controls are restored.
		gameObject.SetActive (false);
	}
}
