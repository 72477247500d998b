/*
 * Moves this object along its local negative z, ramping speed up from 0 at half a unit per second
 * each second until it caps at 1.5 after 3 seconds.
 */
using UnityEngine;

public class Ship : MonoBehaviour {

	float speed;
    Transform tr;
    float curTime;

	void Start () {
		tr = transform;	
	}
	
	void LateUpdate () {
        curTime+=Time.deltaTime;
        speed = curTime/2f;
        speed = Mathf.Clamp(speed,0,1.5f);
		tr.Translate(0,0,-speed * Time.deltaTime);
	}
}
