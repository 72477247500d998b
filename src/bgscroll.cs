/*
 * Scrolls this renderer's texture vertically with the main camera's height: offset y is camera y
 * times hor, so y of 500 gives 1.0 at the default, while x stays fixed at 1.
 */
using UnityEngine;

public class bgscroll : MonoBehaviour {

	Transform camtrans;
	public float hor = 0.002f;  
	Renderer _renderer;  
	
	void Start () {  
		this.camtrans = Camera.main.transform; 
		this._renderer = this.renderer;  
	}  
	
	void LateUpdate () {  
	    float horOffset = camtrans.position.y * hor;  
		this._renderer.material.mainTextureOffset = new Vector2(1, horOffset);  
    }  
}
