/*
 * Checks the menu's track, shop and billing rules by driving the live Menu singleton and reading
 * back the PlayerPrefs, credits and widgets it updates. Each test starts from the menu reached in
 * the constructor. Some tests call private or shop methods directly. Others send billing answers
 * through CmBillingResult as "code|status" strings and check which item the game grants, or which
 * code it asks CmBillingAndroid for next.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the track select, the shop and the billing answers rest on.</summary>
public class ShopRuleTests : GameTest
{
	Menu menu;

	/// <summary>
	/// Every test starts at the menu with daily_ok already tapped. It reads Menu.instance only
	/// after that, so the field holds the instance those steps left in place.
	/// </summary>
	public ShopRuleTests()
	{
		StartToMenu();
		Do("tap daily_ok");
		menu = Menu.instance;
	}

	/// <summary>
	/// Delivers a billing answer the same way the billing object receives one, through SendMessage
	/// to its OnBillingResult handler.
	/// </summary>
	static void Answer(string result)
	{
		CmBillingResult.Instance.gameObject.SendMessage("OnBillingResult", result);
	}

	/// <summary>
	/// PreConfirm is non-public, so it is reached by reflection. Any exception it throws arrives
	/// wrapped in a TargetInvocationException.
	/// </summary>
	void PreConfirm(string title, string item, int lvl, int cost)
	{
		typeof(Menu).GetMethod("PreConfirm", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { title, item, lvl, cost });
	}

	[Fact]
	public void StarsFollowTheTrackThresholds()
	{
		// Uses track 3. Tracing the table: 0 points gives 0 stars, 1 and 1800 give 1, 1801 and
		// 2000 give 2, and 2001 gives 3. So both bands include their upper bound.
		Renderer r = menu.select_tracks_stars_go[3];
		int[] points = { 0, 1, 1800, 1801, 2000, 2001 };
		int[] stars = { 0, 1, 1, 2, 2, 3 };
		for (int i = 0; i < points.Length; i++) {
			menu.SetStars(points[i], 3, r);
			Assert.Same(menu.select_tracks_stars[stars[i]], r.material.mainTexture);
		}
	}

	[Fact]
	public void LocksFollowThePreviousRecordTheUnlockAllKeyAndFreeRide()
	{
		// Track records are read by RefreshSelectTrack. Locks 3 and 4 open, 5 and 6 stay shut, and
		// the grand total shows 1700. Free ride then opens 5, and only the unlock-all key opens 6.
		PlayerPrefs.SetInt("Level2", 10);
		PlayerPrefs.SetInt("Level3", 1700);
		menu.RefreshSelectTrack();
		Assert.Equal("总计: 1700", menu.select_grand_total.text);
		Assert.False(menu.select_tracks_locks[3].activeSelf || menu.select_tracks_locks[4].activeSelf);
		Assert.True(menu.select_tracks_locks[5].activeSelf && menu.select_tracks_locks[6].activeSelf);
		Menu.isFreeRide = true;
		menu.RefreshSelectTrack();
		Assert.False(menu.select_tracks_locks[5].activeSelf);
		Assert.True(menu.select_tracks_locks[6].activeSelf);
		PlayerPrefs.SetInt("IsUnloackAll", 1);
		menu.RefreshSelectTrack();
		Assert.False(menu.select_tracks_locks[6].activeSelf);
	}

	[Fact]
	public void TheCapGrowsByTheLimitAndADonationAboveItRaisesTheLimit()
	{
		Assert.Equal(100000, menu.MaxCoins());
		// Credits go from 99900 to 100900, which is 1000 past a 100000 cap. The 900 overflow is
		// stored as Limit, and the cap becomes 100000 + 900.
		JCar.credits = 99900;
		menu.StartDonate(0);
		Assert.Equal(900, PlayerPrefs.GetInt("Limit"));
		Assert.Equal(100900, menu.MaxCoins());
		Assert.Equal(100900, JCar.credits);
		Assert.Equal(100900, PlayerPrefs.GetInt("Coins"));
		// UpgradeShop clamps credits down to the raised cap of 100900.
		JCar.credits = 200000;
		menu.UpgradeShop();
		Assert.Equal(100900, JCar.credits);
	}

	[Fact]
	public void PreConfirmNeedsAnOwnedCarAndAsksBillingWhenCreditsAreShort()
	{
		// Car 1 is not owned, so an upgrade opens no confirm window, though buy_car still does.
		Menu.current_car_id = 1;
		menu.UpgradeShop();
		PreConfirm("ENGINE", "up_engine_buy", 2, 100);
		Assert.False(menu.confirm_window.activeSelf);
		PreConfirm("x", "buy_car", 0, 100);
		Assert.True(menu.confirm_window.activeSelf);
		Assert.Equal("buy_car", menu.shop_last_item_title);
		menu.confirm_window.SetActive(false);
		Menu.current_car_id = 0;
		// Car 0 is owned but 10000 is more than it has. No window opens. Instead the item title is
		// remembered, and billing code 009 is requested.
		PreConfirm("ENGINE", "up_engine_buy", 2, 10000);
		Assert.False(menu.confirm_window.activeSelf);
		Assert.Equal("up_engine_buy", menu.shop_last_item_title);
		Assert.Equal("009", CmBillingAndroid.Instance.lastIndex);
	}

	[Fact]
	public void ConfirmChargesOnlyWhenCreditsAreNeededAndStopsAtTheTop()
	{
		JCar.credits = 5000;
		menu.UpgradeShop();
		// Passing false applies the fuel level without charging. The default call charges 800.
		menu.Confirm("up_fuel_buy", false);
		Assert.Equal(1, PlayerPrefs.GetInt("Car0.Fuel"));
		Assert.Equal(5000, JCar.credits);
		menu.Confirm("up_fuel_buy");
		Assert.Equal(5000 - 800, JCar.credits);
		// The second saw purchase changes nothing: the level stays 1, no second 2500 is taken, and
		// the saw button is hidden.
		menu.Confirm("up_saw_buy");
		menu.Confirm("up_saw_buy");
		Assert.Equal(1, PlayerPrefs.GetInt("Car0.Saw"));
		Assert.Equal(5000 - 800 - 2500, JCar.credits);
		Assert.False(menu.buy_saw.gameObject.activeSelf);
		// Buying car 0 again leaves the 1700 credits untouched. Car 1 costs 7000 - 1000 = 6000.
		menu.Confirm("buy_car");
		Assert.Equal(1700, JCar.credits);
		Menu.current_car_id = 1;
		JCar.credits = 7000;
		menu.Confirm("buy_car");
		Assert.Equal(1, PlayerPrefs.GetInt("Car1.Bought"));
		Assert.Equal(1000, JCar.credits);
	}

	[Fact]
	public void ShopBarsAndPricesFollowLevelsAndTheCarMultiplier()
	{
		// Engine level 1 lights the first two bars and nitro level 2 lights three, so each bar
		// count is level + 1. Prices follow the same level and the car, giving 2625, 525 and 4375
		// for car 3. The nitro icon is index 3 at level 2.
		PlayerPrefs.SetInt("Car3.Engine", 1);
		PlayerPrefs.SetInt("Car3.Nitro", 2);
		Menu.current_car_id = 3;
		menu.UpgradeShop();
		Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(menu.bar_engine, b => b.material == menu.bar_a));
		Assert.Equal(new[] { true, true, false, false }, System.Array.ConvertAll(menu.bar_nitro, b => b.material == menu.bar_a));
		Assert.Equal(new[] { false, false, false }, System.Array.ConvertAll(menu.bar_gun, b => b.material == menu.bar_a));
		Assert.Equal("2625", menu.buy_engine.text);
		Assert.Equal("525", menu.buy_fuel.text);
		Assert.Equal("4375", menu.buy_nitro.text);
		Assert.Same(menu.icons_nitro[3], menu.mat_icon_nitro.material.mainTexture);
		Menu.current_car_id = 2;
		menu.UpgradeShop();
		Assert.Same(menu.icons_wheels[3], menu.mat_icon_wheels.material.mainTexture);
	}

	[Fact]
	public void PaidBillingAnswersApplyTheirItemAndOthersAreIgnored()
	{
		Do("tap main_start", "tap select_desert");
		// Status codes 0, 2 and 3 are ignored. Only status 1 grants anything, which the asserts
		// after 144 confirm.
		foreach (string code in new[] { "0", "2", "3" }) {
			Answer("001|" + code);
			Answer("003|" + code);
		}
		Assert.Equal(0, PlayerPrefs.GetInt("IsUnloackAll"));
		Assert.Equal(0, PlayerPrefs.GetInt("Car2.Bought"));
		Answer("006|1");
		Answer("007|1");
		Answer("008|1");
		Assert.Equal(new[] { 1800, 3600, 2900 }, new[] { PlayerPrefs.GetInt("Level3"), PlayerPrefs.GetInt("Level4"), PlayerPrefs.GetInt("Level5") });
		Assert.True(Menu.needRefreshSelectTrack);
		Assert.Empty(EngineHost.Errors);
		Answer("013|1");
		Answer("015|1");
		Answer("004|1");
		Answer("005|1");
		for (int car = 1; car <= 4; car++) Assert.Equal(1, PlayerPrefs.GetInt("Car" + car + ".Bought"));
		Assert.True(menu.needUpgradeShop);
		Answer("017|1");
		Assert.Equal(1, PlayerPrefs.GetInt("IsUnloackAll"));
		menu.UpgradeShop();
		// Code 009 applies whichever item shop_last_item_title names, here one gun level.
		menu.shop_last_item_title = "up_gun_buy";
		Answer("009|1");
		Assert.Equal(1, PlayerPrefs.GetInt("Car0.Gun"));
		Assert.Equal(500, JCar.credits);
	}

	[Fact]
	public void TheCarsAllBillingAskForTheTracksToo()
	{
		// Four taps on up_next_car reach a car whose buy asks for code 005. A paid 005 answer then
		// chains a request for 018. Once the Level3 record is set, a second 005 answer requests
		// nothing.
		Do("tap main_start", "tap select_desert", "tap up_next_car", "tap up_next_car", "tap up_next_car", "tap up_next_car", "tap buy_car");
		Assert.Equal("005", CmBillingAndroid.Instance.lastIndex);
		Answer("005|1");
		Assert.Equal("018", CmBillingAndroid.Instance.lastIndex);
		Assert.Empty(EngineHost.Errors);
		PlayerPrefs.SetInt("Level3", 100);
		CmBillingAndroid.Instance.lastIndex = null;
		Answer("005|1");
		Assert.Null(CmBillingAndroid.Instance.lastIndex);
	}

	[Fact]
	public void OpenAllBuysEveryCarAndUpgradeAndGivesTracksTwoStars()
	{
		// Every car gets nitro 4 and is marked bought. Track 6 is set to its threshold
		// tracks_points[6, 1], which is the bound for two stars.
		menu.DonateOpenAll();
		for (int car = 0; car < 5; car++) {
			Assert.Equal(1, PlayerPrefs.GetInt("Car" + car + ".Bought"));
			Assert.Equal(4, PlayerPrefs.GetInt("Car" + car + ".Nitro"));
		}
		Assert.Equal(menu.tracks_points[6, 1], PlayerPrefs.GetInt("Level6"));
		Assert.False(menu.buy_engine.gameObject.activeSelf);
	}
}
