/*
 * The bridge rigidbodies sleep until WakeBridge plays the wood sound and wakes them. In free ride,
 * or when current_car_id is 2, they are destroyed at start instead.
 */
using UnityEngine;

public class Bridge : MonoBehaviour {
	public Rigidbody[] rigs;
	// Use this for initialization
	void Start () {
		foreach (Rigidbody rb in rigs) {
			if(Menu.current_car_id != 2){
				if(!Menu.isFreeRide)
					rb.Sleep();
				else
					Destroy(rb);
			}
			else{
				Debug.Log("iiiiiiiiiiiiiiiiiiFre2");
				Destroy(rb);
			}
		}
	}
	
	public void WakeBridge()
	{
		Menu.PlaySound(SoundScript.WoodBridge);
		foreach (Rigidbody rb in rigs) {
			rb.WakeUp();
		}
	}
}
