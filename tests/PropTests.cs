/*
 * Checks the props placed on the desert and forest tracks once a race starts. Zombies stay
 * disabled until the car comes near, a barrel kills a zombie and pays for it, and doors and jump
 * parts begin with sleeping rigidbodies. The car reaches each prop by having its position set
 * directly.
 */
using UnityEngine;
using Xunit;

/// <summary>Job 31: the track props where the example's tracks place them.</summary>
public class PropTests : GameTest
{
	[Fact]
	public void ZombiesWalkOnceSeenAndARollingBarrelKillsOne()
	{
		ToGarage("select_desert");
		Do("tap up_go", "wait 30");
		Zombie zombie = GameObject.Find("zombie1_low_b").GetComponent<Zombie>();
		Assert.False(zombie.enabled || zombie.collider.enabled);
		Assert.True(GameObject.Find("jump").GetComponent<jump>().part_1.IsSleeping());
		// Placing the car at x 33 enables the zombie. Over two equal waits it moves the same step
		// toward negative x at height 0.9.
		Menu.instance_car.transform.position = new Vector3(33, 0.55f, 0);
		Do("wait 1");
		Assert.True(zombie.enabled && zombie.collider.enabled);
		Assert.Equal("Take 001", zombie.animation.playing);
		Vector3 at = zombie.transform.position;
		Do("wait 10");
		Vector3 step = zombie.transform.position - at;
		Do("wait 10");
		Vector3 next = zombie.transform.position - at - step;
		Assert.True(step.x < -0.05f);
		Assert.Equal(step.x, next.x, 3);
		Assert.Equal(0.9f, zombie.transform.position.y, 3);
		Assert.Equal(at.z, zombie.transform.position.z, 3);

		Menu.instance_car.transform.position = new Vector3(147, 0.55f, 0);
		Menu.instance_car.rigidbody.velocity = Vector3.zero;
		Do("wait 2");
		GameObject barrel = GameObject.Find("barrel");
		Assert.True(barrel.collider.enabled);
		int scores = Car.scores, kills = PlayerPrefs.GetInt("ach_1");
		// A slope would have set it rolling; the flat stand-in track gives it the push instead.
		barrel.rigidbody.velocity = new Vector3(-5, 0, 0);
		// The barrel must be gone within 60 steps, paying 20 points and one kill.
		Assert.True(WaitFor(() => !barrel, 60));
		Assert.Equal(scores + 20, Car.scores);
		Assert.Equal(kills + 1, PlayerPrefs.GetInt("ach_1"));
		Assert.NotNull(GameObject.Find("explosion(Clone)"));
	}

	[Fact]
	public void ForestDoorsSleepAtTheStart()
	{
		PlayerPrefs.SetInt("Level3", 100);
		PlayerPrefs.SetInt("Car1.Bought", 1);
		ToGarage("select_forest");
		Do("tap up_go", "wait 30");
		Assert.True(GameObject.Find("doors_forest").rigidbody.IsSleeping());
	}
}
