/*
 * Sets the bus up at scene start by level, car and mode. Outside level 5, with a car id below 3,
 * it loses its rigidbody in normal play or has bus_go removed in free ride. In every other case
 * its rigidbody only sleeps.
 */
using UnityEngine;

public class bus : MonoBehaviour {

	public GameObject bus_go;
	void Start () {
	
		//if there isn't the last level run bus
		if(Menu.current_level_id != 5)
		{
			if(Menu.current_car_id < 3)
			{
				if(!Menu.isFreeRide)
				{
					Destroy (this.rigidbody);
				}
				else{
					if(bus_go != null){
						Destroy(bus_go);
					}
				}
			}
			else{
				rigidbody.Sleep();
			}
			
		}
		else{
			Debug.Log("iiiiiiiiiiiiiiiFre3");
		rigidbody.Sleep();
		}
		
	}
	
	void Update () {
		
	}
}
