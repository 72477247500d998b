// The tracks, scenes 3 to 6, each built from a short table: what stands where along x.
using System;
using UnityEngine;

public static partial class Scenes
{
	public const int GROUND_LAYER = 10;

	// kind@x; zombies are z1, z2, z3 (their model names). The tutorial's car runs out of fuel
	// well before the desert's finish.
	static readonly string[] TrackTables = {
		"z1@40 box@70 z2@80 sign@90 z3@120 hazard@130 z1@150 barrel@155 z2@180 crow@190 birds@200 jump@230 z1@1200 z3@2500 doors@5015 pre_finish@5000 finish@5030",
		"z1@40 z2@70 crow@90 box@110 breaker@140 z3@160 hazard@190 doorsforest@220 z1@250 z2@300 crow@340 z3@380 pre_finish@470 finish@500",
		"z2@40 z1@70 box@100 bridge@140 z3@170 barrel@200 crow@240 z1@280 hazard@320 z2@360 doors@485 pre_finish@470 finish@500",
		"z1@40 z3@70 crow@100 bus@150 z2@180 hazard@220 z1@260 box@300 z3@350 pre_finish@420 finish@440 water@445 ship@452",
	};

	/// <summary>
	/// Track i becomes scene 3 + i. Each lambda captures its own copy of table; capturing the loop
	/// variable i instead would leave every lambda with its final value 4, past the end of
	/// TrackTables.
	/// </summary>
	static void RegisterTracks()
	{
		string[] names = { "desert", "forest", "city", "final" };
		for (int i = 0; i < TrackTables.Length; i++) {
			string table = TrackTables[i];
			EngineHost.RegisterScene(3 + i, names[i], () => BuildTrack(table));
		}
	}

