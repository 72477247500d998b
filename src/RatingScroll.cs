/*
 * Turns vertical mouse drags or single-finger touch drags into whole-number steps added to the
 * shared Menu.rating_scroll.
 */
using UnityEngine;

public class RatingScroll : MonoBehaviour {
	float deltaY;
	public Menu menu;
	float speedFactor = 10;


	void Update(){
		if (!Menu.isTouch) {
			if (Input.GetMouseButton (0)) {
				// Overwritten each frame, so the fraction dropped by the int cast is lost on this
				// path.
				deltaY = 7*Input.GetAxis ("Mouse Y");
				Menu.rating_scroll += (int)deltaY;
			}
		}
		else{
			processTouchInput();
		}
	}

	void processTouchInput(){
		if (Input.touchCount != 1) {
			return;
		}
		
		Touch touch1 = Input.GetTouch (0);
		
		if (touch1.phase != TouchPhase.Moved){
			return;
		}
		Vector2 touchDeltaPosition = touch1.deltaPosition;
		deltaY += touchDeltaPosition.y * speedFactor*Time.deltaTime;
		Menu.rating_scroll += (int)deltaY;
		// Keeps only the fractional remainder for the next move: 0.4 then +0.8 gives 1.2, adds 1
		// and keeps 0.2; -1.3 adds -1 and keeps -0.3.
		deltaY -= (int)deltaY;
		
	}
}
