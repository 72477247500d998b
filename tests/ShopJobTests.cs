/*
 * Runs the menus before a race: track select with records, stars, locks and the running total, the
 * garage with car choice and arrows, upgrade purchases through the confirm window, skins and the
 * garage hint. Purchases that go through billing are checked to stay unpaid unless the billing
 * answer reports payment.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10 to 13 and 19: track select, garage, shop and the billing answers.</summary>
public class ShopJobTests : GameTest
{
	/// <summary>
	/// True while the lock overlay of the given track index is shown.
	/// </summary>
	static bool Locked(int track) { return Menu.instance.select_tracks_locks[track].activeSelf; }

	[Fact]
	public void TrackSelectShowsRecordsStarsLocksAndTotalAndLockedTracksStayLockedUnpaid()
	{
		PlayerPrefs.SetInt("Level3", 1900);
		StartToMenu();
		Do("tap daily_ok", "tap main_start");
		Assert.True(Open("select_track"));
		Assert.Equal("1900", Text("select_tracks_money3"));
		Assert.Equal("总计: 1900", Text("select_grand_total"));
		// A 1900 record on track 3 shows the star texture at index 2 and unlocks track 4.
		Assert.Same(Menu.instance.select_tracks_stars[2], Menu.instance.select_tracks_stars_go[3].material.mainTexture);
		Assert.False(Locked(4));
		Assert.True(Locked(5) && Locked(6));
		Transform strip = GameObject.Find("track_strip").transform;
		// A 400 pixel drag left settles the strip at x = -4.5.
		Do("drag -400 0 10", "wait 30");
		Assert.Equal(-4.5f, strip.localPosition.x);
		string billing = Do("tap select_bagdad");
		Assert.Contains("[Billing] asks for item 007", billing);
		// A billing answer ending in |2 leaves the track locked and the scene unchanged.
		Assert.Contains("BillingResult=007|2", billing);
		Assert.True(Locked(5));
		Assert.Equal(1, Application.loadedLevel);
		Do("tap select_back");
		Assert.True(Open("main_menu"));
		Do("tap main_start", "tap select_forest");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(1, Menu.current_car_id);
	}

	[Fact]
	public void GarageShowsCreditsCarAndArrowsAndCarsStayUnboughtUnpaid()
	{
		ToGarage("select_desert");
		Assert.Equal(2, Application.loadedLevel);
		// Credits show against a 100000 cap, and with no Coins saved they start at 500.
		Assert.Equal("500 / 100000", Text("your_credits"));
		Assert.Equal("皮卡", Text("up_car_name"));
		Assert.True(Open("right_arrow") && !Open("left_arrow") && Open("up_go"));
		Assert.Equal("car0(Clone)", Menu.instance_car.name);
		Do("tap up_next_car");
		Assert.Equal("越野车", Text("up_car_name"));
		Assert.True(Open("left_arrow") && Open("buy_car_button") && !Open("up_go"));
		// The car's billing answer ends in |2, so Car1.Bought stays 0.
		Assert.Contains("BillingResult=002|2", Do("tap buy_car"));
		Assert.Equal(0, PlayerPrefs.GetInt("Car1.Bought"));
		Do("tap up_next_car", "tap up_next_car", "tap up_next_car");
		Assert.Equal("推土机", Text("up_car_name"));
		Assert.False(Open("right_arrow"));
		Do("tap up_prev_car");
		Assert.Equal("校车", Text("up_car_name"));
		Do("tap up_back");
		Assert.True(Open("select_track"));
	}

	[Fact]
	public void UpgradesConfirmTakeCreditsSaveTheLevelAndLightTheBar()
	{
		PlayerPrefs.SetInt("Level3", 1900);
		PlayerPrefs.SetInt("Coins", 3000);
		// Gun level 3 hides its buy button, and Wheels 1 hides the garage hint.
		PlayerPrefs.SetInt("Car0.Gun", 3);
		PlayerPrefs.SetInt("Car0.Wheels", 1);
		ToGarage("select_desert");
		Assert.False(Open("tutorial_garage"));
		Assert.DoesNotContain(EngineHost.SceneObjects, o => o.name == "buy_gun" && o.activeInHierarchy);
		Do("tap up_engine_buy");
		Assert.True(Open("confirm_window"));
		Assert.Equal("引擎, 等级 2", Text("shop_item_title"));
		Assert.Equal("500", Text("shop_item_cost"));
		Do("tap shop_cancel");
		Assert.Equal(0, PlayerPrefs.GetInt("Car0.Engine"));
		Do("tap up_engine_buy", "tap shop_ok");
		Assert.Equal(1, PlayerPrefs.GetInt("Car0.Engine"));
		// By these expectations credits start 500 above the saved Coins: 3500 - 500 = 3000, and
		// that total is saved back to Coins.
		Assert.Equal(3000, JCar.credits);
		Assert.Equal(3000, PlayerPrefs.GetInt("Coins"));
		Assert.Same(Menu.instance.bar_a, Menu.instance.bar_engine[1].material);
		Assert.Same(Menu.instance.bar_na, Menu.instance.bar_engine[2].material);
		Assert.Equal("1500", Text("buy_engine"));
		Do("tap up_nitro_buy");
		Assert.Equal("氮气, 等级 1", Text("shop_item_title"));
		Do("tap shop_ok", "tap up_engine_buy", "tap up_saw_buy");
		// Nitro takes 600 (3000 to 2400). The engine's 1500 then opens no confirm, and the saw
		// goes to billing item 009 with no confirm window.
		Assert.Equal(2400, JCar.credits);
		Assert.False(Open("confirm_window"));
		Assert.Equal("up_saw_buy", Menu.instance.shop_last_item_title);
		Assert.Contains("[Billing] asks for item 009", Out.ToString());
		Assert.Contains("no shop_ok on screen", Do("tap shop_ok"));
		Assert.Equal(0, PlayerPrefs.GetInt("Car0.Saw"));
		Do("tap up_engine_buy", "tap up_back", "tap select_forest");
		Assert.Contains("no shop_ok on screen", Do("tap shop_ok"));
		Assert.Equal(0, PlayerPrefs.GetInt("Car1.Engine"));
	}

	[Fact]
	public void TheGarageHintShowsForCarZeroUntilItsFirstWheels()
	{
		ToGarage("select_desert");
		Assert.True(Open("tutorial_garage"));
		Assert.Equal("点击这里", Text("tr_tutorial_garage_2"));
		Do("tap up_wheels_buy", "tap shop_ok");
		Assert.Equal(1, PlayerPrefs.GetInt("Car0.Wheels"));
		Assert.False(Open("tutorial_garage"));
		// The first wheels cost 400: 500 - 400 = 100.
		Assert.Equal(100, JCar.credits);
	}

	[Fact]
	public void SkinsArePaintedBoughtAndChosen()
	{
		PlayerPrefs.SetInt("Coins", 2000);
		PlayerPrefs.SetInt("Car0.Wheels", 1);
		ToGarage("select_desert");
		Do("tap up_paint");
		Assert.True(Open("select_car_skin"));
		Assert.True(Menu.instance.skin_arrows[0].activeSelf && !Menu.instance.skin_arrows[1].activeSelf);
		Do("tap skin_pro");
		Assert.Equal(1, PlayerPrefs.GetInt("Car0.Color"));
		Assert.True(Open("buy_skin_button") && !Open("up_go"));
		Assert.Equal("1200", Text("up_car_cost"));
		Do("tap buy_skin");
		Assert.True(Open("confirm_window"));
		Assert.Equal("涂装:\\n皮卡", Text("shop_item_title"));
		Do("tap shop_ok");
		// 2000 + 500 - 1200 = 1300, and the skin is marked bought, so go shows again.
		Assert.Equal(1300, JCar.credits);
		Assert.Equal(1, PlayerPrefs.GetInt("Car0.SkinBought"));
		Assert.True(Open("up_go"));
		Assert.Same(Car.car_skin[1], Car.car_renderer.material.mainTexture);
		Do("tap up_paint", "tap skin_default");
		Assert.Equal(0, PlayerPrefs.GetInt("Car0.Color"));
		Assert.Same(Car.car_skin[0], Car.car_renderer.material.mainTexture);
	}

	[Fact]
	public void OnlyAPaidBillingAnswerUnlocksATrack()
	{
		StartToMenu();
		Do("tap daily_ok", "tap main_start");
		// Makes the next billing answer report payment.
		CmBillingAndroid.Instance.AnswerPaidForTest(true);
		Do("tap select_forest", "wait 2");
		// A paid answer sets the Level3 record to 30 * 60 = 1800, which unlocks track 4, and the
		// game stays on the track select scene.
		Assert.Equal(30 * 60, PlayerPrefs.GetInt("Level3"));
		Assert.False(Locked(4));
		Assert.Equal(1, Application.loadedLevel);
	}
}
