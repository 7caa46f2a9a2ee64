using UnityEngine;

[System.Serializable]
public class Points
{
    public Transform point;
    public float distanceFromCharacter;
    // Set once a passenger has reached this point.
    public bool isTrue;
}
