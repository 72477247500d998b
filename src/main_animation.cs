/*
 * Pulses this renderer's alpha with the sine of time over time_delitel, a period of 2π times
 * time_delitel seconds, while keeping RGB white.
 */
using UnityEngine;

public class main_animation : MonoBehaviour {
	Renderer rend;
	public float time_delitel;
	Color NewColor = new Color32(255,255,255,255); 
	
	void Start () {
		rend = renderer;
	}
	
	void Update () {
		NewColor.a = Mathf.Sin(Time.time/time_delitel); 
		rend.material.color = NewColor; 
	}
}
