/*
 * Keeps the device screen awake and, once at start, rescales this object so a layout built for a
 * 1280 by 800 world area matches the world area between the main camera's screen corners.
 */
using UnityEngine;

public class MainContainer : MonoBehaviour
{
	private const int DEFAULT_WIDTH = 1280;
	private const int DEFAULT_HEIGHT = 800;

	private void Start ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		initScreen ();
	}

	private void initScreen ()
	{
		Vector3 cornerBottomLeft = Camera.mainCamera.ScreenToWorldPoint (new Vector3 (0, 0, 0));
		Vector3 cornerTopRight = Camera.mainCamera.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0));
		float width = cornerTopRight.x - cornerBottomLeft.x;
		float height = cornerTopRight.y - cornerBottomLeft.y;
		
		Vector3 containerScale = transform.localScale;
		// For example, a visible width of 640 world units halves the x scale.
		containerScale.x *= width / DEFAULT_WIDTH;
		containerScale.y *= height / DEFAULT_HEIGHT;
		transform.localScale = containerScale;
	}
}
