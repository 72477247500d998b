/*
 * Scrolls this object vertically with a mouse drag or a one-finger touch drag, keeping its local y
 * between 0 and 13; Update resets deltaY every frame, so the object moves only on frames with
 * input.
 */
using UnityEngine;

public class AboutScroll : MonoBehaviour {
	
	private float deltaY;
	private Transform trans;
	private float speedFactor = 2.0f;

	
	void Start () {
		trans = transform;
	}
	
	
	void Update () {
		deltaY = 0;
		if(!Menu.isTouch){
			if(Input.GetMouseButton(0)){
				deltaY = Input.GetAxis("Mouse Y")*0.6f;
			}
		}
		else{
			processTouchInput();
		}
		
		// Example: at y 12.8 with deltaY 0.5 the sum 13.3 is held at 13.
		float sy = Mathf.Clamp(trans.localPosition.y + deltaY, 0, 13);
		trans.localPosition = new Vector3(trans.localPosition.x,sy,trans.localPosition.z);
	}
	

	private  void processTouchInput() {
		if (Input.touchCount != 1) {
            return;
        }
		
        Touch touch = Input.GetTouch(0);
        if (touch.phase != TouchPhase.Moved) {
            return;
        }
		
        Vector2 deltaPosition = touch.deltaPosition;
        deltaY = deltaPosition.y * speedFactor * Time.deltaTime;
	}

}
