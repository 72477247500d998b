// The scenes the editor held, built out of the game's real scripts: 0 logo, 1 "preload" (the
// menu), 2 garage, 3 to 6 the tracks. Inspector values are the example's own.
using System;
using System.Collections.Generic;
using System.Linq;
using TalriNix.SDK.Components;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Menu buttons go on MENU_LAYER; the four race buttons (accelerate, fire, pause, nitro) go on
	/// RACE_BUTTON_LAYER in BuildMenu.
	/// </summary>
	public const int MENU_LAYER = 12;
	public const int RACE_BUTTON_LAYER = 14;
	/// <summary>
	/// Both menu cameras sit here. Button slots are offset by z 10 from this point, which puts them
	/// at world z 0, with hints at z -1.
	/// </summary>
	static readonly Vector3 MenuCameraPosition = new Vector3(0, 100, -10);

	// Where each object of the menu sits: "parent: children". Children that are no script's field are buttons.
	static readonly string[] MenuLayout = {
		"MenuCamera: main_menu main_menu_bg main_menu_loading credits_window rating_window reset_window exit_window achievements complete pause upgrades gameplay_butons confirm_window final_window share_window donate_window daily_window pre_donate_window select_car_skin select_track unblock_level go_to_next bg_to_next window_lock_car tutorial_bg",
		"main_menu: options_group info_group credits vkontakte_button facebook_button twitter_button rss_button vkontakte_button_share main_start main_options main_info main_credits main_achieves main_rating main_reset main_rss butt_share",
		"options_group: disable_sound disable_music main_sound main_music",
		"info_group: main_vk main_fb main_twitter",
		"credits_window: about_text c_exit",
		"about_text: c_version c_programmer c_art c_producing c_music c_sounds c_testing c_thanks c_porting",
		"achievements: achievements_left_center achievements_text stats_text stats_rank achieves achieves_prize stats stats_table stats_1 stats_2 stats_3 stats_4 stats_5 rank_text ach_cancel",
		"achievements_left_center: achievements_mat",
		"rating_window: rating_title rating_left rating_right rating_positon rating_nickname rating_scores num_week num_mounth num_overall _week _mounth _overall _req _req1 rating_header_nickname rating_header_scores rating_exit",
		"reset_window: reset_profile res_ok res_cancel",
		"exit_window: exit_title exit_ok exit_cancel",
		"share_window: share_vk share_fb share_twitter share_cancel",
		"daily_window: daily_time_text daily_ok",
		"select_track: select_mode select_grand_total game_mode track_strip select_back",
		"track_strip: tutorial select_tracks_money select_tracks_locks select_tracks_stars_go select_tutorial select_desert select_forest select_bagdad select_final",
		"upgrades: tutorial_garage left_arrow right_arrow your_credits buy_engine buy_wheels buy_fuel buy_saw buy_nitro buy_gun up_car_name up_car_cost mat_icon_nitro mat_icon_wheels mat_icon_gun mat_icon_otval bar_nitro bar_fuel bar_gun bar_engine bar_wheels bar_saw buy_car_button buy_skin_button up_go up_paint_butt lock_button buy up_engine_buy up_wheels_buy up_fuel_buy up_saw_buy up_nitro_buy up_gun_buy up_back",
		"tutorial_garage: tr_tutorial_garage tr_tutorial_garage_2",
		"left_arrow: up_prev_car",
		"right_arrow: up_next_car",
		"buy_car_button: buy_car",
		"buy_skin_button: buy_skin",
		"up_paint_butt: up_paint",
		"confirm_window: shop_item_title shop_item_cost shop_ok shop_cancel",
		"select_car_skin: skin_arrows skin_title skin_default skin_pro",
		"complete: level_complete_group complete_points complete_group_top complete_group_bottom distance kills total button_to_garage complete_stars complete_stars_tutorial results coins points syncro",
		"button_to_garage: day_garage",
		"pause: pause_group_top pause_group_bottom p_text_sound p_text_music exit continue_ p_continue p_exit p_sound p_music",
		"final_window: tr_final_text final_title f_exit",
		"gameplay_butons: dist_car dist_progress arrow_1 arrow_2 speed_text butt_accel butt_fire butt_pause butt_nitro lamp fire_armor_image gui_ammo flip_count renderer_fuel_gauge",
		"main_menu_loading: menu_loading loading",
		"unblock_level: tr_unblock_level",
		"pre_donate_window: tr_pre_donate donate_button",
		"donate_window: don_item_text donate_x donate_all",
		"bg_to_next: timer_loading timer_loading1",
		"window_lock_car: title_lock_car ok_lock_car",
	};

	// Windows the code opens (ToNextMenu or SetActive(true)) start closed.
	static readonly string[] StartClosed = {
		"main_menu_bg", "main_menu_loading", "credits_window", "rating_window", "reset_window", "exit_window", "achievements",
		"complete", "pause", "upgrades", "gameplay_butons", "confirm_window", "final_window", "share_window", "donate_window",
		"pre_donate_window", "select_car_skin", "select_track", "unblock_level", "go_to_next", "bg_to_next", "window_lock_car",
		"tutorial_bg", "tutorial_garage", "button_to_garage", "lock_button"
	};

	/// <summary>
	/// Maps names already built for the menu to their transforms. Place fills and reads it, and
	/// BuildMenu resets it each time the menu scene is built.
	/// </summary>
	static Dictionary<string, Transform> placed;
	/// <summary>
	/// Maps each child name to its parent name, read from MenuLayout; a child listed under two
	/// parents keeps the later row.
	/// </summary>
	static Dictionary<string, string> parentName;
	/// <summary>
	/// Next free slot of the button grid. MenuButton and AsButton share it, so no two buttons of
	/// one build get the same slot.
	/// </summary>
	static int buttonCount;

	/// <summary>
	/// The size string is read two tokens at a time, a name then a count: "bar_fuel 4" sets
	/// Wiring.Sizes["bar_fuel"] to 4. Every piece of the concatenation ends with a space; without
	/// it, two tokens would fuse and the pairs would shift. Scenes 0 to 2 are registered here, and
	/// the tracks take 3 to 6.
	/// </summary>
	public static void Register()
	{
		string[] sizes = ("achievements_text 6 stats_text 6 achievements_mat 6 " +
			"icons_nitro 5 icons_wheels 6 icons_gun 5 icons_otval 5 select_tracks_money 7 " +
			"select_tracks_locks 7 select_tracks_stars 4 select_tracks_stars_go 7 bar_nitro 4 bar_fuel 4 bar_gun 3 bar_engine 3 bar_wheels 3 " +
			"achieves 6 achieves_prize 6 stats_table 6 donate_x 3 logotip 3").Split(' ');
		for (int i = 0; i < sizes.Length; i += 2) Wiring.Sizes[sizes[i]] = int.Parse(sizes[i + 1]);
		EngineHost.RegisterScene(0, "logo", BuildLogo);
		EngineHost.RegisterScene(1, "preload", BuildMenu);
		EngineHost.RegisterScene(2, "garage", BuildGarage);
		RegisterTracks();
	}

	static void BuildLogo()
	{
		GameObject logo = Wiring.Make("logo", null, new Vector3(0, 0, 0), typeof(Renderer));
		LogoChanger changer = logo.AddComponent<LogoChanger>();
		// The resolver answers every name with the logo's own transform.
		Wiring.Wire(changer, n => logo.transform);
		new GameObject("Banners").AddComponent<Banners>();
	}

	/// <summary>
	/// Looks up the name's parent in parentName, falling back to MenuCamera for names no row lists,
	/// and builds that parent if needed.
	/// </summary>
	static Transform Parent(string name)
	{
		string p;
		return Place(parentName.TryGetValue(name, out p) ? p : "MenuCamera");
	}

	/// <summary>
	/// Builds a menu object on first request, building its whole parent chain first through Parent.
	/// Place("c_exit") asks for credits_window, which asks for MenuCamera; that one is already in
	/// placed, which ends the recursion. MenuCamera must be registered before any call, or Place
	/// and Parent would call each other without end.
	/// </summary>
	static Transform Place(string name)
	{
		Transform t;
		if (!placed.TryGetValue(name, out t)) {
			t = Wiring.Make(name, Parent(name)).transform;
			placed[name] = t;
		}
		return t;
	}

	// Each button at its own place in front of the menu camera.
	static GameObject MenuButton(string name, Transform parent, int layer)
	{
		int k = buttonCount++;
		// Sixteen slots to a row, one unit apart from x -7.5 to 7.5, each row 0.6 lower, 10 in
		// front of the camera. Slot 17: k % 16 = 1 and k / 16 = 1 (integer division), giving
		// offset (-6.5, 3.9, 10) and world position (-6.5, 103.9, 0).
		Vector3 at = MenuCameraPosition + new Vector3(-7.5f + (k % 16), 4.5f - (k / 16) * 0.6f, 10);
		return Wiring.Button(name, parent, at, layer);
	}

	static void BuildMenu()
	{
		placed = new Dictionary<string, Transform>();
		parentName = new Dictionary<string, string>();
		buttonCount = 0;
		foreach (string row in MenuLayout) {
			string[] p = row.Split(':');
			// RemoveEmptyEntries drops the space after each colon; the parent part before the
			// colon has no spaces.
			foreach (string child in p[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)) parentName[child] = p[0];
		}

		GameObject cam = new GameObject("MenuCamera");
		cam.transform.position = MenuCameraPosition;
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		// Registered before anything calls Place, which keeps the Place and Parent recursion
		// finite.
		placed["MenuCamera"] = cam.transform;

		// Translate first, so the words are there when Menu starts.
		Translate translate = new GameObject("Translate").AddComponent<Translate>();
		Menu menu = cam.AddComponent<Menu>();
		// Translate gets the same Menu instance and a single language.
		translate.menu = menu;
		translate.languages = new[] { "Chinese" };

		MenuValues(menu);
		MenuPrefabs(menu);
		// Builds every parent named in MenuLayout, with its ancestors; leaf children are not built
		// here.
		foreach (string row in MenuLayout) Place(row.Split(':')[0]);
		// Each Menu field whose name is now placed gets that object, as a GameObject or a
		// Transform by the field's type. Fields of other types are left alone.
		foreach (System.Reflection.FieldInfo f in typeof(Menu).GetFields()) {
			Transform t;
			if (!placed.TryGetValue(f.Name, out t)) continue;
			if (f.FieldType == typeof(GameObject)) f.SetValue(menu, t.gameObject);
			else if (f.FieldType == typeof(Transform)) f.SetValue(menu, t);
		}
		// Parent is the name resolver here, so any name asked for resolves to its layout parent,
		// or to MenuCamera.
		Wiring.Wire(menu, Parent, "instance_projector", "last_window");
		// For Translate, the name pause resolves to the pause object itself; every other name
		// resolves to its parent.
		Wiring.Wire(translate, n => n == "pause" ? placed["pause"] : Parent(n));
		// Runs after wiring, since each name must by then be a non-null GameObject field of Menu.
		// A name that is not a Menu field makes GetField return null, and the chained call throws
		// NullReferenceException.
		foreach (string name in StartClosed) ((GameObject)typeof(Menu).GetField(name).GetValue(menu)).SetActive(false);

		HashSet<string> fields = new HashSet<string>(typeof(Menu).GetFields().Concat(typeof(Translate).GetFields()).Select(f => f.Name));
		foreach (KeyValuePair<string, string> p in parentName) {
			// Every layout child that is neither a Menu nor a Translate field, and is not built
			// yet, becomes a menu button under its parent. Grid slots follow the dictionary's
			// enumeration order.
			if (!fields.Contains(p.Key) && !placed.ContainsKey(p.Key)) MenuButton(p.Key, Parent(p.Key), MENU_LAYER);
		}
		// These three are Menu fields, so the loop above skipped them; they are turned into
		// buttons here.
		foreach (GameObject b in new[] { menu.rating_left, menu.rating_right, menu.up_go }) {
			AsButton(b, MENU_LAYER);
		}
		foreach (Collider c in new[] { menu.butt_accel, menu.butt_fire, menu.butt_pause, menu.butt_nitro }) {
			// The race buttons are Collider fields; their objects take grid slots on
			// RACE_BUTTON_LAYER.
			AsButton(c.gameObject, RACE_BUTTON_LAYER);
		}
		// Must follow AsButton, which adds a Renderer to any object that lacks one.
		menu.renderer_accel_button = menu.butt_accel.renderer;
		menu.renderer_fire_button = menu.butt_fire.renderer;
		menu.renderer_nitro_button = menu.butt_nitro.renderer;
		// First throws InvalidOperationException when no up_wheels_buy exists; that object is
		// built as a button above.
		menu.tutorial_garage_item = EngineHost.SceneObjects.First(o => o.name == "up_wheels_buy").renderer;

		GameObject track_strip = placed["track_strip"].gameObject;
		track_strip.AddComponent<TrackScroll>();
		placed["about_text"].gameObject.AddComponent<AboutScroll>();
		Wiring.Make("rating_list", placed["rating_window"]).AddComponent<RatingScroll>().menu = menu;

		// The SDK: core, profile and both server ad spots; the articles button in its corner.
		GameObject sdk = new GameObject("SDK");
		CoreCmp core = sdk.AddComponent<CoreCmp>();
		core.locales = "en,ru,de,pt,pl,it,sp";
		SDKMain sdkMain = sdk.AddComponent<SDKMain>();
		sdkMain.SDKCore = sdk;
		menu.SDKServerADObj = Wiring.Make("server_ad", sdk.transform);
		menu.SDKServerADObj.AddComponent<ServerADCmp>();
		menu.SDKServerADObj1 = Wiring.Make("server_ad_1", sdk.transform);
		ServerADCmp ad1 = menu.SDKServerADObj1.AddComponent<ServerADCmp>();
		// The second ad slot moves in from the bottom right and aligns right; the first keeps its
		// component defaults.
		ad1.moveType = TalriNix.SDK.ServerAD.MoveType.FROM_RIGHT_BOTTOM;
		ad1.align = TalriNix.SDK.ServerAD.Align.RIGHT;
		ServerArticlesCmp articles = new GameObject("server_articles").AddComponent<ServerArticlesCmp>();
		articles.align = ServerArticlesCmp.Align.TOP_RIGHT;
		articles.offsetX = 5;
		articles.offsetY = 5;

		// The menu's scene scripts.
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.transform.position = MenuCameraPosition;
		main.AddComponent<Camera>().orthographic = true;
		new GameObject("main_container").AddComponent<MainContainer>();
		GameObject poser = new GameObject("corner_logo");
		ScreenPoser sp = poser.AddComponent<ScreenPoser>();
		// The corner logo is positioned through the orthographic MenuCamera.
		sp.uiCamera = camera;
		sp.position = new Vector2(0.9f, 0.9f);
		GameObject title = Wiring.Make("title", placed["main_menu"], Vector3.zero, typeof(Renderer));
		title.AddComponent<main_animation>().time_delitel = 1;
		new GameObject("fps_counter").AddComponent<FPSCounter>();
		new GameObject("fps").AddComponent<FPSCmp>();
		GameObject sheet = Wiring.Make("fire_sheet", placed["main_menu"], Vector3.zero, typeof(MeshFilter), typeof(Renderer));
		SpriteSheetAnimation anim = sheet.AddComponent<SpriteSheetAnimation>();
		// A 256 by 128 sheet of 4 by 2 tiles gives 8 frames of 64 by 64 pixels. Looping and
		// self-removal are left at the component's defaults, unlike in Effect.
		anim.sequence = new Texture2D(256, 128);
		anim.xTiles = 4;
		anim.yTiles = 2;
		// Goes on layer 0 rather than MENU_LAYER, but still takes a grid slot.
		GameObject social = MenuButton("social_vk", placed["main_menu"], 0);
		SocialNetBtnCmp snb = social.AddComponent<SocialNetBtnCmp>();
		snb.networkId = TalriNix.SDK.ProfileManager.EXTERNAL_NETWORK_VKONTAKTE;
		snb.normal = new Texture2D(64, 64) { name = "vk_normal" };
		snb.pressed = new Texture2D(64, 64) { name = "vk_pressed" };
	}

	/// <summary>
	/// Puts an existing object into the next grid slot with MenuButton's formula. It gets a box
	/// collider, which Program's Find requires, and a renderer only if it has none.
	/// </summary>
	static void AsButton(GameObject go, int layer)
	{
		int k = buttonCount++;
		go.layer = layer;
		go.transform.position = MenuCameraPosition + new Vector3(-7.5f + (k % 16), 4.5f - (k / 16) * 0.6f, 10);
		go.transform.localScale = new Vector3(0.5f, 0.4f, 0.1f);
		go.AddComponent<BoxCollider>();
		if (go.renderer == null) go.AddComponent<Renderer>();
	}

	static void MenuValues(Menu m)
	{
		// Array lengths match other tables: six achievement entries (Sizes gives achievements_text
		// 6), five cars, and three donate amounts (donate_x 3). Upgrade levels differ per item:
		// engine and wheels 2, fuel 3, saw 1, nitro 4, gun 3.
		m.levelCnts = new int[7];
		m.game_version = "1.0";
		m.rating_max = 1;
		m.achievements_max_points = new[] { 0, 50, 10, 5000, 100, 10 };
		m.achievements_status = new bool[6];
		m.stats_rank_points = new[] { 1000, 500, 200, 50, 0 };
		m.donate_table = new[] { 1000, 5000, 20000 };
		m.engine_upgrade = new[] { 500, 1500 };
		m.wheels_upgrade = new[] { 400, 1200 };
		m.fuel_upgrade = new[] { 300, 800, 2000 };
		m.saw_upgrade = new[] { 2500 };
		m.nitro_upgrade = new[] { 600, 1200, 2500, 4000 };
		m.gun_upgrade = new[] { 700, 1600, 3000 };
		// Car 0 costs nothing and has an empty billing index; the others cost 6000 to 35000 and
		// carry indexes 002 to 005.
		m.cars_price = new[] { 0, 6000, 12000, 20000, 35000 };
		m.mnozh_shop = new[] { 1f, 1.25f, 1.5f, 1.75f, 2f };
		// The car names are Chinese text, matching the single language given to Translate.
		m.car_names = new[] { "皮卡", "越野车", "收割机", "校车", "推土机" };
		m.car_billing_indexs = new[] { "", "002", "003", "004", "005" };
		// Four entries, one more than the three gun upgrade prices.
		m.gun_ammos = new[] { 0, 20, 35, 50 };
		m.renderer_color_white = Color.white;
		m.renderer_color_red = Color.red;
		m.renderer_color_grey = new Color(0.5f, 0.5f, 0.5f);
		m.color_normal = Color.white;
		m.color_light = new Color(1, 1, 0.6f);
	}
}
