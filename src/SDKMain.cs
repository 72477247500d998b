/*
 * Acts as a persistent bridge to the SDK. It registers the profile load and save callbacks, then
 * polls each frame until the SDK core reports ready. At that point it creates the profile if
 * needed, sets the localization from the system language and registers the purchase handler, all
 * exactly once. Static callbacks fill the shared nam, rec and pos arrays with leaderboard rows for
 * other scripts to read.
 */
using UnityEngine;
using TalriNix.SDK;
using TalriNix.SDK.Components;

public class SDKMain : MonoBehaviour {
	public GameObject SDKCore;
	
	/// <summary>
	/// Static, so the one-time setup in InitProfile runs once per process even if a new instance
	/// appears after a scene load.
	/// </summary>
	public static bool sdk_init=false;
	/// <summary>
	/// Slots 0 to 9 hold leaderboard rows; slot 10 holds the player's own submit result.
	/// </summary>
	public static string[] nam=new string[11];            // berem tolko 10 nikov
	public static string[] rec=new string[11];
	public static string[] pos=new string[11];
	
	public  void EnableSDK(bool isEnable){
		SDKCore.GetComponent<CoreCmp>()._enabled = isEnable;	
	}

	void Awake() {
		DontDestroyOnLoad(this.gameObject);
	}
	
	// Use this for initialization
	void Start () {
		ProfileManager.registerLoadCallback(new ProfileManager.LoadDelegate(load_byte));
		ProfileManager.registerSaveCallback(new ProfileManager.SaveDelegate(save_byte));
	}
	
	// Update is called once per frame
	void Update () {
		
		// Polled every frame; once sdk_init is set the call does nothing.
		InitProfile();
	}
	
	void InitProfile(){
		if(Core.initialized() && !sdk_init){
			string currentProfileName = "ZombieDerby";
			if( !ProfileManager.profileNameExists( currentProfileName ))	// if profile is absent
			{
				ProfileManager.createProfile( currentProfileName );
			}
			
			Natives.serverArticlesInit (0);
			
			sdk_init = true;
			
			setSysLang();
			
			
			// adding purchase callback
			ProfileManager.registerPurchaseCallback( delegate (int priduct, int state)
                {
					// Only state 0 unlocks anything; product 3 sets both keys, product 4 only
					// other_key.
					if(state == 0){
						if(priduct == 3){
							PlayerPrefs.SetInt("other_key",3290);			// unlock all track garage
							PlayerPrefs.SetInt("open_all",666);				// unlock all track and level
							Banners.other_key = 329;
						}
						
						if(priduct == 4){
							PlayerPrefs.SetInt("other_key",3290);			// unlock all track garage
							Banners.other_key = 329;
						}
					}
			
        		} );
			
		}
	
	}
	
	void load_byte (byte[] loadObj)
  	{
	
  	}
	
	byte[] save_byte ()
  	{
		return new byte[]{ 1, 4, 4, 5, 0, 7 };
  	}
	
	public static void onSubmitScoresResult( int error_code, int global_pos, int mounth_pos, int week_pos ) {
		// Slot 10 is reused: pos gets the global place, nam the monthly place, rec the weekly
		// place; error_code is not checked.
		pos[10]=global_pos.ToString();
		nam[10]=mounth_pos.ToString();
		rec[10]=week_pos.ToString();
	} // onSubmitScoresResult()
	
	public static void onGetScoresResult( int error_code, int[] positions, string[] names, long[] records ) {
		// Copies exactly ten rows, so each array passed in needs at least ten entries.
		for(int i=0;i<10;i++){
			pos[i]=positions[i].ToString();
			nam[i]=names[i].ToString();
			rec[i]=records[i].ToString();
		}
	} // onGetScoresResult()
	
	void setSysLang(){
		Debug.Log("setSysLang");
		string sys_lang=string.Empty;
		string local="en";
		// Compared against Unity's SystemLanguage enum names; anything unmatched falls back to en.
		sys_lang = Application.systemLanguage.ToString();
		
		if((sys_lang=="Russian"))
        	{
            		local="ru";
        	}
		else if((sys_lang=="English"))
        	{
            		local="en";
        	}
		else if((sys_lang=="German"))
        	{
            		local="de";
        	}
		else if((sys_lang=="Portuguese"))
        	{
            		local="pt";
        	}
		else if((sys_lang=="Polish"))
        	{
            		local="pl";
        	}
		else if((sys_lang=="Italian"))
        	{
            		local="it";
        	}
		else if((sys_lang=="Spanish"))
        	{
            		local="sp";
        	}
		else if((sys_lang=="Ukrainian"))
        	{
            		local="ru";	// poka ne podderzhivaem
        	}
		else 
		{
            		local="en";
        	}
		Strings.activateLocalization(local);
		Debug.Log("setSysLang end");
		
	} // setSysLang
}
