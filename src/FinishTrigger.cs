/*
 * Plays the Water sound through Menu whenever any collider enters this trigger.
 */
using UnityEngine;

public class FinishTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter (Collider other) {
		Menu.PlaySound(SoundScript.Water);
	}
}
