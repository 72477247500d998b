/*
 * Moves a zombie along the ground beneath it. Each frame at normal time scale it casts down onto
 * layer 10, snaps to the hit point plus height, steps forward and eases its up vector toward the
 * surface normal. Its animation and collider switch on when it becomes visible.
 */
using UnityEngine;

public class Zombie : MonoBehaviour {
	RaycastHit rayInf1;
	public float speed = 0.3f;
	public float height = 0.05f;
	public Vector3 vect2 = new Vector3(0,0,-1);
	public int isForward = 1;

	/// <summary>
	/// Bitmask 1024 selects layer 10 only.
	/// </summary>
	LayerMask raycastLayers = 1024;
	Vector3 intNormal;
	
	public Transform ztr;
	

	void OnBecameVisible(){
		ztr.animation.Play();
		enabled = true;
		ztr.collider.enabled = true;
	}

	void Awake(){
		ztr.animation["Take 001"].speed = .6f;
		
		// isForward of -1 marks a faster runner, with 5 times the speed and a faster animation,
		// which also falls while no ground is found.
		if(isForward == -1){
			enabled = true;
			ztr.animation["Take 001"].speed = 2.3f;
			speed *= 5f;
		}
	}

	void Update(){
		// Exact comparison, so a pause or slow motion freezes the zombie.
		if(Time.timeScale == 1){
			if(Physics.Raycast(ztr.position,-ztr.up, out rayInf1, 60, raycastLayers)){
				intNormal = Vector3.Lerp(intNormal, -rayInf1.normal, Time.deltaTime);
				ztr.position = rayInf1.point + ztr.up * height;
				ztr.Translate(0, 0, speed * Time.deltaTime);
				ztr.up = -intNormal;
				ztr.forward = Vector3.Cross (  -ztr.forward * isForward, intNormal);
			}
			else if( isForward == -1){
				ztr.Translate(0, -5 * speed * Time.deltaTime, speed * Time.deltaTime);
			}
		}
	}
}
