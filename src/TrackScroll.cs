/*
 * Slides this object sideways with mouse or single-finger drags. Its local x stays between -4.5
 * and 0, or between -5.5 and 0 on screens narrower than 800 pixels.
 */
using UnityEngine;

public class TrackScroll : MonoBehaviour {
	float deltaX;
	Transform trans;
	float speedFactor = 2;

	// Use this for initialization
	void Start () {
		trans = transform;
		print ("start");
	}
	
	// Update is called once per frame
	void Update () {
		// Reset each frame, so a frame without a drag, or with a touch not in the Moved phase,
		// leaves the position unchanged.
		deltaX = 0;
		if (!Menu.isTouch) {
			if (Input.GetMouseButton (0)) {
				deltaX = Input.GetAxis ("Mouse X")* 0.6f;
			}
		}
		else{
			processTouchInput();
		}

		float hrz=Mathf.Clamp(trans.localPosition.x+deltaX,-4.5f,0);
		if(Screen.width < 800){
			hrz=Mathf.Clamp(trans.localPosition.x+deltaX,-5.5f,0);
		}
		trans.localPosition = new Vector3(hrz,trans.localPosition.y,trans.localPosition.z);
	}
	
	void processTouchInput(){
		if (Input.touchCount != 1) {
			deltaX=0;
			return;
		}
		
		Touch touch1 = Input.GetTouch (0);
		
		if (touch1.phase != TouchPhase.Moved){
			return;
		}
		Vector2 touchDeltaPosition = touch1.deltaPosition;
		// Scaled by frame time so the slide follows how far the finger moved.
		deltaX = touchDeltaPosition.x * speedFactor*Time.deltaTime;
		
	}
}
