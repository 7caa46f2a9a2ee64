using UnityEngine;

public class PlayDoorCloseSound : MonoBehaviour
{
    //Play the sound of closing the door
    public void PlayDoorCloseSound_()
    {
        // Runs from outside, through the public method. Disabling the Animator afterwards stops
        // the animation from playing on.
        FindObjectOfType<SoundManager>().PlaySound(6);
        GetComponent<Animator>().enabled = false;
    }
}
