/*
 * Spins the garage camera about the world up axis. A mouse drag turns it by 800 times the
 * horizontal mouse axis per second, and a one-finger touch drag adds deltaPosition.x times 35
 * times the frame time to its yaw. With no input it drifts at 8 degrees per second.
 */
using UnityEngine;

public class CameraGarage : MonoBehaviour {
	
	
	private Transform trans;
	public float deltaY = -1;
	public float dir = -1;
	private float last_y;
	private float speedFactor = 35f;
	// Use this for initialization
	void Start () {
		trans = transform;
	}
	
	

	void LateUpdate () {
	}
	
	void Update () {
		if(!Menu.isTouch){
			if(Input.GetMouseButton(0)){
				// dir is the yaw change since the last idle frame, so the idle drift keeps the
				// sign of the last drag.
				dir = trans.rotation.eulerAngles.y - last_y;
				
				deltaY = 800*Input.GetAxis("Mouse X");
				
				trans.Rotate(Vector3.up*deltaY*Time.deltaTime);
			}
			else{
				trans.Rotate(Vector3.up*8*Mathf.Sign(dir)*Time.deltaTime);
				last_y = trans.rotation.eulerAngles.y;
			}
		}
		else if(Input.touchCount == 1){
			processTouchInput();
		}
		else
			trans.Rotate(Vector3.up*8*Mathf.Sign(deltaY)*Time.deltaTime);
	
	}
	
	private  void processTouchInput() {
		if (Input.touchCount != 1) {
            return;
        }
		
        Touch touch = Input.GetTouch(0);
        if (touch.phase != TouchPhase.Moved) {
            return;
        }
		
		Vector3 _euler = trans.rotation.eulerAngles;
        Vector2 deltaPosition = touch.deltaPosition;
        deltaY =  deltaPosition.x * speedFactor * Time.deltaTime;
		_euler.y += deltaY;		
		trans.rotation = Quaternion.Euler(_euler);
	}
}
