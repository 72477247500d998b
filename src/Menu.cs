/*
 * Runs the menus, the garage shop and the race HUD from one MonoBehaviour that persists across
 * scene loads and reacts to each scene as it loads: scene 2 opens the garage, and any higher index
 * is a race. Update raycasts taps or clicks from this object's camera and hands the hit object to
 * PreClick, which highlights it. The ClickButton coroutine then waits 0.1 s of real time and
 * switches on the renderer's name to open windows, buy upgrades, request purchases or load scenes.
 * Progress is kept in PlayerPrefs under keys such as CarN.Engine, LevelN and Coins, and is
 * mirrored into static fields on JCar and Menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu : MonoBehaviour {

	public int[] levelCnts;
	/// <summary>
	/// Set in Awake to the first Menu created; any later copy destroys itself, so static access
	/// always reaches the object that survives scene loads.
	/// </summary>
	public static Menu instance;

	/// <summary>
	/// In the editor these switches come from PlayerPrefs, where a stored 0 means on. On device,
	/// sound and music both follow the billing plugin's single music setting read in Start.
	/// </summary>
	public static bool isMusic;
	/// <summary>
	/// Picks the touch path in Update when true and the mouse path when false.
	/// </summary>
	public static bool isTouch = true;
	/// <summary>
	/// DonateOpenAll does nothing unless this is set.
	/// </summary>
	public static bool isCheat = true;
	public static bool isSound = true;
	/// <summary>
	/// Chooses which of the two layouts AdvCheck applies to the complete and pause button groups.
	/// </summary>
	public static bool isAdv;
	
	/// <summary>
	/// Menu raycasts in Update only hit colliders on layers in this mask.
	/// </summary>
	public LayerMask raycastLayers = 4096;
	
	/// <summary>
	/// Collider under the pointer when a press began. A release counts as a click only when it hits
	/// this same collider.
	/// </summary>
	Collider last_collider;
	
	/// <summary>
	/// Screen position where the tracked touch began; Vector2.zero means no touch is being tracked.
	/// </summary>
	Vector2 began_tap_pos;
	
	public string game_version;
	
	/// <summary>
	/// Window ToNextMenu shows at the moment; it is hidden before the next window is shown.
	/// </summary>
	public GameObject last_window;
	
	public static bool isFreeRide;
	public static bool isOpenNewTrack;
	public static bool isThisTutorial;
	/// <summary>
	/// While true, Update ignores taps and clicks on menu buttons. It is set for races and copied
	/// from the SDK's touch lock while the SDK is enabled.
	/// </summary>
	public static bool isBlockMenuTouch;
	
	/// <summary>
	/// Credit cap from MaxCoins, refreshed on each UpgradeShop call.
	/// </summary>
	public static int max_coins;
	
	
	RaycastHit hit;
	
	/// <summary>
	/// Is 0 while the main menu is the top level and 1 after ToNextMenu opens any other window; the
	/// Escape handling in Update branches on it.
	/// </summary>
	int menu_level = 0;
	/// <summary>
	/// When set, the next garage load shows track selection instead of the upgrade shop;
	/// OnLoadGarage clears it after use.
	/// </summary>
	bool isLoadSelectLevel;
	
	//achievements
	public GameObject achievements;
	public Transform achievements_left_center;
	public TextMesh[] achievements_text;
	public TextMesh[] stats_text;
	public TextMesh stats_rank;
	/// <summary>
	/// Thresholds for GetRank, checked in array order against the ach_1 count.
	/// </summary>
	public int[] stats_rank_points;
	
	public Renderer[] achievements_mat;
	/// <summary>
	/// Tile tints UpdateAchievements applies to unfinished and finished achievements.
	/// </summary>
	Color ach_normal = new Color32(133, 133, 133, 255);
	Color ach_complete = new Color32(133, 60, 60, 255);
	
	/// <summary>
	/// Target count per achievement index. UpdateAchievements starts at index 1, and
	/// DoTranslateAchievs writes these values in place of [x].
	/// </summary>
	public int[] achievements_max_points;
	public bool[] achievements_status;
	//rating
	public TextMesh rating_title;
	public GameObject rating_left;
	public GameObject rating_right;
	
	/// <summary>
	/// 0 selects the scores board and 1 the rating board; UpdateRating hides the left arrow at 0
	/// and the right arrow at rating_max.
	/// </summary>
	public int rating_current;
	public int rating_max = 3;
	
	public TextMesh rating_positon;
	public TextMesh rating_nickname;
	public TextMesh rating_scores;
	
	//gameplay
	public GameObject complete;
	public GameObject pause;
	public GameObject upgrades;
	public GameObject gameplay_butons;
	
	//menu
	public GameObject main_menu;
	public GameObject main_menu_bg;
	public GameObject main_menu_loading;
	public GameObject credits_window;
	public GameObject rating_window;
	public GameObject reset_window;
	public GameObject exit_window;
	
	
	//tutorial
	public GameObject tutorial_bg;
	
	//garage
	public GameObject tutorial_garage;
	/// <summary>
	/// Markers in the skin picker; up_paint shows the one that matches the stored colour, 0 or 1.
	/// </summary>
	public GameObject[] skin_arrows = new GameObject[2];
	public Renderer tutorial_garage_item;
	/// <summary>
	/// Local position of the tutorial item before it is pulled 2 units forward in z, so PreConfirm
	/// and UpgradeShop can put it back.
	/// </summary>
	Vector3 tutorial_garage_item_pos;
	
	//windows
	public GameObject confirm_window;
	public GameObject final_window;
	public GameObject share_window;
	public GameObject donate_window;
	public GameObject daily_window;
	
	/// <summary>
	/// Credits granted per purchase index by StartDonate; DoTranslateDonate shows the same values.
	/// </summary>
	public int[] donate_table;
	
	public GameObject pre_donate_window;
	public Renderer donate_button;
	
	public GameObject select_car_skin;
	public GameObject select_track;
	public GameObject unblock_level;
	public GameObject buy_car_button;
	public GameObject buy_skin_button;
	
	public GameObject up_go;
	public GameObject up_paint_butt;
	public GameObject finish_zombies;
	
	public TextMesh level_complete_group;
	public TextMesh complete_points;
	
	public Transform complete_group_top;
	public Transform complete_group_bottom;

	public Transform pause_group_top;
	public Transform pause_group_bottom;

	public GameObject left_arrow;
	public GameObject right_arrow;

	public TextMesh distance;
	public TextMesh kills;
	public TextMesh total;
	public GameObject button_to_garage;
	
	//gui
	public TextMesh your_credits;
	//shop
	public int[] engine_upgrade;
	/// <summary>
	/// Base upgrade prices per level, one array per part. The length of an array is the top level
	/// of that part. The price shown and charged is the entry at the current level times mnozh_shop
	/// for the current car, truncated to an int.
	/// </summary>
	public int[] wheels_upgrade;
	public int[] fuel_upgrade;
	public int[] saw_upgrade;
	public int[] nitro_upgrade;
	public int[] gun_upgrade;

	public TextMesh buy_engine;
	public TextMesh buy_wheels;
	public TextMesh buy_fuel;
	public TextMesh buy_saw;
	public TextMesh buy_nitro;
	public TextMesh buy_gun;
	
	public TextMesh up_car_name;
	public TextMesh up_car_cost;
	
	public Renderer mat_icon_nitro;
	public Renderer mat_icon_wheels;
	public Renderer mat_icon_gun;
	public Renderer mat_icon_otval;
	
	public Renderer renderer_nitro_button;
	public Renderer renderer_accel_button;
	public Renderer renderer_fire_button;
	
	public Renderer renderer_fuel_gauge;
	
	public Color renderer_color_white;
	public Color renderer_color_red;
	public Color renderer_color_grey;
	
	public Texture[] icons_nitro;
	public Texture[] icons_wheels;
	public Texture[] icons_gun;
	public Texture[] icons_otval;

	public TextMesh shop_item_title;
	public TextMesh shop_item_cost;
	
	public string shop_last_item_title;

	
	//select_track
	public TextMesh[] select_tracks_money;
	public TextMesh select_mode;
	public TextMesh select_grand_total;
	
	public GameObject[] select_tracks_locks;
	public Texture[] select_tracks_stars;
	public Renderer[] select_tracks_stars_go;
	public Renderer complete_stars;
	public Renderer complete_stars_tutorial;
	
	/// <summary>
	/// Score thresholds per level id. AddStarsPoints fills rows 2 to 6, and SetStars compares a
	/// score against columns 1 and 2.
	/// </summary>
	public int[,] tracks_points = new int[7, 3];
	public int[] cars_price;
	/// <summary>
	/// Price multiplier per car, applied to every upgrade price in UpgradeShop, PreConfirm and
	/// Confirm.
	/// </summary>
	public float[] mnozh_shop;
	
	public Renderer[] bar_nitro;
	public Renderer[] bar_fuel;
	public Renderer[] bar_gun;
	public Renderer[] bar_engine;
	public Renderer[] bar_wheels;
	public Renderer bar_saw;
	public Material bar_a;
	public Material bar_na;
	
	
	/// <summary>
	/// Index into prefab_cars, car_names, cars_price, mnozh_shop and the icon arrays. It is also
	/// part of every CarN key in PlayerPrefs.
	/// </summary>
	public static int current_car_id;
	public string[] car_names;
	public string[] car_billing_indexs;
	public GameObject[] prefab_cars;
	public GameObject projector;
	public GameObject prefab_garage;
	public int[] gun_ammos;
	public GameObject prefab_blood;

	public GameObject prefab_hints_tutorial;
	public GameObject[] prefab_hints = new GameObject[3];

	public GameObject prefabs_zombie_parts1;
	public GameObject prefabs_zombie_parts2;
	public GameObject prefabs_zombie_parts3;

	public GameObject prefabs_expl;
	public GameObject prefabs_box;
	
	/// <summary>
	/// UpdateRating keeps this within 1 to 90.
	/// </summary>
	public static int rating_scroll = 1;
	public Transform dist_car;
	public Transform dist_progress;
	public Transform arrow_1;
	public Transform arrow_2;
	public TextMesh speed_text;
	public TextMesh flip_count;
	public Collider butt_accel;
	public Collider butt_fire;
	public Collider butt_pause;
	public Collider butt_nitro;
	public Renderer lamp;
	public static GameObject instance_car;
	public static GameObject instance_track;
	public static GameObject instance_garage;
	
	public GameObject instance_projector;
	
	public Color color_normal;
	public Color color_light;

	Color color_last;
	
	Renderer last_gui;
	
	public static string cur_state = "menu";
	/// <summary>
	/// Scene index that StartRace loads; the track buttons set it to a value from 3 to 6.
	/// </summary>
	public static int current_level_id = 3;
	public static bool isAlreadyLoaded;
	
	public GameObject fire_armor_image;
	
	public TextMesh gui_ammo;
	
	public GameObject info_group;
	public GameObject options_group;
	public GameObject disable_sound;
	public GameObject disable_music;
	public TextMesh p_text_sound;
	public TextMesh p_text_music;
	
	public static bool ifShowOptions;
	public static bool ifShowInfo;
	/// <summary>
	/// True while a FadeAudio coroutine runs. Pause and PauseContinue leave race music alone during
	/// a fade, so the two never fight over it.
	/// </summary>
	public bool isFade; 
	
	public GameObject birds_prefab;
	
	public GameObject sounds;
	
	public TextMesh tr_final_text;
	public TextMesh tr_unblock_level;
	public TextMesh tr_pre_donate;
	public TextMesh tr_tutorial_garage;
	public TextMesh tr_tutorial_garage_2;
	
	public TextMesh daily_time_text;
	
	/// <summary>
	/// Checked before Escape may pause a race; go_to_next, waitFiveSeconds and one purchase
	/// callback clear it.
	/// </summary>
	bool isLockScreen = false;
	
	/// <summary>
	/// While set, Escape handling and Pause do nothing, and DrawTimer runs its countdown.
	/// </summary>
	public static bool blockEscape;
	public GameObject SDKServerADObj1;
	public GameObject SDKServerADObj;
	public GameObject go_to_next;
	public GameObject bg_to_next;
	public TextMesh timer_loading;
	public TextMesh timer_loading1;
	public TextMesh num_week;
	public TextMesh num_mounth;
	public TextMesh num_overall;
	public TextMesh _week;
	public TextMesh _mounth;
	public TextMesh _overall;
	public TextMesh _req;
	public TextMesh _req1;
	/// <summary>
	/// Seconds counted by DrawTimer while blockEscape is set; reset to 0 when it is cleared.
	/// </summary>
	float dt = 0f;
	
	/// <summary>
	/// Loaded from PlayerPrefs in Start and increased by each day_garage press.
	/// </summary>
	public static int counter_lock = 0;
	
	public TextMesh menu_loading;
	
	public GameObject lock_button;
	public GameObject window_lock_car;
	public GameObject ok_lock_car;
	public TextMesh title_lock_car;
	
	/// <summary>
	/// Deferred refresh requests, consumed by the next Update. Code can ask for a redraw by setting
	/// a flag instead of calling UpgradeShop or RefreshSelectTrack directly.
	/// </summary>
	public bool needUpgradeShop = false;
	public static bool needRefreshSelectTrack = false;
	
	/// <summary>
	/// Static entry point that queues RefreshSelectTrack for the next Update of the live instance.
	/// </summary>
	public static void setNeedRefreshTracks() {
		needRefreshSelectTrack = true;
	}
	/// <summary>
	/// Set false while ClickButton handles a press. Update and Escape ignore input until it returns
	/// to true at the end of ClickButton, so two presses never overlap.
	/// </summary>
	public bool isNullClick = true;
	
	public enum Fade {In, Out};
	/// <summary>
	/// Length in seconds of the fade-ins started from OnLevelWasLoaded and PauseContinue.
	/// </summary>
	float fadeTime = 5.0f;
	/// <summary>
	/// While true, Update copies the SDK's touch lock into isBlockMenuTouch. Each change is also
	/// sent to the object named SDK as an EnableSDK message.
	/// </summary>
	bool isEnabledSDK = true;
	float fackTime = 5.0f;
	/// <summary>
	/// Credits charged for the alternate skin of any car.
	/// </summary>
	int skin_cost = 1200;

	/// <summary>
	/// Keeps a single Menu across scene loads. A duplicate that arrives with a reloaded scene
	/// destroys itself and returns before it changes any state.
	/// </summary>
	private void Awake(){
		if(Menu.instance != null){
			Destroy(gameObject);
			return;
		}		
		Menu.instance = this;
		DontDestroyOnLoad(gameObject);
		Menu.cur_state = "menu";
	}

	/// <summary>
	/// Hides the finish screen and HUD, disables the SDK and reloads current_level_id through
	/// StartRace, so the same race starts again.
	/// </summary>
	void showYourRecord() {
		isEnabledSDK = false;
		GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
		complete.SetActive(false);
		gameplay_butons.SetActive(false);
		StartCoroutine("StartRace");
		Banners.gameState = Banners.state.selectLevel;
		Banners.bannerFlag = true;
	}

	void Start () {
		needRefreshSelectTrack = false;
		needUpgradeShop = false;
		// A missing key yields 0.
		counter_lock = PlayerPrefs.GetInt("counter_lock", 0);
		
		// The language name is kept for DrawTimer, which switches its seconds suffix on it.
		_lang = Application.systemLanguage.ToString();
		_week.text = DoTranslate("USER_RECORDS_WEEK");
		_mounth.text = DoTranslate("USER_RECORDS_MOUNTH");
		_overall.text = DoTranslate("USER_RECORDS_TOTAL");
		_req.text = DoTranslate("GLOBAL_RECORDS_REQ");
		_req1.text = DoTranslate("GLOBAL_RECORDS_REQ1");
		menu_loading.text = DoTranslate("LOADING");
		
		useGUILayout = false;
		// Stops the device screen from dimming during menus and races.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Input.multiTouchEnabled = true;
		// The camera size is set once at start, from the screen's aspect ratio.
		ChangeScreenScale();
		// The main menu is the first window that ToNextMenu will hide.
		last_window = main_menu;
		
		// The editor reads the stored flags, inverted, so 0 means on. A device ignores them and
		// takes both switches from one plugin call.
		if (Application.isEditor) {
			if (PlayerPrefs.GetInt("isSound") == 0) {
				Menu.isSound = true;
			} else {
				Menu.isSound = false;
			}
			
			if (PlayerPrefs.GetInt("isMusic") == 0) {
				Menu.isMusic = true;
			} else {
				Menu.isMusic = false;
			}
		} else {
			if(CmBillingAndroid.Instance.IsMusicEnabled()) {
				Menu.isSound = true;
				Menu.isMusic = true;
			} else {
				Menu.isSound = false;
				Menu.isMusic = false;
			}
		}
		
		// Creates the sound object whose AudioSources are used through SoundScript statics.
		Instantiate(sounds);
		
		// The name passed matches no case in ClickButton, so this only logs, holds input for 0.1 s
		// and then re-enables it.
		StartCoroutine(ClickButton("shit lags!"));
		// Credits come from the saved Coins value. They are capped only later, when UpgradeShop
		// runs.
		JCar.credits = PlayerPrefs.GetInt("Coins");
		print("credits: " + JCar.credits);
		
		// The first car is owned from the first launch, so the garage always has a usable car; an
		// existing key is left as it is.
		if (!PlayerPrefs.HasKey("Car0.Bought")) {
			PlayerPrefs.SetInt("Car0.Bought", 1);
		}
		
		// Rewritten on every start, so car 4 always has saw level 1, its saw bar shows as bought
		// and its saw price is hidden.
		PlayerPrefs.SetInt("Car4.Saw", 1);
		
		UpdateMainButtons();
		CheckFreeRide();
		// Star thresholds must be filled before any SetStars or DonateOpenAll call reads
		// tracks_points.
		AddStarsPoints();	
		
		// The stored other_key decides whether both server ad components stop auto-playing and are
		// hidden. With 3290 the Banners copy is narrowed to 329, and if open_all holds 666 the
		// full unlock is applied again.
		Banners.other_key = PlayerPrefs.GetInt("other_key");
		if (Banners.other_key == 3290) {
			Banners.other_key = 329;
			if (PlayerPrefs.GetInt("open_all") == 666) {
				DonateOpenAll();
			}
			isAdv = false;
			SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().autoPlay = false;
			SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
			
			SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().autoPlay = false;
			SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
		} else if(PlayerPrefs.GetInt("other_key") == 329) {
			isAdv = false;
			SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().autoPlay = false;
			SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
			
			SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().autoPlay = false;
			SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
		} else {
			isAdv = true;
		}
		isAdv = false;
		// Lays out the complete and pause groups for the isAdv value in force at this point.
		AdvCheck();
		
		// Stays 0 when no time is saved, and DateTime.FromBinary(0) is year 1, so the first launch
		// always passes the new-day test below.
		long a = 0;
		if (PlayerPrefs.HasKey("dailyTime")) {
			a = Convert.ToInt64(PlayerPrefs.GetString("dailyTime"));
		}
		var now = DateTime.FromBinary(a);
		var look = System.DateTime.Now;
		// Compares calendar dates only: a later year, a later month in the same year, or a later
		// day in the same month. Example: a saved 5 March 23:50 and now 6 March 00:05 passes,
		// while 6 March 08:00 against 6 March 23:00 does not.
		if ((look.Year > now.Year) || ((look.Year == now.Year) && (look.Month > now.Month)) || ((look.Year == now.Year) && ((look.Month == now.Month) && (look.Day > now.Day)))) {
			// Time left until local midnight for the daily window. Example: at 21:30 the span is 2
			// hours 30 minutes.
			DateTime tomorrow = look.AddDays(1);
			DateTime tomorrowMorning = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0, tomorrow.Kind);
			TimeSpan m = tomorrowMorning.Subtract(look);
			daily_time_text.text = "" + m.Hours + "小时" + m.Minutes + "分";
			
			// The current time is saved before the bonus is added, so a second start on the same
			// date takes the else branch.
			PlayerPrefs.SetString("dailyTime", look.ToBinary().ToString());
			// The daily bonus of 500 credits is saved at once. No cap applies here; UpgradeShop
			// clamps the total later.
			JCar.credits += 500;
			PlayerPrefs.SetInt("Coins", JCar.credits);
		} else {
			// When no bonus was given the daily window is hidden; otherwise it stays shown until
			// daily_ok.
			daily_window.SetActive(false);
		}
	}
	/// <summary>
	/// Places the complete and pause button groups for the two layouts. With isAdv false each top
	/// half sits 0.5 units lower and each bottom half 0.5 units higher than with isAdv true.
	/// </summary>
	public void AdvCheck() {
		if (!isAdv) {
						complete_group_top.localPosition = new Vector3 (-1.0f, 1.5f, 0.1f);
						complete_group_bottom.localPosition = new Vector3 (-1.0f, -1.5f, 0.1f);
						pause_group_top.localPosition = new Vector3 (-1.0f, 0.5f, 0.1f);
						pause_group_bottom.localPosition = new Vector3 (-1.0f, -2.5f, 0.1f);
				} else {
						complete_group_top.localPosition = new Vector3 (-1.0f, 2.0f, 0.1f);
						complete_group_bottom.localPosition = new Vector3 (-1.0f, -2.0f, 0.1f);
						pause_group_top.localPosition = new Vector3 (-1.0f, 1.0f, 0.1f);
						pause_group_bottom.localPosition = new Vector3 (-1.0f, -3.0f, 0.1f);
				}
	}
	
		
	/// <summary>
	/// Screens narrower than aspect 1.4 get orthographic size 6, so more of the scene fits
	/// vertically. Example: 4:3 is 1.33 and gets 6, while 16:9 is 1.78 and gets 5.
	/// </summary>
	void ChangeScreenScale(){
		if((float) Screen.width / Screen.height < 1.4f) {
			camera.orthographicSize = 6f;
		} else {
			camera.orthographicSize = 5f;
		}
	}

	/// <summary>
	/// Scene 2 reopens the garage and swaps race music for menu music. Any scene above 2 is a race:
	/// menu input is blocked, the HUD is shown, the car for current_car_id is spawned and race
	/// music fades in over fadeTime. Scenes 0 and 1 do nothing here.
	/// </summary>
	void OnLevelWasLoaded(int level){
		
		if(level == 2){
			OnLoadGarage();
			if(Menu.isMusic && !SoundScript.MenuMusic.isPlaying){
				SoundScript.RaceMusic.Stop();
				SoundScript.MenuMusic.Play();
			}
		}else if(level > 2){
			Menu.isBlockMenuTouch = true;
			main_menu_bg.SetActive(false);
			main_menu_loading.SetActive(false);
			gameplay_butons.SetActive(true);
			instance_car = (GameObject) Instantiate(prefab_cars[current_car_id]);
			if(Menu.isMusic){
				SoundScript.MenuMusic.Stop();
				StartCoroutine(FadeAudio(SoundScript.RaceMusic, fadeTime, Fade.In));
			}
		}
	}

	/// <summary>
	/// Central gate for sound effects; nothing plays while isSound is off.
	/// </summary>
	public static void PlaySound(AudioSource _audio) {
		if(Menu.isSound)
			_audio.Play();
	}

	/// <summary>
	/// Shows the main menu and sets menu_level back to 0. It then matches the options and info
	/// groups and the sound and music overlays to the static flags.
	/// </summary>
	void UpdateMainButtons(){
		main_menu.SetActive(true);
		menu_level = 0;
		if(Menu.ifShowOptions){
			options_group.SetActive(true);
		}else{
			options_group.SetActive(false);
		}
		
		if(Menu.ifShowInfo){
			info_group.SetActive(true);
		}else{
			info_group.SetActive(false);
		}
		
		if(!Menu.isSound){
			disable_sound.SetActive(true);
		}else{
			disable_sound.SetActive(false);
		}
		
		if(!Menu.isMusic){
			disable_music.SetActive(true);
		}else{
			disable_music.SetActive(false);
		}

		if(Menu.ifShowOptions == false)
			options_group.SetActive(false);

		if(Menu.ifShowInfo == false)
			info_group.SetActive(false);
	}

	/// <summary>
	/// Flips sound and stores it inverted, 0 for on and 1 for off, the same encoding Start reads in
	/// the editor.
	/// </summary>
	void ChangeSound(){
		Menu.isSound = !Menu.isSound;
		if(Menu.isSound)
			PlayerPrefs.SetInt("isSound", 0);
		else
			PlayerPrefs.SetInt("isSound", 1);
	}

	/// <summary>
	/// Same inverted storage as ChangeSound, for music.
	/// </summary>
	void ChangeMusic(){
		Menu.isMusic = !Menu.isMusic;
		if(Menu.isMusic)
			PlayerPrefs.SetInt("isMusic", 0);
		else
			PlayerPrefs.SetInt("isMusic", 1);
	}

	/// <summary>
	/// Fills three score thresholds for each of level ids 2 to 6.
	/// </summary>
	void AddStarsPoints(){
		tracks_points[2, 0] = 10;
		tracks_points[2, 1] = 10;
		tracks_points[2, 2] = 10;
		
		tracks_points[3, 0] = 1600;
		tracks_points[3, 1] = 1800;
		tracks_points[3, 2] = 2000;
		
		tracks_points[4, 0] = 3400;
		tracks_points[4, 1] = 3600;
		tracks_points[4, 2] = 3800;
		
		tracks_points[5, 0] = 2700;
		tracks_points[5, 1] = 2900;
		tracks_points[5, 2] = 3100;
		
		tracks_points[6, 0] = 2300;
		tracks_points[6, 1] = 2500;
		tracks_points[6, 2] = 2700;
	}

	/// <summary>
	/// Always turns free ride off and labels the select screen with the story-mode text.
	/// </summary>
	public void CheckFreeRide() {
		Menu.isFreeRide = false;
		select_mode.text = DoTranslate("MODE_STORY");
	}

	/// <summary>
	/// Word-wraps text into textMesh one word at a time, measuring the rendered width after each
	/// word. When the width exceeds max_size the newest word moves onto a new line. The bounds
	/// cover every line, so the width compared is that of the widest line so far.
	/// </summary>
	public void SetText(TextMesh textMesh, string text, int max_size, bool isTut) {
		if(string.IsNullOrEmpty(text)) {
			textMesh.text = string.Empty;
			return;
		}

		string[] words = text.Split(' ');
		string t_text = string.Empty;
		
		for(int i = 0; i < words.Length; i++) {
			string word_i = words[i].Trim();
			
			if(i == 0) {
				t_text = words[0];
				textMesh.text = t_text;
			} 
			
			if(i > 0) {
				t_text = t_text + " " + word_i;
				textMesh.text = t_text;
			}
			
			float t_size = textMesh.renderer.bounds.size.x;
			
			if(t_size > max_size) {
				// Removes only the word's own characters, so the space before it stays at the end
				// of the line. Example: "go far" with word "far" becomes "go " + newline + "far".
				t_text = t_text.Substring(0, t_text.Length - word_i.Length);
				t_text = t_text + "\n" + word_i;
				// Carets in the text become line breaks at this point.
				t_text = t_text.Replace("^", "\n");
				textMesh.text = t_text;
			}
		}
		// Tutorial captions also turn on the tutorial backdrop.
		if (isTut) {
			tutorial_bg.SetActive(true);
		}
	}
	
	/// <summary>
	/// Looks the key up in the shared Translate.words table. A missing key shows the literal text
	/// error instead of throwing.
	/// </summary>
	public string DoTranslate(string _key) {
		if (Translate.words.ContainsKey(_key)) {
			return Translate.words[_key];
		}
		return "error";
	}
	
	/// <summary>
	/// Same lookup, but carets in the entry become line breaks.
	/// </summary>
	public string DoTranslateWrap(string _key) {
		if (Translate.words.ContainsKey(_key)) {
			return Translate.words[_key].Replace("^", "\n");
		}
		return "error";
	}
	
	/// <summary>
	/// Puts the target count of achievement ach_id in place of [x]. Example: a target of 100 turns
	/// "[x] kills" into "100 kills".
	/// </summary>
	public string DoTranslateAchievs(string _key, int ach_id) {
		if (Translate.words.ContainsKey(_key)) {
			return Translate.words[_key].Replace("[x]", achievements_max_points[ach_id].ToString());
		}
		return "error";
	}
	
	/// <summary>
	/// Puts the credit amount of purchase don_id in place of [x], from donate_table.
	/// </summary>
	public string DoTranslateDonate(string _key, int don_id) {
		if (Translate.words.ContainsKey(_key)) {
			return Translate.words[_key].Replace("[x]", donate_table[don_id].ToString());
		}
		return "error";
	}

	/// <summary>
	/// Chooses the star texture for a score: 0 gives texture 0, above column 2 gives 3, above
	/// column 1 gives 2, and anything else gives 1. Example on level 3, with thresholds
	/// 1600/1800/2000: 1900 gives 2, 2000 also gives 2 because the tests are strict, and 2001 gives
	/// 3.
	/// </summary>
	public void SetStars(int _points, int lvl_id, Renderer ren){
		if(_points == 0)
			ren.material.mainTexture = select_tracks_stars[0];
		else if(_points > tracks_points[lvl_id, 2])
			ren.material.mainTexture = select_tracks_stars[3];
		else if(_points > tracks_points[lvl_id, 1])
			ren.material.mainTexture = select_tracks_stars[2];
		else
			ren.material.mainTexture = select_tracks_stars[1];
	}

	/// <summary>
	/// Reads the best score of level ids 2 to 6 from LevelN and shows stars for each. Money labels
	/// appear for 3 to 6, and those four scores are summed into the grand total. Track i+1 stays
	/// locked while track i still has a score of 0.
	/// </summary>
	public void RefreshSelectTrack(){
		int grand_total = 0;
		for (int i = 2; i < 7; i++) {
			int lvl_res = PlayerPrefs.GetInt("Level" + i);
			// Level 2 gets stars but no money label, and it is left out of the grand total.
			if(i != 2){
				select_tracks_money[i].text = "" + lvl_res;
				grand_total += lvl_res;
			}
			SetStars(lvl_res, i, select_tracks_stars_go[i]);
			
			// Track 3 is never locked.
			select_tracks_locks[3].SetActive(false);
			
			// The bound keeps i + 1 at or below lock index 6.
			if(i < 6){
			if(lvl_res == 0) {
				select_tracks_locks[i + 1].SetActive(true);
			} else {
				select_tracks_locks[i + 1].SetActive(false);
			}
			}
		}
		select_grand_total.text = DoTranslate("GRAND_TOTAL") + ": " + grand_total;
		
		// IsUnloackAll set to 1 clears the locks on tracks 3 to 6; free ride on its own clears
		// only 3 to 5.
		bool unlock_all = PlayerPrefs.GetInt("IsUnloackAll") == 1 ? true : false;
		
		if (Menu.isFreeRide || unlock_all) {
			select_tracks_locks[3].SetActive(false);
			select_tracks_locks[4].SetActive(false);
			select_tracks_locks[5].SetActive(false);
		}
		
		if (unlock_all) {
			select_tracks_locks[6].SetActive(false);
		}
    }

	/// <summary>
	/// Sets the pause menu's sound and music labels from the current switches.
	/// </summary>
	public void UpdateAudioButtons(){
		if(Menu.isSound){
			p_text_sound.text = DoTranslate("SOUND_ON");
		}else{
			p_text_sound.text = DoTranslate("SOUND_OFF");
		}
		if(Menu.isMusic){
			p_text_music.text = DoTranslate("MUSIC_ON");
		}else{
			p_text_music.text = DoTranslate("MUSIC_OFF");
		}
	}

	/// <summary>
	/// Returns RANK_(5 - i) for the first threshold i that the ach_1 count reaches, so index 0 maps
	/// to RANK_5 and index 1 to RANK_4. With no match the result is an empty string.
	/// </summary>
	public string GetRank() {
		for (int i = 0; i < stats_rank_points.Length; i++) {
			if (PlayerPrefs.GetInt("ach_1") >= stats_rank_points[i]) {
				return DoTranslate("RANK_" + (5 - i));
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// For each achievement from index 1, shows the stored ach_i count in the stats column and
	/// progress as count/target, capped at the target. It also tints the tile and records
	/// completion. Example: 250 against a target of 200 shows 200/200 as complete.
	/// </summary>
	public void UpdateAchievements(){
		for (int i = 1; i < achievements_max_points.Length; i++) {
			int current_points = PlayerPrefs.GetInt("ach_" + i);
			// The rank label is refreshed once, on the ach_1 pass, because GetRank reads that
			// counter.
			if (i == 1) {
				stats_rank.text = GetRank();
			}
			stats_text[i].text = "" + current_points;
			if(current_points >= achievements_max_points[i]){
				achievements_text[i].text = achievements_max_points[i] + "/" + achievements_max_points[i];
				achievements_mat[i].material.color = ach_complete;
				achievements_status[i] = true;
			} else {
				achievements_text[i].text = current_points + "/" + achievements_max_points[i];
				achievements_mat[i].material.color = ach_normal;
				achievements_status[i] = false;
			}
		}
	}

	/// <summary>
	/// Sets the board title from rating_current and shows only the arrows that can still move
	/// between boards 0 and rating_max.
	/// </summary>
	public void UpdateRating(){
		rating_scroll = Mathf.Clamp(rating_scroll, 1, 90);

		rating_title.text = DoTranslate("RATING_" + rating_current + "");
		
		if(rating_current == 0){
		  rating_left.SetActive(false);
		}else{
		  rating_left.SetActive(true);
		}
		
		if(rating_current == rating_max){
		  rating_right.SetActive(false);
		}else{
		  rating_right.SetActive(true);
		}
	}

	/// <summary>
	/// Runs deferred refreshes, syncs the SDK touch lock and the loading countdown, and turns taps
	/// or clicks into button presses. Escape is handled last.
	/// </summary>
	void Update () {
		// Deferred refreshes run before input, so any press this frame sees current screens.
		if (needUpgradeShop) {
			UpgradeShop();
			needUpgradeShop = false;
		}
		if (needRefreshSelectTrack) {
			RefreshSelectTrack();
			needRefreshSelectTrack = false;
		}
		// While the SDK is enabled, its touch lock replaces isBlockMenuTouch every frame, whatever
		// other code set.
		if (isEnabledSDK) {
				if (TalriNix.SDK.Core.touch_locked ()) {
						Menu.isBlockMenuTouch = true;
				} else {
						Menu.isBlockMenuTouch = false;
				}
		} 
		// Updates the countdown text every frame, even while menu input is blocked.
		DrawTimer ();
		
		if (!isBlockMenuTouch) {	
			
			if (Menu.isTouch) {
				// Only the first touch is read, and only while no ClickButton run is in progress.
				if (isNullClick && Input.touchCount > 0) {
					Touch t = Input.GetTouch(0);		
					// Moving more than 25 pixels from the start drops the pending press, so a drag
					// never becomes a click. Any Moved frame returns early and skips the Escape
					// check below.
					if (t.phase == TouchPhase.Moved) {
						if (last_collider != null  &&  began_tap_pos != Vector2.zero) {
							if (Vector2.Distance(began_tap_pos, t.position) > 25f) {
								last_collider = null;
								began_tap_pos = Vector2.zero;
							}
						}						
						return;
					}
						
					// A click needs Began and then Ended on the same collider, hit within 40 units
					// along this object's camera ray.
					if (isNullClick && Physics.Raycast(gameObject.camera.ScreenPointToRay(t.position), out hit, 40, raycastLayers)) {
							if (t.phase == TouchPhase.Began) {
								last_collider = hit.collider;
								began_tap_pos = t.position;
                            } else if (t.phase == TouchPhase.Ended && last_collider == hit.collider) {
								last_collider = null;
								PreClick(hit.collider.gameObject);
                            }
					}
                }
			} else {
				if (isNullClick) {
					// The mouse path works the same way: the press stores the collider, and a
					// release over that same collider triggers the click.
					if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) {
						if (Physics.Raycast(gameObject.camera.ScreenPointToRay(Input.mousePosition), out hit, 40, raycastLayers)) {
							if (Input.GetMouseButtonDown(0)) {
								last_collider = hit.collider;
                            } else if (Input.GetMouseButtonUp(0) && last_collider == hit.collider) {
								PreClick(hit.collider.gameObject);
							}
						}
					}
				}
			}
		} //блок кнопок меню
		
		// Escape, in priority order: pause a running race, open the exit prompt from the main
		// menu, step back from a sub-window in a menu scene, or close the share window.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (isNullClick && !JCar.isShowAchive && !blockEscape) {
				if (Application.loadedLevel > 2 && !JCar.is_pause && !isLockScreen) {
					Pause();
				} else if (main_menu.activeSelf && menu_level == 0) {
					ToNextMenu(exit_window);
				} else if (menu_level != 0 && Application.loadedLevel < 3 && !tutorial_garage.activeSelf && !share_window.activeSelf) {
					// Outside the shop and unlock windows, Escape goes back to the main menu.
					// Inside the shop, an open dialog closes back into the shop; with no dialog
					// open it returns to track selection.
					if (!upgrades.activeSelf && !unblock_level.activeSelf) {
						isEnabledSDK = true;
						GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
						ToNextMenu(main_menu);
					} else {
						if (donate_window.activeSelf || confirm_window.activeSelf || select_car_skin.activeSelf || pre_donate_window.activeSelf) {
							upgrades.SetActive(true);
							donate_window.SetActive(false);
							pre_donate_window.SetActive(false);
							confirm_window.SetActive(false);
							select_car_skin.SetActive(false);
							UpgradeShop();
						} else {
							Banners.gameState = Banners.state.selectLevel;
							Banners.bannerFlag = true;
							ToNextMenu(select_track);
						}
					}
				} else if (share_window.activeSelf) {
					share_window.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Pauses only during a race when nothing else holds the game: no escape block, no next-screen
	/// overlay, not already paused, no finish screen, a time scale of exactly 1 and no achievement
	/// popup. It then stops time and mutes the listener.
	/// </summary>
	public void Pause () {
		if (!Menu.blockEscape && !bg_to_next.activeInHierarchy && !JCar.is_pause && !complete.activeSelf && Time.timeScale == 1.0f && Application.loadedLevel > 2 && !JCar.isShowAchive) {
			Banners.gameState = Banners.state.window;
			Banners.bannerFlag = true;
			JCar.is_pause = true;
			if (pause != null && JCar.is_pause) {
				Menu.isBlockMenuTouch = false;
				Time.timeScale = 0;
				AudioListener.volume = 0;
	            // Race music is left alone while a fade is running, so the fade coroutine keeps
	            // control of it.
	            if(SoundScript.RaceMusic.isPlaying && !isFade) {
	                SoundScript.RaceMusic.Pause();
	            }
				UpdateAudioButtons();
				pause.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Restores time and volume, blocks menu input again for the race, and resumes or pauses the
	/// car's audio and the race music to match the switches.
	/// </summary>
	public void PauseContinue () {
		Banners.gameState = Banners.state.game;
        Banners.bannerFlag = true;
        JCar.is_pause = false;
        Menu.isBlockMenuTouch = true;
        pause.SetActive(false);
        AudioListener.volume = 1f;
		Time.timeScale = 1f;
        
        if(!Menu.isSound)
            instance_car.audio.Pause();
            else if(!instance_car.audio.isPlaying)
                instance_car.audio.Play();
        
        if(Menu.isMusic) {
			if (!SoundScript.RaceMusic.isPlaying) {
				if (!isFade) {
			    	// Race music returns with a fade-in over fadeTime, but only when no fade is
			    	// already running.
			    	StartCoroutine(FadeAudio(SoundScript.RaceMusic, fadeTime, Fade.In));
				}
            }
        } else {
			if(!Menu.isMusic)
				SoundScript.RaceMusic.Pause();
        }
    }	

	/// <summary>
	/// Shows the loading screen and clears the next-screen overlay. It destroys the garage car so
	/// OnLevelWasLoaded can spawn a fresh one for current_car_id, then loads current_level_id after
	/// one yield.
	/// </summary>
	IEnumerator StartRace(){
		cur_state = "game";
		isEnabledSDK = false;
		GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
		main_menu_bg.SetActive(true);
		main_menu_loading.SetActive(true);
		bg_to_next.SetActive (false);
		timer_loading.text = "";
		timer_loading1.text = "";
		
		// Time scale is reset because a paused or exited race can leave it at 0.
		Time.timeScale = 1;
			Destroy(Menu.instance_car);
		yield return new WaitForSeconds(0);
		Banners.gameState = Banners.state.game;
		Banners.bannerFlag = true;
		Application.LoadLevel(current_level_id);
	}
	
	/// <summary>
	/// Disables the SDK and loads scene 2 when elsewhere, so OnLevelWasLoaded calls OnLoadGarage.
	/// Already in scene 2, it calls OnLoadGarage directly.
	/// </summary>
	void OpenGarage(){
		isEnabledSDK = false;
		GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
		Banners.gameState = Banners.state.garage;
		Banners.bannerFlag = true;
		if(Application.loadedLevel != 2){
			Application.LoadLevel(2);
		}else{
			OnLoadGarage();
		}
	}

	/// <summary>
	/// Unblocks input and restores time and volume, which p_exit set to 0. It then shows the
	/// upgrade shop or, when isLoadSelectLevel was set, the track selection.
	/// </summary>
	void OnLoadGarage(){
		if(isThisTutorial)  //если была запущена обучалка, то остановить флаг запуска обучалки после возврата в гараж
			isThisTutorial = false;
		Menu.isBlockMenuTouch = false;
		Time.timeScale = 1;
		AudioListener.volume = 1f;
		main_menu_loading.SetActive(false);
		if(!isLoadSelectLevel){
			gameplay_butons.SetActive(false);
			main_menu.SetActive(false);
			main_menu_bg.SetActive(false);
			select_track.SetActive(false);
			upgrades.SetActive(true);
			UpgradeShop();

		}else{
			Banners.gameState = Banners.state.selectLevel;
			Banners.bannerFlag = true;
			isLoadSelectLevel = false;
			ToNextMenu(select_track);
		}
	}
	
	/// <summary>
	/// Computes the credit cap used by UpgradeShop and StartDonate.
	/// </summary>
	public int MaxCoins() {
		int max = cars_price[1] - 300;
		
		if (PlayerPrefs.GetInt("Level3") != 0) {
			if (PlayerPrefs.GetInt("Car1.Bought") == 1) {
				max = cars_price[2] - 1000;
			} else {
				max = cars_price[1];
			}
		}
		
		if (PlayerPrefs.GetInt("Level4") != 0) {
			if (PlayerPrefs.GetInt("Car2.Bought") == 1) {
				max = cars_price[3] - 1500;
			} else {
				max = cars_price[2];
			}
		}
		
		if (PlayerPrefs.GetInt("Level5") != 0) {
			if (PlayerPrefs.GetInt("Car3.Bought") == 1) {
				max = cars_price[4] - 2500;
			} else {
				max = cars_price[3];
			}
		}
		
		if (PlayerPrefs.GetInt("Level6") != 0) {
			max = cars_price[4];
		}
		
		max = 100000;
		
		// The result is 100000 plus the stored Limit, which StartDonate raises when a purchase
		// would go past the cap. Example: a Limit of 4000 gives 104000.
		return max + PlayerPrefs.GetInt("Limit");
	}

	/// <summary>
	/// Rebuilds the garage for current_car_id: clamps and saves credits, sets the arrows and buy
	/// buttons, loads six upgrade levels into JCar, paints the level bars and prices, swaps icons
	/// and spawns the car model. Code that changes the car id or a saved level calls this
	/// afterwards.
	/// </summary>
	public void UpgradeShop() {
		max_coins = MaxCoins();
		// Credits above the cap are cut to the cap and saved. Example: 100400 credits with a cap
		// of 100000 become 100000.
		if (JCar.credits > max_coins) {
			JCar.credits = max_coins;
		}
		PlayerPrefs.SetInt("Coins", JCar.credits);
		
		your_credits.text = "" + JCar.credits + " / " + max_coins;
		up_car_name.text = car_names[current_car_id];
		up_car_cost.text = "";
		if(current_car_id == 0){
		left_arrow.SetActive(false);
		}else{
		left_arrow.SetActive(true);
		}
		if(current_car_id == prefab_cars.Length-1){
		right_arrow.SetActive(false);
		}else{
		right_arrow.SetActive(true);
		}
		if (current_car_id > -1) {
			if (PlayerPrefs.GetInt("Car" + current_car_id + ".Bought") == 1) {
				
				buy_car_button.SetActive(false);
				// The lock button is hidden when either the cap or the current credits reach this
				// car's price.
				if (max_coins >= cars_price[current_car_id] || JCar.credits >= cars_price[current_car_id]) {
					lock_button.SetActive(false);
				}
				
				
				// Colour 0 is the default skin and can always race. Any other colour must equal
				// SkinBought before the race button shows; otherwise the skin purchase button and
				// its price appear.
				if (PlayerPrefs.GetInt("Car" + current_car_id + ".Color") == 0 || PlayerPrefs.GetInt("Car" + current_car_id + ".Color") == PlayerPrefs.GetInt("Car" + current_car_id + ".SkinBought")) {
					up_go.SetActive(true);
					buy_skin_button.SetActive(false);
				} else {
					up_go.SetActive(false);
					buy_skin_button.SetActive(true);
					up_car_cost.text = "" + skin_cost;
					up_car_cost.transform.localPosition = new Vector3(-0.0132f, up_car_cost.transform.localPosition.y, up_car_cost.transform.localPosition.z);
				}
				up_paint_butt.SetActive(true);
			} else {
				// For an unowned car only the buy button shows. The cost label is filled with the
				// price and then replaced with a fixed label.
				up_go.SetActive(false);
				up_paint_butt.SetActive(false);
				buy_skin_button.SetActive(false);
				buy_car_button.SetActive(true);
				lock_button.SetActive(false);
				up_car_cost.text = "" + cars_price[current_car_id];
                up_car_cost.text = "获得";
                up_car_cost.transform.localPosition = new Vector3(-0.025f, up_car_cost.transform.localPosition.y, up_car_cost.transform.localPosition.z);
			}
		}
		JCar.engine_lvl = PlayerPrefs.GetInt("Car" + current_car_id + ".Engine");
		JCar.wheels_lvl = PlayerPrefs.GetInt("Car" + current_car_id + ".Wheels");
		JCar.fuel_lvl   = PlayerPrefs.GetInt("Car" + current_car_id + ".Fuel");
		JCar.saw_lvl    = PlayerPrefs.GetInt("Car" + current_car_id + ".Saw");
		JCar.nitro_lvl  = PlayerPrefs.GetInt("Car" + current_car_id + ".Nitro");
		JCar.gun_lvl    = PlayerPrefs.GetInt("Car" + current_car_id + ".Gun");

		// Engine, wheels and fuel bars have one more cell than price entries, and every cell up to
		// the level lights up. Example: level 0 lights cell 0, and level 2 lights cells 0 to 2.
		for (int i = 0; i < engine_upgrade.Length + 1; i++) {
			if (i <= JCar.engine_lvl) {
				bar_engine[i].material = bar_a;
            } else {
                bar_engine[i].material = bar_na;
			}
            
		}
        
        for (int i = 0; i < wheels_upgrade.Length + 1; i++) {
			if (i <= JCar.wheels_lvl) {
				bar_wheels[i].material = bar_a;
            } else {
                bar_wheels[i].material = bar_na;
			}
            
		}
        
        for (int i = 0; i < fuel_upgrade.Length + 1; i++) {
			if (i <= JCar.fuel_lvl) {
				bar_fuel[i].material = bar_a;
            } else {
                bar_fuel[i].material = bar_na;
			}
            
		}
        
        if (JCar.saw_lvl == 1) {
			bar_saw.material = bar_a;
        } else {
            bar_saw.material = bar_na;
		}
        
        // Nitro and gun bars have one cell per price entry, and only cells below the level light
        // up. Example: level 0 lights none, and level 2 lights cells 0 and 1.
        for (int i = 0; i < nitro_upgrade.Length; i++) {
			if (i <= JCar.nitro_lvl - 1) {
				bar_nitro[i].material = bar_a;
            } else {
                bar_nitro[i].material = bar_na;
			}
            
		}
        
        
        for (int i = 0; i < gun_upgrade.Length; i++) {
			if (i <= JCar.gun_lvl - 1) {
				bar_gun[i].material = bar_a;
            } else {
                bar_gun[i].material = bar_na;
			}
            
		}
        
        
		// At the top level, where the level equals the array length, the price label hides.
		// Otherwise it shows the next price times the car multiplier, truncated. Example: base 500
		// with multiplier 1.5 shows 750.
		if (JCar.engine_lvl != engine_upgrade.Length) {
			buy_engine.text = "" + (int) (engine_upgrade[JCar.engine_lvl] * mnozh_shop[current_car_id]);
		   buy_engine.gameObject.SetActive(true);
		} else {
		   buy_engine.gameObject.SetActive(false);
		}
		if (JCar.wheels_lvl != wheels_upgrade.Length) {
			buy_wheels.text = "" + (int) (wheels_upgrade[JCar.wheels_lvl] * mnozh_shop[current_car_id]);
		    buy_wheels.gameObject.SetActive(true);
		} else {
			 buy_wheels.gameObject.SetActive(false);
		}
		if (JCar.fuel_lvl != fuel_upgrade.Length) {
			buy_fuel.text = "" + (int) (fuel_upgrade[JCar.fuel_lvl] * mnozh_shop[current_car_id]);
		    buy_fuel.gameObject.SetActive(true);
		} else {
		   buy_fuel.gameObject.SetActive(false);
		}
		// The saw has a single step, so level 1 hides its price.
		if (JCar.saw_lvl != 1) {
			buy_saw.text = "" + (int) (saw_upgrade[JCar.saw_lvl] * mnozh_shop[current_car_id]);
		    buy_saw.gameObject.SetActive(true);
		} else {
		   buy_saw.gameObject.SetActive(false);
		}
		if (JCar.nitro_lvl != nitro_upgrade.Length) {
			buy_nitro.text =   "" + (int) (nitro_upgrade[JCar.nitro_lvl] * mnozh_shop[current_car_id]);
		    buy_nitro.gameObject.SetActive(true);
		} else {
		   buy_nitro.gameObject.SetActive(false);
		}
		if (JCar.gun_lvl != gun_upgrade.Length) {
			buy_gun.text = "" + (int) (gun_upgrade[JCar.gun_lvl] * mnozh_shop[current_car_id]);
		    buy_gun.gameObject.SetActive(true);
		} else {
		   buy_gun.gameObject.SetActive(false);
		}
		
		mat_icon_nitro.material.mainTexture = icons_nitro[current_car_id];
		mat_icon_gun.material.mainTexture   = icons_gun[current_car_id];
		mat_icon_otval.material.mainTexture   = icons_otval[current_car_id];
		// Cars 2 and 4 use the wheel icons 3 entries further along the array.
		if(current_car_id != 2 && current_car_id != 4)
			mat_icon_wheels.material.mainTexture= icons_wheels[JCar.wheels_lvl];
		else
			mat_icon_wheels.material.mainTexture= icons_wheels[JCar.wheels_lvl+3];
		
		// The old car is destroyed before a new one is spawned, so exactly one shop car stays in
		// the scene after each refresh.
		Destroy(instance_projector);
		Destroy(instance_car);
		
		instance_car = (GameObject) Instantiate(prefab_cars[current_car_id]);
		
		// TUTORIAL HAND
		if (current_car_id == 0) {
			// The garage tutorial opens when the first car still has wheels at level 0 and the
			// credits cover the first wheels upgrade. Other dialogs close, and the highlighted
			// item is pulled 2 units forward in z.
			if (PlayerPrefs.GetInt("Car0.Wheels") == 0 && JCar.credits >= wheels_upgrade[0] * mnozh_shop[current_car_id]) {
				donate_window.SetActive(false);
				pre_donate_window.SetActive(false);
				confirm_window.SetActive(false);
				select_car_skin.SetActive(false);
				// If the tutorial is already open, the item goes back first, so the saved position
				// is never the pulled-forward one.
				if (tutorial_garage.activeSelf) {
					tutorial_garage_item.transform.localPosition = tutorial_garage_item_pos;
				}
				tutorial_garage.SetActive(true);
				tutorial_garage_item_pos = tutorial_garage_item.transform.localPosition;
				tutorial_garage_item.transform.localPosition = new Vector3(tutorial_garage_item.transform.localPosition.x, tutorial_garage_item.transform.localPosition.y, tutorial_garage_item.transform.localPosition.z - 2f);
				SetText(tr_tutorial_garage, DoTranslate("TUTORIAL_GARAGE_1"), 7, false);
				tr_tutorial_garage_2.text = DoTranslate("TUTORIAL_GARAGE_2");
			}
		}
    }

	/// <summary>
	/// Adds the purchase's credits. Any excess over MaxCoins raises Limit by that amount, so the
	/// cap grows and UpgradeShop's clamp keeps the full sum. Example: cap 100000 and credits 99000
	/// plus 5000 give 104000; Limit grows by 4000 and the new cap is 104000.
	/// </summary>
	public void StartDonate(int don_id) {
		JCar.credits += donate_table[don_id];
		if (JCar.credits > MaxCoins()) {
			int cur_lim = PlayerPrefs.GetInt("Limit");
			PlayerPrefs.SetInt("Limit", cur_lim + JCar.credits - MaxCoins());
		}
		UpgradeShop();
	}

	/// <summary>
	/// When isCheat is set, marks every car as bought with skin 1 owned and selected, and saves
	/// fixed upgrade levels for each car.
	/// </summary>
	public void DonateOpenAll() {
		if (Menu.isCheat) {
			for (int i = 0; i < prefab_cars.Length; i++) {
				PlayerPrefs.SetInt("Car" + i + ".Bought", 1);
				PlayerPrefs.SetInt("Car" + i + ".Color", 1);
				PlayerPrefs.SetInt("Car" + i + ".SkinBought", 1);
				PlayerPrefs.SetInt("Car" + i + ".Engine", 2);
				PlayerPrefs.SetInt("Car" + i + ".Wheels", 2);
				PlayerPrefs.SetInt("Car" + i + ".Fuel", 3);
				PlayerPrefs.SetInt("Car" + i + ".Saw", 1);
				PlayerPrefs.SetInt("Car" + i + ".Nitro", 4);
				PlayerPrefs.SetInt("Car" + i + ".Gun", 3);
			}
			// Saves column 1 of each level's thresholds as its score. The nonzero scores unlock
			// the following tracks, and SetStars shows texture 1 for them because its tests are
			// strict.
			for (int i = 2; i < select_tracks_stars_go.Length; i++) {
				PlayerPrefs.SetInt("Level" + i, tracks_points[i, 1]);
			}
			UpgradeShop();
		}
	}

	/// <summary>
	/// Builds a share message from the ach_1 count and the rank, then opens the chosen service's
	/// share URL with every parameter URL-escaped. The rss type calls the SDK's article view
	/// instead.
	/// </summary>
	public void Share(string type_social) {
		string gameName = "Zombie Derby";
		string linkToApp = "https://play.google.com/store/apps/details?id=com.example.game";
		string imageUrl = "http://media.example/images/logo.jpg";
		string textToShare = "I`ve killed " + PlayerPrefs.GetInt("ach_1") + " zombies in Zombie Derby and gained the " + GetRank() + " rank. Try to beat my score!";

		// Russian and Ukrainian system languages get the alternate message text.
		string translateString = Application.systemLanguage.ToString();
		if (translateString == "Russian" || translateString == "Ukrainian") {
			textToShare = "Я уничтожил " + PlayerPrefs.GetInt("ach_1") + " зомби в игре Zombie Derby и достиг звания " + GetRank() + ". Попробуй побить мой рекорд!";
		}
		if (type_social == "vk") {
			Application.OpenURL("http://vk.com/share.php?url=" + WWW.EscapeURL(linkToApp) + "&title=" + WWW.EscapeURL(gameName) + "&description=" + WWW.EscapeURL(textToShare) + "&image=" + WWW.EscapeURL(imageUrl));
		} else if (type_social == "fb") {
			Application.OpenURL("http://www.facebook.com/sharer/sharer.php?u=" + WWW.EscapeURL(linkToApp));
		} else if (type_social == "twitter") {
			Application.OpenURL("http://twitter.com/intent/tweet?url=" + WWW.EscapeURL(linkToApp) + "&text=" + WWW.EscapeURL(gameName + " - " + textToShare) + "&related=ZombieDerby");
		} else if (type_social == "rss") {
			TalriNix.SDK.Natives.serverArticleShow(0);
		}
	}
	
	/// <summary>
	/// Hides the current window and records next_go as the current one. Any window but the main
	/// menu sets menu_level to 1. Going back to the main menu runs UpdateMainButtons, which sets it
	/// to 0 again.
	/// </summary>
	void ToNextMenu(GameObject next_go) {
		last_window.SetActive(false);
		last_window = next_go;
		if (next_go != main_menu) {
			gameObject.SetActive(true);
			main_menu_bg.SetActive(true);
			next_go.SetActive(true);
			menu_level = 1;
			// Opening track selection also closes the shop or the unlock window, then refreshes
			// the mode label, the track locks and the achievements.
			if (next_go == select_track) {
				if (unblock_level.activeSelf) {
					unblock_level.SetActive(false);
				} else if (upgrades.activeSelf) {
					upgrades.SetActive(false);
				}
				CheckFreeRide(); 
				RefreshSelectTrack();
				UpdateAchievements();
			}
		} else {
			gameObject.SetActive(true);
			UpdateMainButtons();
			main_menu_bg.SetActive(true);
		}
	}
	
	/// <summary>
	/// PingPong on real time swings the tint from white to red and back every two seconds. Real
	/// time keeps it moving while timeScale is 0.
	/// </summary>
	public void Lighting (Renderer ren) {
		ren.material.color = Color.Lerp(renderer_color_white, renderer_color_red, Mathf.PingPong(Time.realtimeSinceStartup, 1.0f));
	}
	
	/// <summary>
	/// Pulses the highlighted item each frame while the garage tutorial is open.
	/// </summary>
	void LateUpdate() {
		if (tutorial_garage.activeSelf) {
			Lighting(tutorial_garage_item);
		}
	}
	
	/// <summary>
	/// Ignores objects on layer 24 and objects without a renderer. Otherwise it tints the renderer
	/// with color_light, keeps the old colour, plays the click sound and starts ClickButton with
	/// the renderer's name as the action key.
	/// </summary>
	void PreClick(GameObject click_go) {
		if (click_go.layer != 24) {
			if (click_go.renderer) {
				last_gui = click_go.renderer;
				color_last = last_gui.material.color;
				last_gui.material.color = color_light; 

	            PlaySound(SoundScript.BuyClick);
					
					StartCoroutine(ClickButton(last_gui.name));
				}
			}
	}
	
	/// <summary>
	/// Blocks new input, waits 0.1 s, restores the button's colour and runs the action named by
	/// butt_name. A name with no case changes nothing beyond that. isNullClick becomes true again
	/// after the switch.
	/// </summary>
	IEnumerator ClickButton (string butt_name) {
		Debug.Log("preclick:" + butt_name);
		isNullClick = false;
		// The wait uses real time, so buttons still respond while a pause holds timeScale at 0.
		float pauseEndTime = Time.realtimeSinceStartup + 0.1f;
		while (Time.realtimeSinceStartup < pauseEndTime) {
   			yield return 0;
		}
		if (last_gui) {
			last_gui.material.color = color_last;
		}
		last_gui = null;
		switch (butt_name) {
			// The lock message includes the current car id between two translated parts.
			case "lock":
				window_lock_car.SetActive(true);
				title_lock_car.text = DoTranslate("LOCK_CAR_TEXT_1") + " " + current_car_id + " " + DoTranslate("LOCK_CAR_TEXT_2");
				break;
			case "close_car_ok":
				window_lock_car.SetActive(false);
				break;
			// Leaves the race screen for the garage scene with time running normally.
			case "go_to_next":
				Time.timeScale = 1;
				isEnabledSDK = false;
				GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
				go_to_next.SetActive(false);
				bg_to_next.SetActive (false);
				timer_loading.text = "";
				timer_loading1.text = "";
				isLockScreen = false;
				Application.LoadLevel(2);
				break;
			case "p_continue":
				PauseContinue();
				break;
			// Quits a race to the garage. In the tutorial it also drops the tutorial caption and
			// routes the garage to track selection.
			case "p_exit":
				Banners.gameState = Banners.state.garage;
				Banners.bannerFlag = true;
				JCar.is_pause = false;
				gameplay_butons.SetActive(false);
				pause.SetActive(false);
				if (isThisTutorial) {
					tutorial_bg.SetActive (false);
					Destroy (JCar.tutorial_text);
					isLoadSelectLevel = true;
				}
				main_menu_bg.SetActive (true);
				main_menu_loading.SetActive(true);
				go_to_next.SetActive(false);
				bg_to_next.SetActive (false);
				timer_loading.text = "";
				timer_loading1.text = "";
				// Time stays stopped during the load; OnLoadGarage sets it back to 1.
				Time.timeScale = 0f;
				Menu.blockEscape = false;
				Application.LoadLevel(2);
				break;
			case "exit_ok":
				Application.Quit();
				break;
			
			case "exit_cancel":
				Banners.gameState = Banners.state.menu;
				Banners.bannerFlag = true;
				isEnabledSDK = true;
				GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
				ToNextMenu(main_menu);
				break;
			
			case "p_sound":
				ChangeSound();
				UpdateAudioButtons();
				break;
				
			case "p_music":
				ChangeMusic();
				UpdateAudioButtons();
				break;
			
			// Leaves the finish screen for the garage. waitFiveSeconds loads scene 2 without a
			// delay before the load.
			case "day_garage":
				isEnabledSDK = false;
				GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
				Banners.gameState = Banners.state.loading;
				Banners.bannerFlag = true;
				print("open_ga");
				complete.SetActive(false);
				gameplay_butons.SetActive(false);
				main_menu_bg.SetActive(true);
				main_menu_loading.SetActive(true);
				// A newly opened track or a tutorial run makes the garage open on track selection.
				if (isOpenNewTrack || isThisTutorial) {
					isOpenNewTrack = false;
					isLoadSelectLevel = true;
				}
				counter_lock ++;
				StartCoroutine("waitFiveSeconds");

			break;
			
			case "syncro":
				showYourRecord();
				break;
			case "no":
			isEnabledSDK = false;
			GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
			break;
			case "yes":
			break;
			//donate
			case "donate":
				break;
			case "donate_cancel":
				upgrades.SetActive(true);
				donate_window.SetActive(false);
				UpgradeShop();
				break;
			// Each purchase case registers its callback before requesting the product. When the
			// callback reports state 0 it turns ads off, stores other_key, hides both ad
			// components and adds donate_table[0].
			case "don_ok_0":
				TalriNix.SDK.ProfileManager.registerPurchaseCallback((int priduct, int state) => {
					if (state == 0) {
						isAdv = false;
						AdvCheck();
						PlayerPrefs.SetInt("other_key", 329);
						Banners.other_key = 329;
						SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						StartDonate(0);
					}
				});
				TalriNix.SDK.ProfileManager.purchaseProduct(0);
				break;
			// Requests product 4 and stores 3290 on state 0. It then also leaves the race screen
			// for the garage, as go_to_next does.
			case "don_ok_":
				TalriNix.SDK.ProfileManager.registerPurchaseCallback((int priduct, int state) => {
					if (state == 0) {
						isAdv = false;
						AdvCheck();
						PlayerPrefs.SetInt("other_key", 3290);
						Banners.other_key = 329;
						SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						StartDonate(0);
						Time.timeScale = 1;
						isEnabledSDK = false;
						GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
					
						go_to_next.SetActive(false);
						bg_to_next.SetActive (false);
						timer_loading.text = "";
						timer_loading1.text = "";
						isLockScreen = false;
						Application.LoadLevel(2);
					}
				});
				TalriNix.SDK.ProfileManager.purchaseProduct(4);
				break;
			// Same flow as don_ok_0, for product 1 and donate_table[1].
			case "don_ok_1":
				TalriNix.SDK.ProfileManager.registerPurchaseCallback((int priduct, int state) => {
					if (state == 0) {
						isAdv = false;
						AdvCheck();
						PlayerPrefs.SetInt("other_key", 329);
						Banners.other_key = 329;
						SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						StartDonate(1);
					}
				});
				TalriNix.SDK.ProfileManager.purchaseProduct(1);
				
				break;
			// Same flow, for product 2 and donate_table[2].
			case "don_ok_2":
				TalriNix.SDK.ProfileManager.registerPurchaseCallback((int priduct, int state) => {
					if (state == 0) {
						isAdv = false;
						AdvCheck();
						PlayerPrefs.SetInt("other_key", 329);
						Banners.other_key = 329;
						SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						StartDonate(2);
					}
				});
				TalriNix.SDK.ProfileManager.purchaseProduct(2);
				
				break;
			// Requests product 3 and, on state 0, stores 3290 and open_all 666. Start checks both
			// on later launches and runs DonateOpenAll again; it also runs now.
			case "don_ok_all":
				TalriNix.SDK.ProfileManager.registerPurchaseCallback((int priduct, int state) => {
					if (state == 0) {
						isAdv = false;
						AdvCheck();
						PlayerPrefs.SetInt("other_key", 3290);
						PlayerPrefs.SetInt("open_all", 666);
						Banners.other_key = 329;
						SDKServerADObj.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						SDKServerADObj1.GetComponent<TalriNix.SDK.Components.ServerADCmp>().hide();
						DonateOpenAll();
					}
				});
				TalriNix.SDK.ProfileManager.purchaseProduct(3);
				break;
			case "pre_donate_ok":
				pre_donate_window.SetActive(false);
				break;
			case "pre_donate_cancel":
				pre_donate_window.SetActive(false);
				donate_window.SetActive(false);
				UpgradeShop();
				break;
			//// main_menu
			case "main_start":
				isEnabledSDK = false;
				GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
				Banners.gameState = Banners.state.selectLevel;
				Banners.bannerFlag = true;
				ToNextMenu(select_track);
				break;
			
			case "main_options":
				ifShowOptions = !ifShowOptions;
				UpdateMainButtons();
				break;
			
			case "main_info":
				ifShowInfo = !ifShowInfo;
				UpdateMainButtons();
				break;
			
			case "main_sound":
				ChangeSound();
				UpdateMainButtons();
				break;
			
			// Turning music off stops menu music. Turning it on restarts menu music at volume 0.7,
			// the level a fade-in ends at.
			case "main_music":
				ChangeMusic();

				if(!Menu.isMusic) {
					disable_music.SetActive(true);
					SoundScript.MenuMusic.Stop();
				} else {
					disable_music.SetActive(false);
					
					StopCoroutine("FadeAudio");
					SoundScript.MenuMusic.Stop();
					SoundScript.RaceMusic.volume = 0.7f;
					SoundScript.MenuMusic.volume = 0.7f;
					SoundScript.MenuMusic.Play();
				}
				break;
			
			// Both branches open the reset prompt.
			case "main_reset":
				if (PlayerPrefs.GetInt ("other_key") == 3290) {
					ToNextMenu(reset_window);
					PlayerPrefs.SetInt("other_key", 3290);
				} else {
					ToNextMenu(reset_window);	
				}
				break;
			
			// Wipes all saved data and zeroes credits. It gives back the first car so the garage
			// always has a usable car.
			case "res_ok":
				PlayerPrefs.DeleteAll();
				
				JCar.credits = 0;
				
				PlayerPrefs.SetInt("Car0.Bought", 1);
				ToNextMenu(main_menu);
				break;
				
			case "res_cancel":
				ToNextMenu(main_menu);
				break;
				
			case "main_achieves":
				ToNextMenu(achievements);
				UpdateAchievements();
				break;
				
			case "ach_cancel":
				ToNextMenu(main_menu);
				break;
				
			// Opens the rating board. The total score is the sum of the best scores on levels 3 to
			// 6, and it is submitted together with the ach_1 count.
			case "main_rating":
				rating_current = 1;
				ToNextMenu(rating_window);
				int score = PlayerPrefs.GetInt("Level3") + PlayerPrefs.GetInt("Level4") + PlayerPrefs.GetInt("Level5") + PlayerPrefs.GetInt("Level6");
				rating_positon.text = "";
				rating_nickname.text = "";
				rating_scores.text = "";
				
				isEnabledSDK = true;
				GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
				TalriNix.SDK.ProfileManager.setScore("scores", score);
				TalriNix.SDK.ProfileManager.submitServerScores("scores", (int error, int week, int mounth, int total) => {
					if (error == 0) {
					}
				});
				
				TalriNix.SDK.ProfileManager.setScore("rating", PlayerPrefs.GetInt("ach_1"));
				TalriNix.SDK.ProfileManager.submitServerScores("rating", (int error, int week, int mounth, int total) => {
					
				});
				
				// The board arrives in a callback. Its text is rebuilt there, listing entries 0 to
				// 9 of the returned arrays, one per line.
				TalriNix.SDK.ProfileManager.getServerScores("rating", 0, 5, 3, 1, (int error, int[] pos, string[] name, long[] records) => {
					if (error == 0) {
						int counter = 0;
						rating_positon.text = "";
						rating_nickname.text = "";
						rating_scores.text = "";
						for (int i = 0; i < 10; i++) {
							counter ++;
							rating_positon.text += pos[i] + "\n";
							rating_nickname.text += name[i] + "\n";
							rating_scores.text += records[i] + "\n";
							if (counter > 9) {
								break;
							}
						}
						UpdateRating();
					}
				});
				UpdateRating();
				break;
				
			// Switches to the scores board and reloads it, unless the scores board is already
			// open.
			case "rating_left":
				if(rating_current > 0){
					rating_current = 0;
					rating_scroll = 1;
					int _score = PlayerPrefs.GetInt("Level3") + PlayerPrefs.GetInt("Level4") + PlayerPrefs.GetInt("Level5") + PlayerPrefs.GetInt("Level6");
					TalriNix.SDK.ProfileManager.setScore("scores", _score);
					TalriNix.SDK.ProfileManager.submitServerScores("scores", (int error, int week, int mounth, int total) => {
						if (error == 0) {
						}
					});
					
					TalriNix.SDK.ProfileManager.getServerScores("scores", 0, 5, 3, 1, (int error, int[] pos, string[] name, long[] records) => {
						if (error == 0) {
							int counter = 0;
							rating_positon.text = "";
							rating_nickname.text = "";
							rating_scores.text = "";
							for (int i = 0; i < 10; i++) {
								counter ++;
								rating_positon.text += pos[i] + "\n";
								rating_nickname.text += name[i] + "\n";
								rating_scores.text += records[i] + "\n";
								if (counter > 9) {
									break;
								}
							}
							UpdateRating();
						}
					});
				}
				break;
				
			// Switches to the rating board by setting rating_current to 1 and reloads it.
			case "rating_right":
				if(rating_current < rating_max){
					rating_current = 1;
					rating_scroll = 1;
					TalriNix.SDK.ProfileManager.setScore("rating", PlayerPrefs.GetInt("ach_1"));
					TalriNix.SDK.ProfileManager.submitServerScores("rating", (int error, int week, int mounth, int total) => {
						if (error == 0) {
						}
					});
					
					TalriNix.SDK.ProfileManager.getServerScores("rating", 0, 5, 3, 1, (int error, int[] pos, string[] name, long[] records) => {
						if (error == 0) {
							int counter = 0;
							rating_positon.text = "";
							rating_nickname.text = "";
							rating_scores.text = "";
							for (int i = 0; i < 10; i++) {
								counter ++;
								rating_positon.text += pos[i] + "\n";
								rating_nickname.text += name[i] + "\n";
								rating_scores.text += records[i] + "\n";
								if (counter > 9) {
									break;
								}
							}
							UpdateRating();
						}
					});
				}
				break;
				
			case "rating_exit":
				ToNextMenu(main_menu);
				break;
			
			case "butt_share":
				share_window.SetActive(true);
				break;
			case "share_cancel":
				share_window.SetActive(false);
				break;
			case "share_vk":
				Share("vk");
				break;
			case "share_fb":
				Share("fb");
				break;
			case "share_twitter":
				Share("twitter");
				break;	
			// These main-menu buttons open the plugin's more-games view, its help and about pages,
			// and the exit prompt.
			case "main_vk":
				CmBillingAndroid.Instance.ViewMoreGames();
				break;
			
			case "main_fb":
				HelpAboutAndroid.Instance.showHelp();
				break;
			
			case "main_twitter":
				HelpAboutAndroid.Instance.showAbout();
				break;
			
			case "main_rss":
				ToNextMenu(exit_window);
				break;
			
			case "main_credits":
				ToNextMenu (credits_window);
				break;
			
			case "c_exit":
				isEnabledSDK = true;
				GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
				ToNextMenu(main_menu);
				break;
			
			
			case "f_exit":
				final_window.SetActive(false);
				complete.SetActive(true);
			break;
			
			case "daily_ok":
				daily_window.SetActive(false);
				break;
			
			// Starts the tutorial on level 3 with car 0. The upgrade levels are set only in memory
			// and are never saved to PlayerPrefs.
			case "select_tutorial":
				main_menu.SetActive(false);
				select_track.SetActive(false);
				current_level_id = 3;
				isThisTutorial = true;
				JCar.engine_lvl = 2;
				JCar.wheels_lvl = 2;
				JCar.fuel_lvl   = 1;
				JCar.saw_lvl    = 0;
				JCar.nitro_lvl  = 2;
				JCar.gun_lvl    = 2;
				current_car_id = 0;
				Time.timeScale = 1f;
				StartCoroutine("StartRace");
				print("start");
				break;
			
			// Level 3 is always open and uses car 0.
			case "select_desert":
				main_menu.SetActive(false);
				current_level_id = 3;
				current_car_id = 0;
				OpenGarage();
				break;
			
			// Each later track opens when the previous level has a score or IsUnloackAll is 1;
			// otherwise a billing request starts. Each track sets its own car.
			case "select_forest":
				if(PlayerPrefs.GetInt("Level3") != 0 || PlayerPrefs.GetInt("IsUnloackAll") == 1){
					main_menu.SetActive(false);
					current_level_id = 4;
					current_car_id = 1;
					OpenGarage();
				} else {
					CmBillingResult.Billing ("006");
				}
				break;
			
			case "select_bagdad":
				if(PlayerPrefs.GetInt("Level4") != 0 || PlayerPrefs.GetInt("IsUnloackAll") == 1){
					main_menu.SetActive(false);
					current_level_id = 5;
					current_car_id = 2;
					OpenGarage();
				} else {
					CmBillingResult.Billing ("007");
				}
				break;
			
			case "select_final":
				if(PlayerPrefs.GetInt("Level5") != 0 || PlayerPrefs.GetInt("IsUnloackAll") == 1){
					main_menu.SetActive(false);
					current_level_id = 6;
					current_car_id = 3;
					OpenGarage();
				} else {
					CmBillingResult.Billing ("008");
				}
				break;
	
			case "select_back":
				Banners.gameState = Banners.state.menu;
				Banners.bannerFlag = true;
				ToNextMenu(main_menu);
				break;
				
			case "unblock_ok":
				unblock_level.SetActive(false);
				break;
				
			case "unblock_cancel":
				unblock_level.SetActive(false);
				
				break;
			
			// Car browsing stops at both ends of prefab_cars and closes any open confirm dialog.
			case "up_prev_car":
				confirm_window.SetActive(false);
				if (current_car_id > 0) {
					current_car_id --;
					UpgradeShop();
				}
				break;
				
			case "up_next_car":
				confirm_window.SetActive(false);
				if (current_car_id < prefab_cars.Length - 1) {
					current_car_id ++;
					UpgradeShop();
				}
				break;
			
			// Cars are bought through a billing request chosen by car_billing_indexs, not with
			// credits.
			case "buy_car":
				CmBillingResult.Billing (car_billing_indexs[current_car_id]);
				break;
			
			// The skin purchase goes through the confirm dialog at skin_cost, and only for an
			// owned car.
			case "buy_skin":
				up_car_cost.text = "";
				buy_skin_button.SetActive(false);
				if (PlayerPrefs.GetInt("Car" + current_car_id + ".Bought") == 1) {
					PreConfirm(DoTranslate("SKIN_FOR")+":\n" + car_names[current_car_id], butt_name, 0, skin_cost);
				}
				break;
			
			// Opens the skin picker and marks the skin stored for this car.
			case "up_paint":
				confirm_window.SetActive(false);
				donate_window.SetActive(false);
				select_car_skin.SetActive(true);
				int current_skin_id = PlayerPrefs.GetInt("Car" + current_car_id + ".Color");
				if (current_skin_id == 0) {
					skin_arrows[0].SetActive(true);
					skin_arrows[1].SetActive(false);
				} else if (current_skin_id == 1) {
					skin_arrows[1].SetActive(true);
					skin_arrows[0].SetActive(false);
				}
				break;
			
			case "skin_default":
				PlayerPrefs.SetInt("Car" + current_car_id + ".Color", 0);
				select_car_skin.SetActive(false);
				UpgradeShop();
				break;
			
			case "skin_pro":
				PlayerPrefs.SetInt("Car" + current_car_id + ".Color", 1);
				select_car_skin.SetActive(false);
				UpgradeShop();
				break;
			
			
			// Confirms the item that PreConfirm stored and charges credits for it.
			case "shop_ok":
				confirm_window.SetActive(false);
				Confirm(shop_last_item_title, true);
				
				break;
			
			case "shop_cancel":
				confirm_window.SetActive(false);
				UpgradeShop();
				break;
			
			// The level in the dialog equals the number of lit bar cells after buying. Example:
			// engine level 0 shows LVL 2, and nitro level 0 shows LVL 1.
			case "up_engine_buy":
				if (JCar.engine_lvl < engine_upgrade.Length) {
					PreConfirm("ENGINE", butt_name, JCar.engine_lvl + 2, (int) (engine_upgrade[JCar.engine_lvl] * mnozh_shop[current_car_id]));
				}
				break;
			
			case "up_wheels_buy":
				// Pressing the wheels upgrade resets the tutorial item's tint to grey.
				tutorial_garage_item.material.color = new Color32(135, 135, 135, 255);
				if (JCar.wheels_lvl < wheels_upgrade.Length) {
					PreConfirm("WHEELS", butt_name, JCar.wheels_lvl + 2, (int) (wheels_upgrade[JCar.wheels_lvl] * mnozh_shop[current_car_id]));
				}
				break;
			
			case "up_fuel_buy":
				if (JCar.fuel_lvl < fuel_upgrade.Length) {
					PreConfirm("FUEL", butt_name, JCar.fuel_lvl + 2, (int) (fuel_upgrade[JCar.fuel_lvl] * mnozh_shop[current_car_id]));
				}
				break;
			
			case "up_saw_buy":
				if (JCar.saw_lvl < saw_upgrade.Length) {
					PreConfirm("SAW", butt_name, 1, (int) (saw_upgrade[JCar.saw_lvl] * mnozh_shop[current_car_id]));
				}
				break;
			
			case "up_nitro_buy":
				if (JCar.nitro_lvl < nitro_upgrade.Length) {
					PreConfirm("NITRO", butt_name, JCar.nitro_lvl + 1, (int) (nitro_upgrade[JCar.nitro_lvl] * mnozh_shop[current_car_id]));
				}
				break;
			
			case "up_gun_buy":
				if (JCar.gun_lvl < gun_upgrade.Length) {
					PreConfirm("GUN", butt_name, JCar.gun_lvl + 1, (int) (gun_upgrade[JCar.gun_lvl] * mnozh_shop[current_car_id]));
				}
				break;
			
			case "up_go":
				upgrades.SetActive(false);
				confirm_window.SetActive(false);
				StartCoroutine("StartRace");
				break;
			
			case "up_back":
				confirm_window.SetActive(false);
				Banners.gameState = Banners.state.selectLevel;
				Banners.bannerFlag = true;
				ToNextMenu(select_track);
				break;
		}
		isNullClick = true;
	}

	/// <summary>
	/// Always lets buy_car and buy_skin through, and lets upgrades through only for an owned car.
	/// With enough credits it fills the confirm dialog and remembers item_name for shop_ok.
	/// Otherwise it still records the item and starts a billing request.
	/// </summary>
	void PreConfirm(string friendly_name, string item_name, int lvl, int cost) {
		if (PlayerPrefs.GetInt("Car" + current_car_id + ".Bought") == 1 && item_name != "buy_car" && item_name != "buy_skin" ||
		   (item_name == "buy_car" || item_name == "buy_skin")) {
			if (JCar.credits >= cost) {
				if (item_name != "buy_car" && item_name != "buy_skin") {
					shop_item_title.text = DoTranslate(friendly_name) + ", " + DoTranslate("LVL") + " " + lvl;
				} else {
					shop_item_title.text = friendly_name;
				}
				shop_last_item_title = item_name;
				shop_item_cost.text = "" + cost;
				// The tutorial item goes back to its saved place before the tutorial closes.
				if (tutorial_garage.activeSelf) {
					tutorial_garage_item.transform.localPosition = tutorial_garage_item_pos;
				}
				tutorial_garage.SetActive(false);
				confirm_window.SetActive(true);
				
			} else {
				confirm_window.SetActive(false);
				shop_last_item_title = item_name;
				CmBillingResult.Billing ("009");
			}
		}
	}
	
	/// <summary>
	/// Applies the purchase named by butt_name. Each upgrade rechecks the top level and charges the
	/// price at the current level before raising it, then saves and redraws. With needCredits false
	/// nothing is charged. Example: engine level 1, base 800 and multiplier 1.25 charge 1000 and
	/// save level 2.
	/// </summary>
	public void Confirm (string butt_name, bool needCredits = true) {
		switch (butt_name) {
			case "buy_car":
				// A car that is already owned is neither marked again nor charged twice.
				if (PlayerPrefs.GetInt("Car" + current_car_id + ".Bought") == 0) {
					PlayerPrefs.SetInt("Car" + current_car_id + ".Bought", 1);
					if (needCredits) {
						JCar.credits -= cars_price[current_car_id];
					}
				}
				UpgradeShop();
				break;
				
			case "buy_skin":
				if (PlayerPrefs.GetInt("Car" + current_car_id + ".Bought") == 1) {
					PlayerPrefs.SetInt("Car" + current_car_id + ".SkinBought", 1);
					if (needCredits) {
						JCar.credits -= skin_cost;
					}
				}
				UpgradeShop();
				break;
				
			case "up_engine_buy":
				if (JCar.engine_lvl < engine_upgrade.Length) {
					if (needCredits) {
						JCar.credits -= (int) (engine_upgrade[JCar.engine_lvl] * mnozh_shop[current_car_id]);
					}
					JCar.engine_lvl++;
					PlayerPrefs.SetInt("Car" + current_car_id + ".Engine", JCar.engine_lvl);
					UpgradeShop();
				}
				break;
			
			case "up_wheels_buy":
				if (JCar.wheels_lvl < wheels_upgrade.Length) {
					if (needCredits) {
						JCar.credits -= (int) (wheels_upgrade[JCar.wheels_lvl] * mnozh_shop[current_car_id]);
					}
					JCar.wheels_lvl++;
					PlayerPrefs.SetInt("Car" + current_car_id + ".Wheels", JCar.wheels_lvl);
					UpgradeShop();
				}
				break;
			
			case "up_fuel_buy":
				if (JCar.fuel_lvl < fuel_upgrade.Length) {
					if (needCredits) {
						JCar.credits -= (int) (fuel_upgrade[JCar.fuel_lvl] * mnozh_shop[current_car_id]);
					}
					JCar.fuel_lvl++;
					PlayerPrefs.SetInt("Car" + current_car_id + ".Fuel", JCar.fuel_lvl);
					UpgradeShop();
				}
				break;
			
			case "up_saw_buy":
				if (JCar.saw_lvl < saw_upgrade.Length) {
					if (needCredits) {
						JCar.credits -= (int) (saw_upgrade[JCar.saw_lvl] * mnozh_shop[current_car_id]);
					}
					JCar.saw_lvl++;
					PlayerPrefs.SetInt("Car" + current_car_id + ".Saw", JCar.saw_lvl);
					UpgradeShop();
				}
				break;
			
			case "up_nitro_buy":
				if (JCar.nitro_lvl < nitro_upgrade.Length) {
					if (needCredits) {
						JCar.credits -= (int) (nitro_upgrade[JCar.nitro_lvl] * mnozh_shop[current_car_id]);
					}
					JCar.nitro_lvl++;
					PlayerPrefs.SetInt("Car" + current_car_id + ".Nitro", JCar.nitro_lvl);
					UpgradeShop();
				}
				break;
			
			case "up_gun_buy":
				if (JCar.gun_lvl < gun_upgrade.Length) {
					if (needCredits) {
						JCar.credits -= (int) (gun_upgrade[JCar.gun_lvl] * mnozh_shop[current_car_id]);
					}
					JCar.gun_lvl++;
					PlayerPrefs.SetInt("Car" + current_car_id + ".Gun", JCar.gun_lvl);
					UpgradeShop();
				}
				break;
		}
	}
	
	/// <summary>
	/// Public wrapper so other scripts can start a fade on this object.
	/// </summary>
	public void FadeVoid(AudioSource _audio, float timer, Fade fadeType) {
		StartCoroutine(FadeAudio(_audio, timer, fadeType));
	}
	
	/// <summary>
	/// Moves the volume linearly from 0 to 0.7 for a fade-in, or from the current volume to 0 for a
	/// fade-out. A fade-in starts playback first; a fade-out pauses the source at the end. isFade
	/// stays true for the whole run.
	/// </summary>
	IEnumerator FadeAudio(AudioSource _audio, float timer, Fade fadeType) {
		isFade = true;
		float start = fadeType == Fade.In ? 0.0f : _audio.volume;
		float end = fadeType == Fade.In ? 0.7f : 0.0f;
		float i = 0.0f;
		// The step is the fraction per second. Example: a timer of 5 gives 0.2, so i reaches 1
		// after about 5 seconds of deltaTime.
		float step = 1.0f / timer;
		
			if (fadeType == Fade.In) {
        		_audio.Play();            
    		}
		
		while (i <= 1.0f)
		{
			i += step * Time.deltaTime;
			_audio.volume = Mathf.Lerp(start, end, i);
			yield return new WaitForSeconds(step * Time.deltaTime);
		}
		
		if (fadeType == Fade.Out) {
			_audio.Pause();
		}
		isFade = false;
	}
			
	string _lang = string.Empty;
	
	/// <summary>
	/// Clears the next-screen overlay and loads the garage scene, then yields once.
	/// </summary>
	IEnumerator waitFiveSeconds() {
		isLockScreen = false;
		isEnabledSDK = false;
		GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
		go_to_next.SetActive(false);
		bg_to_next.SetActive (false);
		timer_loading.text = "";
		timer_loading1.text = "";
		
		
		isEnabledSDK = false;
		GameObject.Find("SDK").SendMessage("EnableSDK", isEnabledSDK);
		Application.LoadLevel(2);
		yield return new WaitForSeconds(0);
	}
	
	/// <summary>
	/// While blockEscape is set, counts seconds and for the first 6 shows a countdown from 5.
	/// Example: dt 0.4 shows 5 and dt 5.7 shows 0, after which the text stays as it is. Clearing
	/// blockEscape resets dt, so the next countdown starts at 5 again.
	/// </summary>
	void DrawTimer () {
		if (Menu.blockEscape) {
			dt += Time.deltaTime;
			if (dt < 6.0f) {
				if (_lang == "Russian" || _lang == "Ukrainian") {
					timer_loading1.text = (5 - (int) dt).ToString() + " сек";
				} else {
					timer_loading1.text = (5 - (int) dt).ToString() + " sec";
				}
				timer_loading.text = DoTranslate("SPEC_1") + "\n" + DoTranslate("SPEC_2") + "\n" + DoTranslate("SPEC_3");
			}
		} else {
			dt = 0.0f; 
		}
	}
	
}
