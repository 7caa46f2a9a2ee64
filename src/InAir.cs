/*
 * Fails the level by setting gameState to 1 when the vehicle enters this trigger.
 */
using UnityEngine;

public class InAir : MonoBehaviour {

	 void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Vehicle"))
		{
			GameConfiguration.gameState = 1;
		}
	}
}
