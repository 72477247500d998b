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
		temp_period += Time.deltaTime;
		if (temp_period < period)
			return;
		temp_period = 0;
		count++;
		if (count < logotip.Length)
			renderer.material.mainTexture = logotip[count];
		else
			Application.LoadLevel (next_level_name);
	}
}
