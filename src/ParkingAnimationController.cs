using UnityEngine;

public class ParkingAnimationController : MonoBehaviour
{
    Animator animator;

    Transform vehicle;
    void Start()
    {
        animator = GetComponent<Animator>();
        // The animator stays off until the vehicle comes within range. Update only ever enables
        // it, so once started the animation keeps running.
        animator.enabled = false;
        vehicle = GameObject.FindGameObjectWithTag("Vehicle").GetComponent<Transform>();
    }

    void Update()
    {
        //Start the animation once the vehicle is closer than 12 units
        if (Vector3.Distance(gameObject.transform.position, vehicle.position) < 12f){ animator.enabled = true;}
    }
}
