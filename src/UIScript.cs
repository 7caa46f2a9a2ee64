using UnityEngine;

public class UIScript : MonoBehaviour
{
    public GameObject levelCompletePanel;
    public GameObject levelFailedPanel;
    // What a completed level earns.
    public int levelCoins;
    [HideInInspector]
    public bool addCash;

    void Update()
    {
        // Pays levelCoins once each time Gameplay sets addCash.
        if (addCash)
        {
            addCash = false;
            FindObjectOfType<Gameplay>().coins += levelCoins;
        }
    }
    public void LevelComplete()
    {
        levelCompletePanel.SetActive(true);
    }
    public void LevelFailed()
    {
        levelFailedPanel.SetActive(true);
    }
}
