/*
 * Drives the SDK layer through the hcsdkunity native library, after the menu scene has started it
 * the way the game does. hcsdkStubState reads named state from that library, and SdkLastLine holds
 * its last logged line. Covered here are core start and touch locking, the server ad and articles
 * button, profile save, load and server sync, scores and achievements, purchases, localisations,
 * the quit dialog, social buttons and the GameObject extensions.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using TalriNix.SDK;
using TalriNix.SDK.Components;
using UnityEngine;
using Xunit;

/// <summary>Jobs 21 to 28: the SDK through the native stand-in, started as the menu scene starts it.</summary>
public class SdkJobTests : GameTest
{
	/// <summary>
	/// Returns the native side's value for a named state such as "ad_playing" or "articles_open".
	/// </summary>
	[DllImport("hcsdkunity")]
	static extern int hcsdkStubState(string what);

	[Fact]
	public void CoreStartsOnceTicksAndLocksTouchWhileAFullScreenViewIsOpen()
	{
		StartToMenu();
		Do("tap daily_ok");
		Assert.True(Core.initialized());
		CoreCmp core = GameObject.Find("SDK").GetComponent<CoreCmp>();
		Do("tap main_start");
		// Core is disabled while the track select is open and enabled again back on the main menu.
		Assert.False(core._enabled);
		Do("tap select_back", "tap main_credits", "tap c_exit");
		Assert.True(core._enabled);
		Menu.instance.Share("rss");
		Do("wait 2");
		Assert.Equal(1, hcsdkStubState("articles_open"));
		Assert.True(Core.touch_locked());
		Assert.True(Menu.isBlockMenuTouch);
		// The first tap while articles are open only closes them. Credits stay shut and touch
		// unlocks, so the second tap is the one that opens credits.
		Do("tap main_credits");
		Assert.Equal(0, hcsdkStubState("articles_open"));
		Assert.False(Open("credits_window"));
		Assert.False(Core.touch_locked());
		Do("tap main_credits");
		Assert.True(Open("credits_window"));
		Core.terminate();
		Assert.Equal("terminated", SdkLastLine);
	}

	[Fact]
	public void ServerAdPlaysStopsOnHideAndStaysOffWithTheNoAdsKey()
	{
		StartToMenu();
		// The ad plays on menu start. Hiding it, or deactivating its object, stops playback.
		ServerADCmp ad = Menu.instance.SDKServerADObj.GetComponent<ServerADCmp>();
		Assert.Equal(1, hcsdkStubState("ad_playing"));
		ad.hide();
		Assert.Equal(0, hcsdkStubState("ad_playing"));
		ad.show();
		Assert.Equal(1, hcsdkStubState("ad_playing"));
		ad.gameObject.SetActive(false);
		Assert.Equal(0, hcsdkStubState("ad_playing"));

		NewProcess();
		// With this other_key value the core still starts but no ad plays, and the second ad
		// object loses autoPlay.
		PlayerPrefs.SetInt("other_key", 329);
		StartToMenu();
		Assert.True(Core.initialized());
		Assert.Equal(0, hcsdkStubState("ad_playing"));
		Assert.False(Menu.instance.SDKServerADObj1.GetComponent<ServerADCmp>().autoPlay);
	}

	[Fact]
	public void ArticlesButtonShowsAtItsCornerHidesWithItsObjectAndOpens()
	{
		StartToMenu();
		Assert.Equal(1, hcsdkStubState("articles_button"));
		GameObject articles = GameObject.Find("server_articles");
		articles.SetActive(false);
		Assert.Equal(0, hcsdkStubState("articles_button"));
		articles.SetActive(true);
		// Reactivating the object shows the button again at 1216,40 with anchor 24.
		Assert.Equal("articles button at 1216,40 (anchor 24)", SdkLastLine);
		Menu.instance.Share("rss");
		Assert.Equal(1, hcsdkStubState("articles_open"));
	}

	[Fact]
	public void ProfilesSaveAndLoadThroughTheGamesCallbacksAndSyncWithTheServer()
	{
		StartToMenu();
		// Saves first so that activating profile 0 has data to hand to the load callback.
		ProfileManager.save();
		byte[] loaded = null;
		ProfileManager.registerLoadCallback(data => loaded = data);
		// The profile SDKMain creates is the first, index 0.
		Assert.True(ProfileManager.activateProfile(0));
		Assert.Equal(new byte[] { 1, 4, 4, 5, 0, 7 }, loaded);

		byte[] compared = null;
		ProfileManager.registerSynchCompareCallback(server => { compared = server; return false; });
		// On the first sync the server holds no save, so one is created and the compare callback
		// is not called. The second sync hands it the server's bytes.
		ProfileManager.synchToServer();
		Assert.Equal(1, hcsdkStubState("server_exists"));
		Assert.Null(compared);
		ProfileManager.synchToServer();
		Assert.Equal(new byte[] { 1, 4, 4, 5, 0, 7 }, compared);
		ProfileManager.deleteServerSave();
		Assert.Equal(0, hcsdkStubState("server_exists"));
		ProfileManager.saveToServer();
		compared = null;
		// loadFromServer also reports the server save through the compare callback, which this
		// relies on.
		ProfileManager.loadFromServer();
		Assert.Equal(6, compared.Length);
	}

	[Fact]
	public void ScoresRankAchievementsSyncAndPurchasesStayUnpaid()
	{
		StartToMenu();
		ProfileManager.setScore("scores", 5000);
		Assert.Equal(5000, ProfileManager.getScore("scores"));
		int global = 0;
		// The submit callback's second value is the global rank, which is 4 here.
		ProfileManager.submitServerScores("scores", (e, g, m, w) => global = g);
		Assert.Equal(4, global);
		string[] names = null;
		long[] records = null;
		ProfileManager.getServerScores("scores", 0, 5, 3, 1, (e, p, n, r) => { names = n; records = r; });
		// The query returns 10 names, and the submitted 5000 sits at index rank - 1. The first
		// five records are checked to be in descending order.
		Assert.Equal(10, names.Length);
		Assert.Equal(5000, records[global - 1]);
		Assert.True(records.Take(5).SequenceEqual(records.Take(5).OrderByDescending(r => r)));
		Assert.False(ProfileManager.getAchievement(3));
		Assert.True(ProfileManager.addAchievement(3));
		Assert.True(ProfileManager.getAchievement(3));
		ProfileManager.syncAchievements();
		Assert.Equal("1 achievements synchronised", SdkLastLine);

		// The purchase call succeeds, yet nothing is granted until the native side answers as
		// paid.
		Assert.True(ProfileManager.purchaseProduct(3));
		Assert.Equal(0, PlayerPrefs.GetInt("other_key"));
		Assert.Equal(0, ProfileManager.getProductsCount(3));
		hcsdkStubAnswerPurchased(1);
		ProfileManager.purchaseProduct(3);
		// After a paid answer for product 3 the game writes these exact values.
		Assert.Equal(3290, PlayerPrefs.GetInt("other_key"));
		Assert.Equal(666, PlayerPrefs.GetInt("open_all"));
		Assert.Equal(329, Banners.other_key);
	}

	[Fact]
	public void LocalisationsActivateStepAroundAndSdkStringsAnswer()
	{
		StartToMenu();
		Assert.Equal("en", Strings.getActiveLocalizationShort());
		Strings.activateLocalization("ru");
		Assert.Equal(1, Strings.getActiveLocalizationIndex());
		// Indices wrap: next after 6 is 0 and previous from 0 is 6. An unknown code such as "xx"
		// leaves the active index unchanged.
		Assert.Equal(2, Strings.activateNextLocalization());
		Strings.activateLocalization(6);
		Assert.Equal(0, Strings.activateNextLocalization());
		Assert.Equal(6, Strings.activatePrevLocalization());
		Strings.activateLocalization("xx");
		Assert.Equal(6, Strings.getActiveLocalizationIndex());
		// Key strings are null until Strings.initialize loads them.
		Assert.Null(Strings.getKeyString(Strings.KeyString.USER_RECORDS_WEEK));
		Strings.initialize();
		Assert.Equal("本周", Strings.getKeyString(Strings.KeyString.USER_RECORDS_WEEK));
		Assert.Equal("全球排行", Strings.getKeyString(Strings.KeyString.GLOBAL_RECORDS_TITLE));
	}

	[Fact]
	public void TheQuitDialogAnswersByTheHalfTappedAndSocialButtonsOpenTheirNetwork()
	{
		StartToMenu();
		Do("tap daily_ok");
		bool? answer = null;
		QuitDialog.show(yes => answer = yes);
		Do("wait 1");
		Assert.True(Core.touch_locked());
		// A tap on the right half answers no and one on the left half answers yes.
		Press(new Vector2(1000, 400), TouchPhase.Began, TouchPhase.Ended);
		Assert.False(answer.Value);
		QuitDialog.show(yes => answer = yes);
		Do("wait 1");
		// Forces a collection before the second answer so the check covers the callback still
		// arriving afterwards.
		GC.Collect();
		Press(new Vector2(100, 400), TouchPhase.Began, TouchPhase.Ended);
		Assert.True(answer.Value);

		Do("wait 1");
		SocialNetBtnCmp social = GameObject.Find("social_vk").GetComponent<SocialNetBtnCmp>();
		Assert.Same(social.normal, social.renderer.material.mainTexture);
		Vector2 at = Menu.instance.camera.WorldToScreenPoint(social.transform.position);
		Press(at, TouchPhase.Began);
		// The texture swaps to pressed on touch down and back to normal on release, and the
		// release opens the network.
		Assert.Same(social.pressed, social.renderer.material.mainTexture);
		Press(at, TouchPhase.Ended);
		Assert.Same(social.normal, social.renderer.material.mainTexture);
		Assert.Equal("opens http://vk.com", SdkLastLine);
	}

	// A touch at one place through the given phases, a frame each.
	static void Press(Vector2 at, params TouchPhase[] phases)
	{
		foreach (TouchPhase phase in phases) {
			EngineHost.SetTouches(new Touch(0, at, Vector2.zero, phase));
			EngineHost.Step(1);
		}
		// Clearing the touches afterwards keeps the last phase from repeating on later frames.
		EngineHost.SetTouches();
	}

	[Fact]
	public void ExtentionsSwitchAndFindChildren()
	{
		GameObject root = new GameObject("root");
		GameObject child = new GameObject("child");
		child.transform.parent = root.transform;
		GameObject grandchild = new GameObject("grandchild");
		grandchild.transform.parent = child.transform;
		// deactivateChild finds the grandchild below the direct children, and getChild still finds
		// it under an inactive child.
		root.deactivateChild("grandchild");
		Assert.False(grandchild.activeSelf);
		child.deactivate();
		Assert.Same(grandchild, root.getChild("grandchild"));
		Assert.Null(root.getChild("nobody"));
		root.activateChild("child");
		Assert.True(child.activeSelf);
		root.activateChild("grandchild");
		Assert.True(grandchild.activeInHierarchy);
		root.deactivate();
		Assert.False(child.activeInHierarchy);
		root.activate();
		Assert.True(root.activeSelf);
	}
}
