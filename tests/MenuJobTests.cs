/*
 * Drives the game's menu as a player would and then checks scene objects, on-screen texts, static
 * game state and saved prefs. Each test feeds the host scripted steps such as taps, drags, waits
 * and keys. Most tests begin with StartToMenu and tap daily_ok first, because the daily bonus
 * window opens over the main menu on a first start. Progress is seeded beforehand by writing
 * PlayerPrefs keys such as Coins, LevelN, ach_N or CarN.Bought, which the game reads as it starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalriNix.SDK;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 9 and 20: the menu, played through the example.</summary>
public class MenuJobTests : GameTest
{
	[Fact]
	public void StartShowsLogosThenTheTranslatedMenuWithTheDailyBonusOncePerDay()
	{
		// The game is built directly instead of through StartToMenu, so the logo scene at level 0
		// can be watched from its first frame.
		game = new Game(Out);
		LogoChanger logo = EngineHost.SceneObjects.Select(o => o.GetComponent<LogoChanger>()).First(c => c != null);
		Renderer screen = logo.renderer;
		Assert.Same(logo.logotip[0], screen.material.mainTexture);
		// Each logo holds for wait 92. After 92 the second texture shows, after 184 the third, and
		// 96 more (280 in all) reach the menu at level 1.
		Do("wait 92");
		Assert.Same(logo.logotip[1], screen.material.mainTexture);
		Do("wait 92");
		Assert.Same(logo.logotip[2], screen.material.mainTexture);
		Assert.Equal(0, Application.loadedLevel);
		Do("wait 96");
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(Open("main_menu") && Open("daily_window"));
		Assert.Matches("^\\d+小时\\d+分$", Text("daily_time_text"));
		Assert.Equal("制作人员", Text("credits"));
		// A fresh player starts with 500 credits, and the same value is saved under Coins.
		Assert.Equal(500, JCar.credits);
		Assert.True(Core.initialized());
		Assert.Equal("en", Strings.getActiveLocalizationShort());
		Assert.True(SoundScript.MenuMusic.isPlaying);
		Assert.True(AdMobAndroid.hasBanner);
		Assert.Equal(500, PlayerPrefs.GetInt("Coins"));

		// The prefs are copied before Restart, which starts a new process and writes every pref
		// back, so only saved prefs carry over to the second start.
		Dictionary<string, object> prefs = new Dictionary<string, object>(EngineHost.Prefs);
		Restart(prefs);
		// A second start on the same prefs must not show the bonus window again or pay it twice,
		// so the credits stay unchanged.
		Assert.False(Open("daily_window"));
		Assert.Equal(500, JCar.credits);
	}

	void Restart(Dictionary<string, object> prefs)
	{
		NewProcess();
		foreach (var p in prefs) {
			// Prefs here hold only ints and strings, so each value goes back through the matching
			// setter.
			if (p.Value is int) PlayerPrefs.SetInt(p.Key, (int)p.Value); else PlayerPrefs.SetString(p.Key, (string)p.Value);
		}
		StartToMenu();
	}

	[Fact]
	public void OptionsAndInfoShowTheirGroupsAndSoundAndMusicSwitch()
	{
		StartToMenu();
		Do("tap daily_ok", "tap main_options", "tap main_info");
		Assert.True(Open("options_group") && Open("info_group"));
		// main_music toggles: the first tap stops the menu music and shows disable_music, and the
		// second restarts it. main_sound likewise clears Menu.isSound and shows disable_sound.
		Do("tap main_music");
		Assert.False(SoundScript.MenuMusic.isPlaying);
		Assert.True(Open("disable_music"));
		Do("tap main_music", "tap main_sound");
		Assert.True(SoundScript.MenuMusic.isPlaying);
		Assert.False(Open("disable_music"));
		Assert.True(Open("disable_sound"));
		Assert.False(Menu.isSound);
		// Tapping the group buttons a second time closes both groups.
		Do("tap main_options", "tap main_info");
		Assert.False(Open("options_group") || Open("info_group"));
	}

	[Fact]
	public void CreditsOpenScrollClampedAndClose()
	{
		StartToMenu();
		Do("tap daily_ok", "tap main_credits");
		Assert.True(Open("credits_window"));
		Assert.Equal("-编程-", Text("c_programmer"));
		Transform about = GameObject.Find("about_text").transform;
		Transform programmer = GameObject.Find("c_programmer").transform;
		float y = programmer.position.y;
		// A 300-unit upward drag moves about_text only as far as its clamp at 13, and the
		// programmer line moves with it in world space. Dragging back down stops at 0.
		Do("drag 0 300 10", "wait 60");
		Assert.Equal(13f, about.localPosition.y);
		Assert.Equal(y + 13f, programmer.position.y, 3);
		Do("drag 0 -300 10", "wait 60");
		Assert.Equal(0f, about.localPosition.y);
		Do("tap c_exit");
		Assert.False(Open("credits_window"));
		Assert.True(Open("main_menu"));
	}

	[Fact]
	public void AchievementsShowProgressTintAndRankByKills()
	{
		PlayerPrefs.SetInt("ach_1", 60);
		PlayerPrefs.SetInt("ach_3", 1200);
		StartToMenu();
		Do("tap daily_ok", "tap main_achieves");
		Assert.True(Open("achievements"));
		// A kill count of 60 shows as 50/50, capped at the first goal, while 1200 shows against
		// 5000. The stats line shows the raw 60.
		Assert.Equal("50/50", Text("achievements_text1"));
		Assert.Equal("1200/5000", Text("achievements_text3"));
		Assert.Equal("60", Text("stats_text1"));
		Assert.Equal("猎手", Text("stats_rank"));
		// A reached achievement gets a different tint from one still in progress.
		Assert.NotEqual(Menu.instance.achievements_mat[1].material.color, Menu.instance.achievements_mat[3].material.color);
		Assert.True(Menu.instance.achievements_status[1]);
		Do("tap ach_cancel");
		Assert.False(Open("achievements"));
	}

	[Fact]
	public void LeaderboardsSendScoresShowTenRowsAndSwitchBoards()
	{
		PlayerPrefs.SetInt("Level3", 2000);
		PlayerPrefs.SetInt("Level4", 1500);
		PlayerPrefs.SetInt("ach_1", 700);
		StartToMenu();
		Do("tap daily_ok", "tap main_rating");
		// The scores board gets the sum of Level3 and Level4 (2000 + 1500 = 3500), and the rating
		// board gets the kill count of 700.
		Assert.Equal(3500, ProfileManager.getScore("scores"));
		Assert.Equal(700, ProfileManager.getScore("rating"));
		Assert.Equal("击杀排行", Text("rating_title"));
		// The texts hold a literal backslash followed by n rather than a newline, so they are
		// split on that two-character sequence.
		string[] names = Text("rating_nickname").Split("\\n", StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(10, names.Length);
		Assert.Contains("700", Text("rating_scores").Split("\\n"));
		Assert.True(Open("rating_left") && !Open("rating_right"));
		Do("tap rating_left");
		Assert.Equal("分数排行", Text("rating_title"));
		Assert.Contains("3500", Text("rating_scores").Split("\\n"));
		Assert.True(Open("rating_right") && !Open("rating_left"));
		// A drag on the open board scrolls it, raising Menu.rating_scroll above 1.
		Do("drag 0 200 10");
		Assert.True(Menu.rating_scroll > 1);
		Do("tap rating_right");
		Assert.Equal("击杀排行", Text("rating_title"));
		Do("tap rating_exit");
		Assert.True(Open("main_menu"));
	}

	[Fact]
	public void ResetWipesProgressOnlyWhenConfirmed()
	{
		PlayerPrefs.SetInt("Coins", 900);
		PlayerPrefs.SetInt("Level3", 1700);
		StartToMenu();
		Do("tap daily_ok", "tap main_reset", "tap res_cancel");
		Assert.Equal(1700, PlayerPrefs.GetInt("Level3"));
		Do("tap main_reset");
		Assert.True(Open("reset_window"));
		// Confirming clears credits and level records, but the first car stays bought, with
		// Car0.Bought at 1.
		Do("tap res_ok");
		Assert.Equal(0, JCar.credits);
		Assert.False(PlayerPrefs.HasKey("Level3"));
		Assert.Equal(1, PlayerPrefs.GetInt("Car0.Bought"));
		Assert.True(Open("main_menu"));
	}

	[Fact]
	public void EscapeOpensTheExitWindowWhichCancelsOrQuits()
	{
		StartToMenu();
		Do("tap daily_ok", "key Escape");
		Assert.True(Open("exit_window"));
		Assert.Equal("确定要退出吗", Text("exit_title"));
		Do("tap exit_cancel");
		Assert.True(Open("main_menu"));
		// main_rss opens the same exit window as Escape.
		Do("tap main_rss");
		Assert.True(Open("exit_window"));
		Do("tap exit_ok");
		Assert.True(game.Quit);
	}

	[Fact]
	public void ShareOpensTheUrlWithKillsAndRank()
	{
		PlayerPrefs.SetInt("ach_1", 250);
		StartToMenu();
		Do("tap daily_ok", "tap butt_share");
		Assert.True(Open("share_window"));
		// Do returns the host output of its steps, and OpenURL writes each address there with an
		// [OpenURL] prefix, so the share links are checked as text.
		string vk = Do("tap share_vk");
		Assert.Contains("[OpenURL] http://vk.com/share.php?url=", vk);
		// The kill count and the rank go into the link URL-escaped, so the expected parts are
		// escaped the same way.
		Assert.Contains(WWW.EscapeURL("killed 250 zombies"), vk);
		Assert.Contains(WWW.EscapeURL("the 老兵 rank"), vk);
		Assert.Contains("[OpenURL] http://www.facebook.com/sharer/sharer.php?u=", Do("tap share_fb"));
		Assert.Contains("[OpenURL] http://twitter.com/intent/tweet?url=", Do("tap share_twitter"));
		Do("tap share_cancel");
		Assert.False(Open("share_window"));
	}

	[Fact]
	public void CarrierExtrasReachThePlugins()
	{
		StartToMenu();
		Do("tap daily_ok", "tap main_info");
		// The info buttons keep the vk, fb and twitter names but reach the carrier plugins, which
		// show only in their output lines.
		Assert.Contains("[Billing] the carrier's game list opens", Do("tap main_vk"));
		Assert.Contains("[HelpAbout] the carrier's help dialog opens", Do("tap main_fb"));
		Assert.Contains("[HelpAbout] the carrier's about dialog opens", Do("tap main_twitter"));
	}

	[Fact]
	public void BannersFollowTheGameStateAndStayHiddenWithTheNoAdsKey()
	{
		game = new Game(Out);
		// Before any wait, the logo state is set and the banner is placed centered but not shown.
		Assert.Equal(Banners.state.logo, Banners.gameState);
		Assert.Equal(AdMobAdPlacement.Centered, AdMobAndroid.placement);
		Assert.False(AdMobAndroid.shown);
		Do("wait 280", "tap daily_ok", "tap main_start");
		Assert.Equal(Banners.state.selectLevel, Banners.gameState);
		Do("tap select_desert", "tap up_go", "wait 30", "key Escape");
		// Escape during a race opens a window, and that window shows the banner.
		Assert.Equal(Banners.state.window, Banners.gameState);
		Assert.True(AdMobAndroid.shown);

		// In a fresh process with other_key set, the same steps leave the banner hidden.
		NewProcess();
		PlayerPrefs.SetInt("other_key", 329);
		StartToMenu();
		Do("tap daily_ok", "tap main_start", "tap select_desert", "tap up_go", "wait 30", "key Escape");
		Assert.Equal(Banners.state.window, Banners.gameState);
		Assert.False(AdMobAndroid.shown);
	}
}
