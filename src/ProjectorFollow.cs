/*
 * Keeps this projector two units above the object tagged Player, following its x and y in
 * LateUpdate after the car has moved, with z pinned to 0.
 */
using UnityEngine;

public class ProjectorFollow : MonoBehaviour {
	public GameObject car;
	public Transform trans_car;
	Transform trans_projector;

	// Use this for initialization
	void Start () {
		car = GameObject.FindWithTag("Player");
		trans_car = car.transform;
        trans_projector = transform;

		// In scene index 2 the car loses its Player tag, so later FindWithTag("Player") lookups no
		// longer return it, while the cached transform keeps working.
		if(Application.loadedLevel == 2){
			car.tag = "Untagged";
		}

	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(trans_car != null){
			trans_projector.position = new Vector3(trans_car.position.x
													,trans_car.position.y+2 , 0);
		
		}
	}
}
