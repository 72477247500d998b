/*
 * Spins this object about its local z axis at speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class RotateBarn : MonoBehaviour {
	public float speed = -13;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(Vector3.forward * speed *Time.deltaTime);
	}
}
