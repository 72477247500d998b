/*
 * Keeps a persistent AdMob banner in step with the game's screen. Each frame, Update reads the
 * shared static gameState and passes it to drawBanner, unless other_key is 329, in which case the
 * banner is hidden. drawBanner sends it to a helper that requests a banner at a placement and then
 * shows or hides it. Creation is gated by the static bannerFlag, which CreateBanner clears, so a
 * banner is requested once each time other code sets the flag, while the show and hide calls still
 * run every frame.
 */
using UnityEngine;

public class Banners : MonoBehaviour{
	public static bool bannerFlag;
	private float dt;
	public static int other_key;
	public enum state{ menu, garage, selectLevel, game, window, logo, loading};
	public static state gameState = state.menu;
	
	
	void Awake(){
		DontDestroyOnLoad(gameObject);
	}
		
	void Start () {
		AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");
	}
		
		
	public void drawBanner(state position){
		switch(position){
		case state.loading:
			drawOnLoading();
			break;
		case state.logo:
			drawInLogo();
			break;
		case state.window:
			drawOnWindow();
			break;
		case state.game:
			drawInSelectLevel();
			break;
		case state.selectLevel:
			drawInSelectLevel();
			break;
		case state.garage:
			drawInSelectLevel();
			break;
		case state.menu:
			drawInMenu();
			break;
		}
	}
		
		
	void drawOnLoading(){
		CreateBanner(AdMobAdPlacement.BottomCenter);	
		AdMobAndroid.hideBanner(false);
	}
	
	void drawInGame(){
		CreateBanner(AdMobAdPlacement.TopCenter);
		Show();
	}
		
		
	void drawInLogo(){
		CreateBanner(AdMobAdPlacement.Centered);
		AdMobAndroid.hideBanner(true);
	}
		
	
	void drawInSelectLevel(){
		CreateBanner(AdMobAdPlacement.Centered);
		AdMobAndroid.hideBanner(true);
	}
	
	void drawInGarage(){
		CreateBanner(AdMobAdPlacement.BottomCenter);
		Show();
	}
		
		
	void drawInMenu(){
		CreateBanner(AdMobAdPlacement.Centered);
		AdMobAndroid.hideBanner(true);
	}
	
	void drawOnWindow(){
		CreateBanner(AdMobAdPlacement.Centered);
		AdMobAndroid.hideBanner(false);
	}
	
	void CreateBanner(AdMobAdPlacement pos){
		if(bannerFlag){
			// The banner size comes from the screen width: for example, 1080 gets the 320x50 phone
			// size, 1600 the 468x60 size and 2000 the 728x90 size.
			if(Screen.width < 1300 && Screen.width > 0)
				AdMobAndroid.createBanner(AdMobAndroidAd.phone_320x50,pos);
			else if(Screen.width > 1300 && Screen.width < 1900)
				AdMobAndroid.createBanner(AdMobAndroidAd.tablet_468x60,pos);
			else
				AdMobAndroid.createBanner(AdMobAndroidAd.tablet_728x90,pos);
		}
		bannerFlag = false;
	}
	
	void Show(){
		dt += Time.deltaTime;
		if(dt >= 10){
			dt = 0; 
		}
		if(dt >= 0 && dt <= 5){
			AdMobAndroid.hideBanner(true);
		}
		if(dt > 5 && dt < 10){
			AdMobAndroid.hideBanner(false);
		}
		
	}
	
	void Update(){
		if(other_key != 329){
			drawBanner(gameState);	
		}
		else{
			AdMobAndroid.hideBanner(true);
		}
	}
}
