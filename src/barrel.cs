/*
 * Acts as a hazard that kills zombies on contact. Its rigidbody sleeps until it is visible. When
 * it enters a trigger on layer 13 faster than 3 units per second, it scores 20 points for the
 * player car and spawns blood, an explosion or a roar, and zombie parts, then destroys both
 * objects.
 */
using UnityEngine;

public class barrel : MonoBehaviour {
	Rigidbody rig;
	JCar jcar;
	public bool isBarrel = true;
	public bool isMoveBarrel = false;

	void Awake(){
		rig = rigidbody;
		// Sleeping keeps it still until woken; only moving barrels are woken in OnBecameVisible.
		rig.Sleep();
	}

	void OnBecameVisible(){
		enabled = true;
		collider.enabled = true;
		if(isMoveBarrel){
			rig.WakeUp();
		}
	}

	void OnTriggerEnter(Collider other){
		// Slow contacts are ignored entirely, leaving both objects in place.
		if(rig.velocity.magnitude > 3){
			string otherName = other.gameObject.name;
			Transform otherTrans = other.gameObject.transform;
			
			if(other.gameObject.layer == 13){
				jcar = Menu.instance_car.GetComponent<JCar>();
				jcar.DisplayHints(0, JCar.menu.DoTranslate("KILLED")+" "+20+" "+JCar.menu.DoTranslate("POINTS"));
				jcar.scores +=20;
				jcar.ZombieKill();
				Instantiate (JCar.menu.prefab_blood, 
							 new Vector3(otherTrans.position.x,otherTrans.position.y+0.5f,-0.63f), 
							 Quaternion.identity);
				if(isBarrel){
					Instantiate (JCar.menu.prefabs_expl, 
							     new Vector3(otherTrans.position.x,otherTrans.position.y,-0.63f), 
							     Quaternion.identity);
					Menu.PlaySound(SoundScript.Expl);
				}
				else{
					// The range 0 to 999 splits into four quarters, giving each roar a 25 percent
					// chance.
					int rnd = Random.Range(0,1000);

					if(rnd < 250){Menu.PlaySound(SoundScript.ZombieRoar[0]);}
					else if(rnd < 500){Menu.PlaySound(SoundScript.ZombieRoar[1]);}
					else if(rnd < 750){Menu.PlaySound(SoundScript.ZombieRoar[2]);}
					else {Menu.PlaySound(SoundScript.ZombieRoar[3]);}
				}

				// Parts prefabs are chosen by exact GameObject name, and other names get none; the
				// rotation keeps the zombie's x and z tilt but forces yaw to -90 degrees.
				if(otherName == "zombie1_low_b"){
					Instantiate(JCar.menu.prefabs_zombie_parts1, otherTrans.position,Quaternion.Euler(otherTrans.rotation.eulerAngles.x, -90,otherTrans.rotation.eulerAngles.z));
				}
				else if(otherName == "zombie2_low_b"){
					Instantiate(JCar.menu.prefabs_zombie_parts2, otherTrans.position,Quaternion.Euler(otherTrans.rotation.eulerAngles.x, -90,otherTrans.rotation.eulerAngles.z));
				}
				else if(otherName == "zombie3"){
					Instantiate(JCar.menu.prefabs_zombie_parts3, otherTrans.position,Quaternion.Euler(otherTrans.rotation.eulerAngles.x, -90,otherTrans.rotation.eulerAngles.z));
				}

				Destroy(other.gameObject);
			
				Destroy(this.gameObject);
			}
			
		}
		
	}
}
