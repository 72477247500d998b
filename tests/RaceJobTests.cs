/*
 * Plays races on the desert, tutorial and final tracks through scripted taps, holds, tilts and
 * drives. It checks car stats, HUD texts, the pause and result windows, saved records and credits.
 * Upgrades and unlocks are seeded through CarN.* and LevelN prefs before ToGarage opens the garage
 * for a track, and tapping up_go then waiting 30 starts the race. Private car fields are read by
 * reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Jobs 14 to 18: racing, played through the example.</summary>
public class RaceJobTests : GameTest
{
	[Fact]
	public void ARaceDrivesKillsShootsBoostsAndBurnsFuel()
	{
		foreach (string up in new[] { "Engine", "Fuel", "Gun", "Nitro" }) PlayerPrefs.SetInt("Car0." + up, 1);
		PlayerPrefs.SetInt("Car0.Wheels", 1);
		ToGarage("select_desert");
		Do("tap up_go", "wait 30");
		Assert.Equal(3, Application.loadedLevel);
		// Level-1 upgrades on Car0 give torque 975, fuel 1300, nitro 1000 and 20 rounds.
		Assert.Equal(975, Car.torque);
		Assert.Equal(1300, Car.fuel);
		Assert.Equal(1000, Car.nitro);
		Assert.Equal("20", Text("gui_ammo"));
		Assert.True(Open("gameplay_butons"));
		Assert.False(Car.blade_obj.activeSelf);
		Do("tilt 0.3", "hold butt_accel 20");
		// A tilt of 0.3 gives a steer of 0.6, read from the car's private steer field.
		Assert.Equal(0.6f, (float)typeof(JCar).GetField("steer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Car), 3);
		Do("tilt 0");
		// By x 125 the car must have made at least three kills worth at least 5 points each.
		DriveTo(125);
		Assert.True(int.Parse(Text("speed_text")) > 30);
		Assert.True(Car.fuel < 1300);
		Assert.NotEqual(Quaternion.Euler(90, 61, 0).eulerAngles, Menu.instance.arrow_1.localRotation.eulerAngles);
		Assert.True(Menu.instance.dist_car.localPosition.x > 8.2f);
		Assert.True(PlayerPrefs.GetInt("ach_1") >= 3);
		Assert.True(Car.scores >= 3 * 5);
		Do("tap butt_fire");
		Assert.Equal("19", Text("gui_ammo"));
		float nitro = Car.nitro;
		Do("hold butt_nitro 15");
		Assert.True(Car.nitro < nitro);
	}

	[Fact]
	public void FinishingCountsResultsSavesTheRecordAndGoesBackToTrackSelectAndTheNextRacePauses()
	{
		PlayerPrefs.SetInt("Car0.Fuel", 3);
		ToGarage("select_desert");
		Do("tap up_go", "wait 30");
		DriveTo(5000);
		Assert.True(WaitFor(() => Menu.instance.button_to_garage.activeSelf));
		// A trailing character is trimmed from the distance text before parsing. Points are half
		// the distance by integer division plus the race score: a distance of 5031 with a score of
		// 40 gives 2515 + 40 = 2555.
		int distance = int.Parse(Text("distance").TrimEnd('米'));
		Assert.True(distance >= 5030);
		int points = distance / 2 + Car.scores;
		Assert.Equal(points.ToString(), Text("complete_points"));
		// The results text joins its lines with a literal backslash followed by n.
		Assert.Equal("关卡完成\\n新纪录\\n新赛道已解锁", Text("level_complete_group"));
		Assert.Equal(points, PlayerPrefs.GetInt("Level3"));
		// The points become the Level3 record and are added to the starting 500 credits, and time
		// stays stopped at timeScale 0 on the results screen.
		Assert.Equal(500 + points, JCar.credits);
		Assert.Equal(0f, Time.timeScale);
		Do("tap day_garage", "wait 10");
		Assert.Equal(2, Application.loadedLevel);
		Assert.True(SoundScript.MenuMusic.isPlaying);
		Assert.False(SoundScript.RaceMusic.isPlaying);
		Assert.True(Open("select_track"));
		Assert.False(Menu.instance.select_tracks_locks[4].activeSelf);
		Do("tap select_desert");
		Assert.Equal(500 + points, PlayerPrefs.GetInt("Coins"));
		// After returning to the track, the next race can still be paused with Escape once
		// driving.
		Do("tap up_go", "wait 30", "hold butt_accel 10", "key Escape");
		Assert.True(Open("pause"));
	}

	[Fact]
	public void PauseStopsTimeAndSoundSwitchesAndResumesOrLeaves()
	{
		ToGarage("select_desert");
		Do("tap up_go", "wait 30", "hold butt_accel 10", "key Escape");
		Assert.True(Open("pause"));
		Assert.Equal(0f, Time.timeScale);
		// Pausing also mutes everything by setting AudioListener.volume to 0.
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("音效 开", Text("p_text_sound"));
		Do("tap p_sound", "tap p_music");
		Assert.Equal("音效 关", Text("p_text_sound"));
		Assert.Equal("音乐 关", Text("p_text_music"));
		Do("tap p_continue");
		Assert.False(Open("pause"));
		Assert.Equal(1f, Time.timeScale);
		Do("tap butt_pause");
		Assert.True(Open("pause"));
		// p_exit returns to the garage scene, level 2, with the upgrades open.
		Do("tap p_exit", "wait 5");
		Assert.Equal(2, Application.loadedLevel);
		Assert.True(Open("upgrades"));
	}

	[Fact]
	public void TheTutorialStopsForEachPromptUntilItsInputAndPaysTen()
	{
		StartToMenu();
		Do("tap daily_ok", "tap main_start", "tap select_tutorial", "wait 30");
		Assert.Equal(0, Menu.current_car_id);
		Assert.Equal(2, JCar.engine_lvl);
		Assert.Equal("按住油门键加速前进", Text("hint_tutorial(Clone)"));
		string[] inputs = { "tap butt_fire", "hold butt_nitro 10", "tilt 0.5", "tap butt_accel" };
		// Each of steps 2 to 5 needs accelerating until the car reaches that step. The prompt then
		// stops time behind tutorial_bg until its input comes, with inputs[step - 2] pairing each
		// step to its input; for example, step 3 pairs with holding nitro.
		for (int step = 2; step <= 5; step++) {
			// Each step gets at most 40 holds, so a step that never arrives fails at the asserts
			// instead of looping forever.
			for (int i = 0; i < 40 && Car.current_tutorial_step < step; i++) Do("hold butt_accel 10");
			Do("wait 40");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Open("tutorial_bg"));
			Assert.Equal(Menu.instance.DoTranslate("TUTORIAL_" + step), Text("hint_tutorial(Clone)"));
			Do(inputs[step - 2], "tilt 0");
			Assert.Equal(1f, Time.timeScale);
		}
		// The tutorial ends by running out of fuel before x 5000 and pays 10, so credits are 500 +
		// 10 = 510 and Level2 is 10.
		for (int i = 0; i < 400 && !Menu.instance.complete.activeSelf; i++) Do("hold butt_accel 10");
		Assert.Equal(0f, Car.fuel);
		Assert.True(Menu.instance_car.transform.position.x < 5000);
		Assert.Equal("教程完成", Text("level_complete_group"));
		Assert.Equal(10, PlayerPrefs.GetInt("Level2"));
		Assert.Equal(510, JCar.credits);
	}

	[Fact]
	public void TheFinalTrackEndsInTheWaterOnTheShipWithTheFinalTextThenResultsAndFreeRide()
	{
		PlayerPrefs.SetInt("Level5", 2900);
		PlayerPrefs.SetInt("Car3.Bought", 1);
		PlayerPrefs.SetInt("Car3.Fuel", 3);
		ToGarage("select_final");
		Do("tap up_go", "wait 30");
		Assert.True(GameObject.Find("bus").rigidbody.IsSleeping());
		DriveTo(430);
		Assert.True(WaitFor(() => SoundScript.Water.isPlaying));
		Assert.True(WaitFor(() => Menu.instance.final_window.activeSelf));
		// The car ends up parented to ship_01, and the ship then moves toward negative z while
		// free ride begins.
		Assert.Equal("ship_01", Menu.instance_car.transform.parent.name);
		Transform ship = GameObject.Find("ship_01").transform;
		Assert.NotNull(ship.GetComponent<Ship>());
		float z = ship.position.z;
		Assert.NotNull(GameObject.Find("finish_zombies(Clone)"));
		Assert.StartsWith("你逃离了僵尸之地", Text("tr_final_text"));
		Assert.True(WaitFor(() => Menu.isFreeRide));
		Assert.True(ship.position.z < z);
		// Results stay hidden until f_exit is tapped on the final window.
		Assert.False(Open("complete"));
		Do("tap f_exit");
		Assert.True(Open("complete"));
		Assert.Contains("自由驾驶已开启", Text("level_complete_group"));
		Assert.True(PlayerPrefs.GetInt("Level6") > 0);
	}
}
