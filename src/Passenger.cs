using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Passenger : MonoBehaviour
{
    [HideInInspector]
    public Animation animations;
    bool shouldTraverseMorePoints = true;
    [HideInInspector]
    public bool shouldStartAnimating;
    Car carScript;
    List<Points> targetPoints;
    Transform door;
    GameObject vehicle;
    void Start()
    {
        //Assign the animations
        animations = GetComponent<Animation>();
    }
    //Update is called per frame
    void Update()
    {
        // carScript stays null until an active, enabled Car is found. If several match, the last
        // one in the array is kept.
        if (carScript)
        {
            //Starts to animate the character
            if (shouldStartAnimating)
            {
                // The cameras are swapped on every frame while animating, not just once.
                carScript.myCamera.SetActive(true);
                carScript.mainCamera.SetActive(false);

                // While this flag stays true, this runs every frame. The first run only builds the
                // point list, so walking starts on the next frame.
                shortestPathCalculator();
            }
        }
        else
        {
            //Find the active Vehicle game object with an enabled Car script attached
            var activeCars = GameObject.FindGameObjectsWithTag("Vehicle");
            for (int i = 0; i < activeCars.Length; i++)
            {
                if (activeCars[i].activeInHierarchy && activeCars[i].GetComponent<Car>().enabled)
                {
                    carScript = activeCars[i].GetComponent<Car>();
                }
            }
        }
    }

    //This function calculates which door the character should walk to by calculating the distance to the doors
    private void shortestPathCalculator()
    {
        if (targetPoints != null)
        {
            //Based on the characters distance to the doors it moves it to the closest door
            if (shouldTraverseMorePoints)
            {       
                //movement
                carScript = FindObjectOfType<Car>();

                //Take the distance from door to player
                foreach (Points pointsInList in carScript.pointsToLocateDoor)
                {
                    //Mathf absolute structure returns the absolute value of the given float
                    //An absolute value is the distance between zero and the number, meaning they are always positive
                    pointsInList.distanceFromCharacter = Mathf.Abs(Vector3.Distance(pointsInList.point.position, transform.position));
                }
                //LINQ type method OrderBy sorts a collection in ascending order
                targetPoints = targetPoints.OrderBy(p => p.distanceFromCharacter).ToList();

                //Turn towards the closest point and move towards it
                transform.LookAt(targetPoints[0].point);
                // The speed is 1.5 units per second. At 60 fps that is 0.025 units per frame.
                transform.position = Vector3.MoveTowards(transform.position, targetPoints[0].point.position, Time.deltaTime * 1.5f);
            }

            //Walk until the closest point is reached, then mark it as reached
            if (!transform.position.Equals(targetPoints[0].point.position))
            {
                animations.CrossFade("Walk");
            }
            else
            {
                // This relies on exact equality. MoveTowards lands exactly on the target once the
                // remaining distance is below one step.
                targetPoints[0].isTrue = true;
            }

            //Check if the closest point is the left point
            if (targetPoints[0].point.gameObject.name == "Left")
            {
                // From here on, the nearest point is no longer re-sorted or walked to, and the
                // boarding timer is started only on the first of these frames.
                if (shouldTraverseMorePoints)
                    StartCoroutine(FindObjectOfType<Car>().AnimationFinished());
                shouldTraverseMorePoints = false;

                if (!vehicle)
                {
                    vehicle = GameObject.FindGameObjectWithTag("Vehicle");
                }
                //Only walk to the door when the vehicle's rigidbody is kinematic
                if (vehicle.GetComponent<Rigidbody>().isKinematic)
                {       
                    #region Target based animation
                    //Now check the final position of the door and make sure the passenger enter the car from the backseat
                    animations.gameObject.transform.Translate(Vector3.forward * Time.deltaTime * 1.5f);

                    //Find the door only once
                    if (!door)
                    {
                        // Only the first object tagged Door is used.
                        door = GameObject.FindGameObjectWithTag("Door").GetComponent<Transform>();
                    }
                    //Once this character is close enough, turn towards the door and keep walking
                    if (Mathf.Abs(Vector3.Distance(gameObject.transform.position, door.position)) < 3f)
                    {
                        // Inside 3 units a second Translate also runs, so the speed doubles to 3
                        // units per second.
                        transform.LookAt(door);
                        animations.gameObject.transform.Translate(Vector3.forward * Time.deltaTime * 1.5f);

                        //once the distance between the character and the door is less than 1.0f, enter the car
                        if (Mathf.Abs(Vector3.Distance(gameObject.transform.position, door.position)) < 1f){
                            animations.CrossFade("car_enter_wo_door_open");

                            //Calling this function will delay loading the new scene
                            StartCoroutine(carScript.Delay());
                            // Clearing the flag stops Update from calling this method again.
                            shouldStartAnimating = false;
                        }
                    }
                    #endregion
                }
            }
            // Dropping a reached point makes the next-nearest point the target on the following
            // sort.
            if (targetPoints[0].isTrue) // if true remove the 1st point from the list as it will be the closest one
            {
                targetPoints.RemoveAt(0); //remove the target from the list so that it sets the next target which is closest.
            }         
        }
        else
        {
            // The 4 is only an initial capacity. The list grows if the car has more points.
            targetPoints = new List<Points>(4); // New Target list

            // These are the same Points objects as the car's, so distances written to them are
            // shared.
            for (int i = 0; i < carScript.pointsToLocateDoor.Length; i++)
            {    //Add every point used to locate the doors
                targetPoints.Add(carScript.pointsToLocateDoor[i]);
            }
        }
    }
}
