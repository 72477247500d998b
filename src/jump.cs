/*
 * Puts both parts' rigidbodies to sleep at start so they stay still until something wakes them.
 */
using UnityEngine;

public class jump : MonoBehaviour {
	public Rigidbody part_1;
	public Rigidbody part_2;
		
	void Start () {
		part_1.Sleep();
		part_2.Sleep();
	}
	
	void Update () {
	
	}
}
