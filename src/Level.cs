using UnityEngine;

[System.Serializable]
public class Level
{
    public GameObject levelObject;
    public GameObject startingPos;
    public float time;
    public bool isUnlocked;
    // One camera and one marker per stop; one pickup, drop-off and civilian per passenger.
    public GameObject[] cameras;
    public GameObject[] pickingPos;
    public GameObject[] dropingPos;
    public GameObject[] parkingMarker;
    public GameObject[] civilians;
}
