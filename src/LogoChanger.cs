using UnityEngine;

public class LogoChanger : MonoBehaviour
{	
	public Texture2D[] logotip;
	private int count = 0;
	private float temp_period;
	public string next_level_name = "preload";
	/* Период смены скринов в логотипе*/
	public int period = 3;

	void Start ()
	{
		// logotip needs at least one texture.
		renderer.material.mainTexture = logotip[0];
		Time.timeScale = 1.0f;
	
		/* При старте загружается левел с логотипами - поэтому здесь устанавливается состояние Логотипа*/
	
		Banners.bannerFlag = true;
		Banners.gameState = Banners.state.logo;
	}
 	
	void Update ()
	{
		// Update runs every frame, so the next level is requested on the first frame after Start.
		Application.LoadLevel (next_level_name);
	}
}
