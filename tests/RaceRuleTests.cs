/*
 * Drives whole races through the shared GameTest host and checks the rules a run follows: pay and
 * records when a run ends, the ways a run can end, hits and score bonuses, gunfire, fuel and nitro
 * use, flips and the motor. Each test starts a race with Race or ToGarage and then reaches into
 * the car either through the game's own messages (SendMessage with triggers or collisions built by
 * Thing) or by reflection through Call and Private. Tests that use NewProcess start over from a
 * fresh process before their second part.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules a race rests on: results and pay, the ends of a run, bonuses, fire, drains, flips, the motor.</summary>
public class RaceRuleTests : GameTest
{
	/// <summary>
	/// Loads the chosen track's garage, taps go and lets 30 frames pass so the car exists before a
	/// test touches Car or Menu.instance_car.
	/// </summary>
	void Race(string track = "select_desert")
	{
		ToGarage(track);
		Do("tap up_go", "wait 30");
	}

	/// <summary>
	/// Invokes an instance method by name whether or not it is public. A missing name makes
	/// GetMethod return null, so Invoke throws NullReferenceException, and overloads sharing the
	/// name throw AmbiguousMatchException.
	/// </summary>
	static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
	}

	/// <summary>
	/// Reads a non-public instance field by reflection. The cast throws InvalidCastException if the
	/// field does not hold a T.
	/// </summary>
	static T Private<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
	}

	/// <summary>
	/// Builds a bare collider for hit tests. Layer 22 stays solid and every other layer becomes a
	/// trigger, so OnTriggerEnter tests use the other layers.
	/// </summary>
	static Collider Thing(string name, int layer, Vector3 at)
	{
		GameObject go = new GameObject(name, typeof(BoxCollider), typeof(Renderer));
		go.layer = layer;
		go.transform.position = at;
		go.collider.isTrigger = layer != 22;
		return go.collider;
	}

	/// <summary>
	/// False while no hint exists, so WaitFor can poll this until the hint text appears.
	/// </summary>
	static bool Hint(string text)
	{
		GameObject hint = GameObject.Find("hint_event(Clone)");
		return hint != null && hint.GetComponent<TextMesh>().text == text;
	}

	/// <summary>
	/// Puts the car at height 0.55 at the given x and zeroes its velocity, so it starts at rest.
	/// </summary>
	void Place(float x)
	{
		Menu.instance_car.transform.position = new Vector3(x, 0.55f, 0);
		Menu.instance_car.rigidbody.velocity = Vector3.zero;
	}

	[Fact]
	public void ResultsPayForRecordsAndEndedRunsAndKeepTheCap()
	{
		Race();
		Place(200);
		Car.scores = 50;
		// The false argument leaves the Level3 record untouched, which the next assert checks.
		Call(Car, "FinishVoid", false);
		Assert.Equal(650, JCar.credits);
		Assert.Equal(0, PlayerPrefs.GetInt("Level3"));
		Assert.True(Menu.instance.complete.activeSelf);
		Call(Car, "FinishVoid", true);
		Assert.Equal(150, PlayerPrefs.GetInt("Level3"));
		Assert.Equal(800, JCar.credits);
		Assert.True(Menu.isOpenNewTrack);
		Call(Car, "FinishVoid", false);
		Assert.Equal(800, JCar.credits);
		Assert.Equal("\n没有新纪录", Menu.instance.level_complete_group.text);
		Car.scores = 100;
		Call(Car, "FinishVoid", true);
		Assert.Equal(200, PlayerPrefs.GetInt("Level3"));
		Assert.Equal(800 + 200 - 150 + 500, JCar.credits);
		Car.scores = 0;
		Call(Car, "FinishVoid", true);
		Assert.Equal("关卡完成\n没有新纪录", Menu.instance.level_complete_group.text);
		Assert.Equal(1350 + 100, JCar.credits);
		Menu.max_coins = 1400;
		Call(Car, "FinishVoid", true);
		Assert.Equal(1400, JCar.credits);
	}

	[Fact]
	public void NoFuelAtRestEndsTheRun()
	{
		Race();
		Do("hold butt_accel 10");
		Car.fuel = 0;
		Assert.True(WaitFor(() => Hint("燃料耗尽")));
		Assert.True(Menu.instance.lamp.enabled);
		Assert.True(WaitFor(() => Menu.instance.complete.activeSelf));
	}

	[Fact]
	public void AStuckCarEndsTheRunAsTooSlow()
	{
		Race();
		Place(30);
		// The car is parked at x = 30 with no speed, so up to 200 frames are allowed for the
		// too-slow hint to fire.
		Assert.True(WaitFor(() => Hint("太慢了"), 200));
		Assert.True(WaitFor(() => Menu.instance.complete.activeSelf));
	}

	[Fact]
	public void AFallEndsTheRun()
	{
		Race();
		// y = -31 counts as a fall, so the run ends with no hint asserted.
		Menu.instance_car.transform.position = new Vector3(50, -31, 0);
		Assert.True(WaitFor(() => Menu.instance.complete.activeSelf));
	}

	[Fact]
	public void TheSawBreaksBoxesAndHazardsAtSpeedAndWithoutItTheyPushBack()
	{
		// The saw has to be bought before Race, because the car reads its upgrades when it spawns.
		PlayerPrefs.SetInt("Car0.Saw", 1);
		Race();
		Assert.True(Car.blade_obj.activeSelf);
		Rigidbody body = Menu.instance_car.rigidbody;
		body.velocity = new Vector3(15, 0, 0);
		Collider box = Thing("box", 16, new Vector3(3, 1, 0));
		Collider hazard = Thing("hazard", 15, new Vector3(3, 1, 0));
		Car.SendMessage("OnTriggerEnter", box);
		Car.SendMessage("OnTriggerEnter", hazard);
		Do("wait 1");
		// A destroyed UnityEngine.Object converts to false, so this checks that both the box and
		// the hazard are gone.
		Assert.False(box || hazard);
		Assert.NotNull(GameObject.Find("box_pieces(Clone)"));

		// A fresh process has no saw. At the same speed the box takes 2.5 off x velocity and
		// survives.
		NewProcess();
		Race();
		body = Menu.instance_car.rigidbody;
		body.velocity = new Vector3(15, 0, 0);
		box = Thing("box", 16, new Vector3(3, 1, 0));
		Car.SendMessage("OnTriggerEnter", box);
		Assert.Equal(15 - 2.5f, body.velocity.x, 3);
		Do("wait 1");
		Assert.True(box);
	}

	[Fact]
	public void ReachingAnAchievementShowsItsPopupForTwoSeconds()
	{
		// At 49 the next zombie brings ach_1 to 50, which is enough to show its popup.
		PlayerPrefs.SetInt("ach_1", 49);
		Race();
		Transform popup = Menu.instance.achievements_mat[1].transform;
		Car.SendMessage("OnTriggerEnter", Thing("zombie1_low_b", 13, new Vector3(3, 1, 0)));
		Assert.True(JCar.isShowAchive);
		// While the popup shows it has no parent. Once isShowAchive clears it is parked under
		// achievements_left_center and its status is set.
		Assert.Null(popup.parent);
		Assert.True(WaitFor(() => !JCar.isShowAchive, 200));
		Assert.Same(Menu.instance.achievements_left_center, popup.parent);
		Assert.True(Menu.instance.achievements_status[1]);
	}

	[Fact]
	public void ObstaclesEndTheRunOfACarTooWeakForThem()
	{
		// These records unlock the later tracks. Each part then drives a car the obstacle rejects
		// and expects the result text to name the car it needs.
		PlayerPrefs.SetInt("Level3", 100);
		PlayerPrefs.SetInt("Level4", 100);
		PlayerPrefs.SetInt("Level5", 100);
		ToGarage("select_forest");
		Do("tap up_prev_car", "tap up_go", "wait 30");
		DriveTo(145);
		Assert.True(WaitFor(() => Menu.instance.complete.activeSelf));
		Assert.Equal("需要更好的车\n才能通过这里\n越野车", Menu.instance.level_complete_group.text);
		// After the crash the front right wheel carries its own rigidbody.
		Assert.NotNull(Car.wheelFR.rigidbody);

		NewProcess();
		PlayerPrefs.SetInt("Level4", 100);
		PlayerPrefs.SetInt("Car1.Bought", 1);
		ToGarage("select_bagdad");
		Do("tap up_prev_car", "tap up_go", "wait 30");
		Bridge bridge = GameObject.Find("bridge").GetComponent<Bridge>();
		// The bridge body sleeps until the car reaches it, and the car wakes it on the way to x =
		// 145.
		Assert.True(bridge.rigs[0].IsSleeping());
		DriveTo(145);
		Assert.False(bridge.rigs[0].IsSleeping());
		Assert.True(WaitFor(() => Menu.instance.complete.activeSelf));
		Assert.Equal("需要更好的车\n才能通过这里\n收割机", Menu.instance.level_complete_group.text);

		NewProcess();
		PlayerPrefs.SetInt("Level5", 100);
		PlayerPrefs.SetInt("Car3.Bought", 1);
		ToGarage("select_final");
		Do("tap up_go", "wait 30");
		// A bare Collision aimed at the bus, with one empty contact, is enough to reach
		// OnCollisionEnter.
		Collision hit = new Collision { collider = GameObject.Find("bus").collider, contacts = new ContactPoint[1] };
		Car.SendMessage("OnCollisionEnter", hit);
		// With the current car the field stays -1. Switching current_car_id to 1 makes the same
		// hit set it to 3.
		Assert.Equal(-1, Private<int>(Car, "isNeedBetterCar"));
		Menu.current_car_id = 1;
		Car.SendMessage("OnCollisionEnter", hit);
		Assert.Equal(3, Private<int>(Car, "isNeedBetterCar"));
	}

	[Fact]
	public void ZombiesScoreMoreForSpeedAndAirAndCrowsGiveTheirBonus()
	{
		// Score steps: zombie1_low_b gives 5 and zombie3 gives 12 (17). At speed 25 zombie2_low_b
		// gives a 15 point bonus (32). Airborne at y = 3, zombie1_low_b gives a 25 point bonus
		// (57). A crow on layer 21 adds 80 (137).
		Race();
		Car.SendMessage("OnTriggerEnter", Thing("zombie1_low_b", 13, new Vector3(3, 1, 0)));
		Assert.Equal(5, Car.scores);
		Car.SendMessage("OnTriggerEnter", Thing("zombie3", 13, new Vector3(3, 1, 0)));
		Assert.Equal(17, Car.scores);
		Menu.instance_car.rigidbody.velocity = new Vector3(25, 0, 0);
		Car.SendMessage("OnTriggerEnter", Thing("zombie2_low_b", 13, new Vector3(3, 1, 0)));
		Menu.instance_car.rigidbody.velocity = Vector3.zero;
		Assert.Equal(17 + 15, Car.scores);
		Assert.Equal("血溅奖励 15 分", Text("hint_kill(Clone)"));
		Do("wait 60");
		Menu.instance_car.transform.position = new Vector3(0, 3, 0);
		Car.SendMessage("OnTriggerEnter", Thing("zombie1_low_b", 13, new Vector3(3, 3, 0)));
		Assert.Equal(32 + 25, Car.scores);
		Assert.Equal("空中奖励 25 分", Text("hint_kill(Clone)"));
		// Four zombies so far, so ach_1 counts 4.
		Assert.Equal(4, PlayerPrefs.GetInt("ach_1"));
		Car.SendMessage("OnTriggerEnter", Thing("crow", 21, new Vector3(3, 3, 0)));
		Assert.Equal(57 + 80, Car.scores);
		Assert.Equal(1, PlayerPrefs.GetInt("ach_2"));
	}

	[Fact]
	public void FireHitsTheNearestTargetOnItsLayersAndSpendsAmmo()
	{
		PlayerPrefs.SetInt("Car0.Gun", 1);
		Race();
		// The box is nearest at x = 3, yet the first shot destroys the hazard at x = 5. So the
		// box's layer 16 is not among the fire's layers, and the zombie at x = 8 lies behind the
		// hazard.
		Collider zombie = Thing("zombie1_low_b", 13, new Vector3(8, 0.6f, 0));
		Collider hazard = Thing("hazard", 15, new Vector3(5, 0.6f, 0));
		Thing("box", 16, new Vector3(3, 0.6f, 0));
		Do("tap butt_fire", "wait 10");
		Assert.False(hazard);
		Assert.True(zombie);
		Assert.Equal(15, Car.scores);
		// The second shot reaches the zombie: 20 more points (35) and ach_1 counts 1.
		Do("tap butt_fire", "wait 10");
		Assert.False(zombie);
		Assert.Equal(35, Car.scores);
		Assert.Equal(1, PlayerPrefs.GetInt("ach_1"));
		// Hitting a cart_part on layer 26 removes its parent object, cart, and not just the part.
		GameObject cart = new GameObject("cart");
		Collider part = Thing("cart_part", 26, new Vector3(6, 0.6f, 0));
		part.transform.parent = cart.transform;
		// Each shot waits 40 frames first, letting the gun ready itself again between shots.
		Do("wait 40", "tap butt_fire", "wait 10");
		Assert.False(cart);
		// With nothing left to hit the shot shows the miss hint, and the ammo counter reads 16
		// after four shots.
		Do("wait 40", "tap butt_fire");
		Assert.Equal("未命中", Text("hint_kill(Clone)"));
		Assert.Equal("16", Text("gui_ammo"));
	}

	[Fact]
	public void AcceleratingBurnsFuelAndNitroBurnsNitroInstead()
	{
		PlayerPrefs.SetInt("Car0.Nitro", 1);
		Race();
		float fuel = Car.fuel, time = Time.time;
		Do("hold butt_accel 29");
		// Accelerating burns about 70 fuel per second, checked within ±5 over the measured time.
		Assert.InRange(Car.fuel, fuel - 70 * (Time.time - time) - 5, fuel - 70 * (Time.time - time) + 5);
		fuel = Car.fuel;
		time = Time.time;
		// While nitro is held fuel stays unchanged, and nitro drops from 1000 at about 330 per
		// second, within ±25.
		Do("hold butt_nitro 29");
		Assert.Equal(fuel, Car.fuel);
		Assert.InRange(Car.nitro, 1000 - 330 * (Time.time - time) - 25, 1000 - 330 * (Time.time - time) + 25);
	}

	[Fact]
	public void EveryThirdEndOnATrackAsksForAnOffer()
	{
		Race();
		// Each finishPause call counts an end on this track. Nothing is requested after two, the
		// third sends offer index "001" and resets levelCnts[3] to 0.
		Car.StartCoroutine("finishPause", false);
		Car.StartCoroutine("finishPause", false);
		Assert.Null(CmBillingAndroid.Instance.lastIndex);
		Car.StartCoroutine("finishPause", false);
		Assert.Equal("001", CmBillingAndroid.Instance.lastIndex);
		Assert.Equal(0, Menu.instance.levelCnts[3]);
	}

	[Fact]
	public void AFullFlipIsCountedAndBankedOnLanding()
	{
		Race();
		Do("hold butt_accel 30");
		Transform car = Menu.instance_car.transform;
		Quaternion upright = car.rotation;
		// Turns the car 10 degrees at a time about its own right axis, one engine frame per step,
		// through a full 360 so the flip counter sees every angle.
		for (int a = 10; a <= 360; a += 10) {
			car.rotation = Quaternion.AngleAxis(-a, upright * Vector3.right) * upright;
			EngineHost.Step(1);
		}
		Assert.Equal(1, Private<int>(Car, "flips"));
		int scores = Car.scores;
		// Landing banks the flip: 50 points, ach_5 set to 1 and the counter back to 0.
		Do("hold butt_accel 5");
		Assert.Equal(scores + 50, Car.scores);
		Assert.Equal(1, PlayerPrefs.GetInt("ach_5"));
		Assert.Equal(0, Private<int>(Car, "flips"));
	}

	[Fact]
	public void TheMotorDrivesTheFrontPairAndBrakesWithoutFuelOrWhenAskedTo()
	{
		Race();
		JCar.WheelData[] wheels = Private<JCar.WheelData[]>(Car, "wheels");
		Do("wait 5");
		// Throttle 1 gives the front pair, wheels 0 and 1, the same positive torque and leaves
		// wheel 2 without torque.
		Car.HandleMotor(1);
		Assert.True(wheels[0].col.motorTorque > 0);
		Assert.Equal(wheels[0].col.motorTorque, wheels[1].col.motorTorque);
		Assert.Equal(0, wheels[2].col.motorTorque);
		// Throttle -1 drops the motor torque and puts brakeTorque on the wheels, checked on wheels
		// 0 and 3.
		Car.HandleMotor(-1);
		Assert.Equal(0, wheels[0].col.motorTorque);
		Assert.Equal(Car.brakeTorque, wheels[0].col.brakeTorque);
		Assert.Equal(Car.brakeTorque, wheels[3].col.brakeTorque);
		// With no fuel, full throttle gives neither motor torque nor brake torque.
		Car.fuel = 0;
		Car.HandleMotor(1);
		Assert.Equal(0, wheels[0].col.motorTorque);
		Assert.Equal(0, wheels[0].col.brakeTorque);
	}
}
