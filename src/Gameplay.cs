/*
 * Drives a taxi level. LoadVehicle places the chosen car and calls LaunchLevel, which resets the
 * counters and loads the first stop. Each frame, Update advances the static taxiState, counts down
 * the timer in mode 1, and calls UIScript exactly once for a win or a failure. Parking moves
 * taxiState forward after a drop-off. Car and Parking move the stop counter, and LoadNextBusStop
 * turns each stop's markers, models and camera on or off from those counters.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gameplay : MonoBehaviour
{
	[System.Serializable]
	public class Vehicle
	{
		public int VehicleNumber;
		public GameObject vehiclePrefab;
		public int MaxSpeed;
		public bool isUnlocked;
		public int gameCreditsCost;
		public int realCreditsCost;
	}

	/// <summary>
	/// Stored as an int in the static taxiState so Parking can set it without holding a Gameplay
	/// reference.
	/// </summary>
	public  enum TaxiState
	{
		GoingToPick,
		ReachedToCivilian,
        CivilianSeated,
        GoingToDrop,
        ReachedDestination,
        ReachedNowPicking,
        Fallen,
        Finish,
    };


	public bool shouldProduceParticles;
	public static int taxiState = (int)TaxiState.GoingToPick;

	public GameObject UI;
	public GameObject RCCCanvas;
	public GameObject mainCamera;
	public GameObject parkingBarriers;
    public GameObject[] RoadBlocks;
	public Level[] levels;
	public Vehicle[] vehicles;
	public GameObject[] characters;
	private bool reachedDestination;
	private Transform vehicleTransform;
	public UIScript uiscript;
	public int coins;
	public Text timer;

    /// <summary>
    /// Counts down only in mode 1. It holds 5 until LaunchLevel loads the level's time.
    /// </summary>
    private float timeRemaining = 5f,
                timeForLevel;
	public bool rainBool, rainStormBool, snowFallBool, snowStormBool;
	private bool gameoverOnce;

	/// <summary>
	/// Does nothing once levelSelected reaches totalLevels. Otherwise it resets the stop and
	/// passenger counters, stops the car, shows only the selected level's object, and loads the
	/// first stop.
	/// </summary>
	public void LaunchLevel()
	{

		if(GameConfiguration.levelSelected < GameConfiguration.totalLevels){
		Variables.stopNumber =0;
		Variables.passengerNumber =0;
		// vehicleTransform must already be set by LoadVehicle, or this line has no transform to
		// read.
		Rigidbody c_Rigidbody = vehicleTransform.gameObject.GetComponent<Rigidbody>();
		c_Rigidbody.velocity = Vector3.zero;
		c_Rigidbody.angularVelocity = Vector3.zero;
       
        GameConfiguration.gameState = 0;
		reachedDestination = false;
        timeRemaining = levels[GameConfiguration.levelSelected].time;
        taxiState = (int)TaxiState.GoingToPick;
        timeForLevel = 0;
	
		// Playing a level marks it unlocked.
		if(!levels[GameConfiguration.levelSelected].isUnlocked)
		{ 
			levels[GameConfiguration.levelSelected].isUnlocked = true;
		}

			for (int i = 0; i < levels.Length; i++) {
						if (i == GameConfiguration.levelSelected) {
								levels[GameConfiguration.levelSelected].levelObject.SetActive (true);
						} else {
								levels [i].levelObject.SetActive (false);
						}
				}


			mainCamera.GetComponent<RCC_Camera> ().SetPlayerCar (GameObject.FindGameObjectWithTag ("Vehicle"));

		if(GameConfiguration.gameMode == 1)
		{
                           timer.text = Mathf.FloorToInt(timeRemaining).ToString();
			timer.enabled = true;
			// A level whose time is zero or less fails at once in timed mode.
			if (timeRemaining <= 0 && taxiState != (int)TaxiState.ReachedDestination) 
			{
						GameConfiguration.gameState= 1;
		    }
		}else{
			timer.gameObject.SetActive(false);
		}

				   LoadNextBusStop ();
				   FindObjectOfType<SoundManager> ().PlayMusic (1);
		}

	}
	/// <summary>
	/// Stops alternate. Even stopNumber is a pickup, odd is its drop-off, and cameras.Length is the
	/// stop count. passengerNumber rises only after a drop-off, so pickup 2k uses passenger k.
	/// Example: stop 2 with passenger 1 hides dropingPos[0] and shows pickingPos[1],
	/// parkingMarker[2] and characters[1]. Stop 3 hides pickingPos[1] and shows dropingPos[1] and
	/// parkingMarker[3].
	/// </summary>
	public void LoadNextBusStop()
	{
        timer.text = Mathf.FloorToInt(timeRemaining).ToString();
        if ( Variables.stopNumber < levels[GameConfiguration.levelSelected].cameras.Length)
		{
		 	if(Variables.stopNumber %2 == 0)
			{ //picking
		    
				// The first pickup has no earlier drop-off marker to hide.
				if(Variables.stopNumber != 0)
				{
					levels[GameConfiguration.levelSelected].dropingPos[Variables.passengerNumber -1].SetActive(false);
				}
				levels[GameConfiguration.levelSelected].pickingPos[Variables.passengerNumber].SetActive(true);
				levels[GameConfiguration.levelSelected].parkingMarker[Variables.stopNumber].SetActive(true);
				characters [Variables.passengerNumber].SetActive (true);
				levels [GameConfiguration.levelSelected].dropingPos [Variables.passengerNumber].SetActive (false);
		    }
			else
			{ //droping
  
				levels[GameConfiguration.levelSelected].pickingPos[Variables.passengerNumber].SetActive(false);
				levels[GameConfiguration.levelSelected].dropingPos[Variables.passengerNumber].SetActive(true);
				levels[GameConfiguration.levelSelected].parkingMarker[Variables.stopNumber].SetActive(true);
			  
			} 
		
		
			// Gives Car this stop's civilian and camera, then syncs its exiting model to that
			// civilian.
			FindObjectOfType<Car>().enteringCharacter = levels[GameConfiguration.levelSelected].civilians[Variables.passengerNumber];
			FindObjectOfType<Car>().myCamera = levels [GameConfiguration.levelSelected].cameras [Variables.stopNumber];
		
			FindObjectOfType<Car>().changeExitingCharacter();
		}
	
	}
	/// <summary>
	/// Shows only the selected vehicle and moves it to the level's start pose before LaunchLevel,
	/// which needs vehicleTransform set.
	/// </summary>
	public void LoadVehicle()
	{
		for(int i=0;i<vehicles.Length;i++)
		{
			if(i == GameConfiguration.vehicleSelected)
			{
				vehicles[GameConfiguration.vehicleSelected].vehiclePrefab.SetActive(true);
			}else{
				vehicles[i].vehiclePrefab.SetActive(false);
			}
		}
		parkingBarriers.SetActive(true);
        vehicleTransform = vehicles[GameConfiguration.vehicleSelected].vehiclePrefab.transform;
		vehicleTransform.position = levels[GameConfiguration.levelSelected].startingPos.transform.position;
		vehicleTransform.rotation = levels[GameConfiguration.levelSelected].startingPos.transform.rotation;
		LaunchLevel();
		FindObjectOfType<SoundManager> ().CarSelected ();
	
	}
	void Update(){

       
        shouldProduceParticles = rainBool || rainStormBool || snowFallBool || snowStormBool;

        // timeForLevel keeps growing every frame; nothing shown reads it.
        timeForLevel += Time.deltaTime;
        timer.text = Mathf.FloorToInt(timeRemaining).ToString();		//UI Timer
	// The state machine advances only while the level hasn't failed and after LoadVehicle has run.
	if (GameConfiguration.gameState != 1 && vehicleTransform != null) 
		{
			switch (taxiState) {
			case (int)TaxiState.GoingToPick:
				// Arrival means being within 15 units of the pickup position.
				if (Mathf.Abs (Vector3.Distance (vehicleTransform.position, levels [GameConfiguration.levelSelected].pickingPos [Variables.passengerNumber].transform.position)) < 15) {
					taxiState = (int)TaxiState.ReachedToCivilian;
				}
				if (GameConfiguration.gameMode == 1) {
                                    timeRemaining -= Time.deltaTime;
				}
				break;
			// ReachedToCivilian and CivilianSeated each last one frame, so GoingToDrop follows two
			// frames after arrival. Only Parking moves it on from there.
			case (int)TaxiState.ReachedToCivilian:
				taxiState = (int)TaxiState.CivilianSeated;

				break;
			case (int)TaxiState.CivilianSeated:
				taxiState = (int)TaxiState.GoingToDrop;
				break;
			case (int)TaxiState.GoingToDrop:
				if (GameConfiguration.gameMode == 1) {
                                    timeRemaining -= Time.deltaTime;
				}
				break;
			case (int)TaxiState.ReachedDestination:
				// reachedDestination is true for just this frame, because Finish clears it on the
				// next one. The win check later in this same Update still sees it.
				reachedDestination = true;
				taxiState = (int)TaxiState.Finish;

				break;
			// Set by Parking after a drop-off when stops remain. This loads the next pickup and
			// unfreezes the car.
			case (int)TaxiState.ReachedNowPicking:
				taxiState = (int)TaxiState.GoingToPick;
				LoadNextBusStop ();
				FindObjectOfType<Car> ().GetComponent<Rigidbody> ().isKinematic = false;
				break;
			case (int)TaxiState.Finish:
				reachedDestination = false;
				break;
			}
		
		}

			// gameoverOnce makes sure LevelFailed or LevelComplete fires at most once.
			if (GameConfiguration.gameState == 1 && !gameoverOnce )
			{
				gameoverOnce = true;
				uiscript.LevelFailed();
			}
    // Fires once the timer falls below one second. For example, 0.9 floors to 0, and the level
    // fails unless the destination was reached this frame.
    if (Mathf.FloorToInt(timeRemaining) == 0 )
    {
        if (!reachedDestination || GameConfiguration.gameState == 1)
        {
            if (!gameoverOnce)
            {
                gameoverOnce = true;
                uiscript.LevelFailed();
            }
        }
    }
    // A win needs at least one whole second left, no failure, and reachedDestination set in this
    // frame.
    if (Mathf.FloorToInt(timeRemaining) > 0 && reachedDestination && (GameConfiguration.gameState == 0) && !gameoverOnce)
    {
        uiscript.addCash = true;
        gameoverOnce = true;
        uiscript.LevelComplete();
    }

	}
}
