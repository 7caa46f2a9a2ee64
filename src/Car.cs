/*
 * Runs the taxi's door, camera and passenger-model handling at each stop. Start caches the door
 * animator by tag, keeps it disabled, and points the RCC camera at the vehicle. Gameplay sets
 * enteringCharacter and myCamera for each stop. The coroutines time the door animation and sounds.
 * AnimationFinished ends a pickup by restoring driving, advancing the stop counter and asking
 * Gameplay to load the next stop.
 */
using UnityEngine;
using System.Collections;

public class Car : MonoBehaviour
{
    public GameObject enteringCharacter;
    public GameObject exitingCharacter;
    public GameObject mainCamera;
    public GameObject myCamera;
    public GameObject[] characters;
    [HideInInspector]
    public bool passengerSeated;
     [HideInInspector]
    public Animator doorAnimator;
    public Points[] pointsToLocateDoor;
    void Start()
    {
       doorAnimator = GameObject.FindGameObjectWithTag("DoorAnimator").GetComponent<Animator>();
       // Kept disabled so the door stays shut until Delay or Parking turns the animator on.
       doorAnimator.enabled = false;
       exitingCharacter.SetActive(false);      
       mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
       mainCamera.GetComponent<RCC_Camera>().SetPlayerCar(GameObject.FindGameObjectWithTag("Vehicle"));
    }
    public void Reset()
    {
        exitingCharacter.SetActive(false);
        gameObject.GetComponent<Rigidbody>().isKinematic = false;
        passengerSeated = false;
        enteringCharacter.SetActive(true);
        
        // Resets the door's rotation because disabling the animator leaves the door at whatever
        // angle it reached.
        doorAnimator.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);

        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        mainCamera.GetComponent<RCC_Camera>().SetPlayerCar(GameObject.FindGameObjectWithTag("Vehicle"));

        // Picks the exiting model by name. Characters before the first match are hidden and the
        // matching one becomes exitingCharacter. For example, a match at index 2 hides indexes 0
        // and 1. Without a match, every checked character is hidden and exitingCharacter keeps its
        // old value.
        for (int i = 0; i < FindObjectOfType<Gameplay>().characters.Length; i++)
        {
            if (enteringCharacter.name.Equals(characters[i].name))
            {
                exitingCharacter = characters[i];
                break;
            }
            else
            {
                characters[i].SetActive(false);
            }
        }
    }
    public IEnumerator DoorAnimationTime()
    {
        // Waits 5.51 seconds, then stops the door animation and plays sound 6.
        yield return new WaitForSeconds(5.51f);
        doorAnimator.enabled = false;
        FindObjectOfType<SoundManager>().PlaySound(6);

    }
    public IEnumerator Delay()
    {
        // After 0.8 seconds, starts the door animation and plays sound 5.
        yield return new WaitForSeconds(.8f);
        doorAnimator.enabled = true;
        FindObjectOfType<SoundManager>().PlaySound(5);

    }
    public void changeExitingCharacter()
    {
        for (int i = 0; i < FindObjectOfType<Gameplay>().characters.Length; i++)
        {
            if (enteringCharacter.name.Equals(characters[i].name))
            {
                exitingCharacter = characters[i];
                break;
            }
            else
            {
                characters[i].SetActive(false);
            }
        }
        // The matched model is hidden until Parking.Delay shows it at the drop-off.
        exitingCharacter.SetActive(false);  

    }
    public IEnumerator AnimationFinished()
    {
        // Waits 8 seconds for boarding to finish.
        yield return new WaitForSeconds(8);
        FindObjectOfType<Passenger>().shouldStartAnimating = false;
        // Parking reads passengerSeated at the next marker to choose the drop-off branch.
        passengerSeated = true;
        enteringCharacter.SetActive(false);
        // Releases the car that Parking froze when the marker filled.
        gameObject.GetComponent<Rigidbody>().isKinematic = false;
        FindObjectOfType<Gameplay>().RCCCanvas.SetActive(true);
        mainCamera.SetActive(true);
        myCamera.SetActive(false);
        doorAnimator.gameObject.transform.localEulerAngles = Vector3.zero;
        // Moves from the pickup stop (even) to its drop-off stop (odd) before LoadNextBusStop
        // reads the counter.
        Variables.stopNumber++;
        for (int i = 0; i < FindObjectOfType<Gameplay>().characters.Length; i++)
        {
            if (enteringCharacter.name.Equals(characters[i].name))
            {
                exitingCharacter = characters[i];
                break;
            }
            else
            {
                characters[i].SetActive(false);
            }
        }
        FindObjectOfType<Gameplay>().LoadNextBusStop();
        FindObjectOfType<SoundManager>().StartMusic();
    }
}