	static void BuildTrack(string table)
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(Renderer));
		cam.tag = "MainCamera";
		// The track camera starts ten units behind the track's z 0 line, 1.5 up.
		cam.transform.position = new Vector3(0, 1.5f, -10);
		cam.AddComponent<bgscroll>();
		float length = 0;
		// Track length is the largest x in the table, whatever the order. In the desert,
		// finish@5030 beats doors@5015, so the length is 5030; the final track's is 452, from
		// ship@452.
		foreach (string item in table.Split(' ')) length = Math.Max(length, float.Parse(item.Split('@')[1]));
		// The ground is centred at half the length and is 100 longer, so it runs from 50 before 0
		// to 50 past the end (desert: centre 2515, width 5130, from -50 to 5080). Its top face is
		// at y 0.
		Prop("ground", GROUND_LAYER, new Vector3(length / 2, -0.5f, 0), new Vector3(length + 100, 1, 4), false);
		foreach (string item in table.Split(' ')) {
			string[] p = item.Split('@');
			// This is this file's two-argument Place, not the menu's Place(string).
			Place(p[0], float.Parse(p[1]));
		}
	}

	static GameObject Prop(string name, int layer, Vector3 at, Vector3 size, bool trigger)
	{
		// Every prop gets a box collider and a renderer. The size goes into localScale, and
		// trigger decides whether the collider blocks or only detects.
		GameObject go = new GameObject(name, typeof(BoxCollider), typeof(Renderer));
		go.layer = layer;
		go.transform.position = at;
		go.transform.localScale = size;
		go.collider.isTrigger = trigger;
		return go;
	}

	static void Place(string kind, float x)
	{
		// An unknown kind matches no case and builds nothing.
		switch (kind) {
		case "z1": case "z2": case "z3":
			// Centre y 0.9 with height 1.8 puts the zombie's feet at y 0, on top of the ground.
			GameObject z = Prop(kind == "z1" ? "zombie1_low_b" : kind == "z2" ? "zombie2_low_b" : "zombie3", ZOMBIE_LAYER, new Vector3(x, 0.9f, 0), new Vector3(0.8f, 1.8f, 1), true);
			// Rotated -90 about y, so its local +z faces world -x, toward the car, which faces +x.
			z.transform.rotation = Quaternion.Euler(0, -90, 0);
			z.AddComponent<Animation>().clip = "Take 001";
			// The zombie's collider and Zombie script both start disabled, as do the barrel's
			// collider and script below.
			z.collider.enabled = false;
			Zombie zs = z.AddComponent<Zombie>();
			zs.ztr = z.transform;
			zs.height = 0.9f;
			zs.enabled = false;
			break;
		case "crow": Prop("crow", 21, new Vector3(x, 1.2f, 0), new Vector3(0.6f, 0.6f, 1), true); break;
		case "birds": Prop("birds_trigger", 23, new Vector3(x, 1, 0), new Vector3(1, 4, 4), true); break;
		case "box": Prop("box", 16, new Vector3(x, 0.5f, 0), Vector3.one, true); break;
		case "hazard": Prop("hazard", HAZARD_LAYER, new Vector3(x, 0.5f, 0), new Vector3(0.8f, 1, 1), true); break;
		case "sign": Prop("sign", 19, new Vector3(x, 1, 0), new Vector3(0.3f, 2, 1), false); break;
		case "breaker": Prop("wheel_breaker", 30, new Vector3(x, 0.3f, 0), new Vector3(1, 0.6f, 4), true); break;
		case "pre_finish": Prop("pre_finish", 0, new Vector3(x, 1, 0), new Vector3(1, 4, 4), true); break;
		case "finish": Prop("finish", 0, new Vector3(x, 1, 0), new Vector3(1, 4, 4), true); break;
		// Water is the only prop with FinishTrigger; on the final track it stands 5 past the
		// finish.
		case "water": Prop("water", 4, new Vector3(x, 0, 0), new Vector3(10, 1, 4), true).AddComponent<FinishTrigger>(); break;
		case "ship": Prop("ship_01", 0, new Vector3(x, 0.5f, 3), new Vector3(6, 1, 2), false); break;
		case "barrel":
			GameObject b = Prop("barrel", 25, new Vector3(x, 0.5f, 0), new Vector3(0.6f, 1, 0.6f), false);
			b.AddComponent<Rigidbody>();
			b.collider.enabled = false;
			barrel bs = b.AddComponent<barrel>();
			bs.isMoveBarrel = true;
			bs.enabled = false;
			break;
		case "bus":
			GameObject bus = Prop("bus", 22, new Vector3(x, 1.5f, 0), new Vector3(8, 3, 3), false);
			bus.AddComponent<Rigidbody>();
			// bus_go has the bus's size and sits 8 further along x, so the two meet end to end:
			// the bus spans x-4 to x+4, and bus_go spans x+4 to x+12.
			bus.AddComponent<bus>().bus_go = Prop("bus_go", 22, new Vector3(x + 8, 1.5f, 0), new Vector3(8, 3, 3), false);
			break;
		case "bridge":
			GameObject bridge = Prop("bridge", 29, new Vector3(x, 0.5f, 0), new Vector3(1, 1, 4), true);
			Bridge br = bridge.AddComponent<Bridge>();
			br.rigs = new Rigidbody[3];
			// Three planks at local x 1, 2 and 3 under the bridge, each with a rigidbody.
			for (int i = 0; i < 3; i++) br.rigs[i] = Wiring.Make("plank" + i, bridge.transform, new Vector3(i + 1, 0, 0), typeof(Rigidbody)).rigidbody;
			break;
		case "jump":
			GameObject j = new GameObject("jump");
			j.transform.position = new Vector3(x, 0, 0);
			jump js = j.AddComponent<jump>();
			// The jump root has no collider; its two parts sit 1 to each side of x and 0.2 up.
			js.part_1 = Wiring.Make("jump_part_1", j.transform, new Vector3(-1, 0.2f, 0), typeof(Rigidbody)).rigidbody;
			js.part_2 = Wiring.Make("jump_part_2", j.transform, new Vector3(1, 0.2f, 0), typeof(Rigidbody)).rigidbody;
			break;
		case "doorsforest":
			GameObject d = Prop("doors_forest", 27, new Vector3(x, 1.5f, 0), new Vector3(0.4f, 3, 3), false);
			d.AddComponent<Rigidbody>();
			d.AddComponent<DoorsForest>();
			break;
		case "doors":
			// Two doors, 1.5 to either side of the track line in z, each with an animation clip
			// named after its side and no collider.
			foreach (string side in new[] { "door_left", "door_right" }) {
				GameObject door = new GameObject(side, typeof(Animation), typeof(Renderer));
				door.transform.position = new Vector3(x, 2, side == "door_left" ? -1.5f : 1.5f);
				door.animation.clip = side;
			}
			break;
		}
	}
}
