/*
 * Puts the attached rigidbody to sleep at start, so it stays still until something wakes it.
 */
using UnityEngine;

public class DoorsForest : MonoBehaviour {
	
	void Start () {
		rigidbody.Sleep();
	}

}
