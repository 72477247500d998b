// The menu's prefabs: assets the menu keeps and copies into the garage and the tracks.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// These layer numbers are shared with Tracks.cs, where zombies go on ZOMBIE_LAYER and hazards
	/// on HAZARD_LAYER. The car's fire mask below is built from those two constants.
	/// </summary>
	public const int CAR_LAYER = 9;
	public const int ZOMBIE_LAYER = 13;
	public const int HAZARD_LAYER = 15;

	/// <summary>
	/// Fills the Menu's prefab fields; BuildMenu calls it after MenuValues and before the layout is
	/// placed. The five cars built here line up with the five entries of cars_price, car_names,
	/// mnozh_shop and car_billing_indexs in MenuValues.
	/// </summary>
	static void MenuPrefabs(Menu m)
	{
		GameObject sounds = Wiring.Asset("sounds");
		// The resolver ignores the name it is given, so every transform the sound script asks for
		// is the sounds object itself.
		Wiring.Wire(sounds.AddComponent<SoundScript>(), n => sounds.transform);
		m.sounds = sounds;
		m.projector = Wiring.Asset("car_shadow", typeof(Projector), typeof(ProjectorFollow));
		m.prefab_garage = Wiring.Asset("garage");
		m.prefab_blood = Effect("blood");
		m.prefabs_expl = Effect("explosion");
		m.prefabs_box = Wiring.Asset("box_pieces", typeof(Renderer));
		m.prefabs_zombie_parts1 = Wiring.Asset("zombie1_parts", typeof(Renderer));
		m.prefabs_zombie_parts2 = Wiring.Asset("zombie2_parts", typeof(Renderer));
		m.prefabs_zombie_parts3 = Wiring.Asset("zombie3_parts", typeof(Renderer));
		m.birds_prefab = Wiring.Asset("birds", typeof(Renderer));
		m.finish_zombies = Wiring.Asset("finish_zombies", typeof(Renderer));
		m.prefab_hints_tutorial = Hint("hint_tutorial", false);
		// The three in-race hints are built through Effect, so they play once and remove
		// themselves. The tutorial hint passes false and gets only a renderer.
		m.prefab_hints = new[] { Hint("hint_kill", true), Hint("hint_flip", true), Hint("hint_event", true) };
		m.prefab_cars = new GameObject[5];
		// Ids 0 to 4 give the assets car0 to car4.
		for (int i = 0; i < 5; i++) m.prefab_cars[i] = Car(i);
	}

	// A sprite sheet that plays once and removes itself.
	static GameObject Effect(string name)
	{
		GameObject go = Wiring.Asset(name, typeof(MeshFilter), typeof(Renderer));
		SpriteSheetAnimation a = go.AddComponent<SpriteSheetAnimation>();
		// A 256 by 256 sheet cut into 4 by 4 tiles gives 16 frames of 64 by 64 pixels; the texture
		// takes the effect's name.
		a.sequence = new Texture2D(256, 256) { name = name };
		a.xTiles = 4;
		a.yTiles = 4;
		a.loopAnimation = false;
		a.autodestruct = true;
		return go;
	}

	static GameObject Hint(string name, bool fades)
	{
		GameObject go = fades ? Effect(name) : Wiring.Asset(name, typeof(Renderer));
		go.AddComponent<TextMesh>();
		// MenuCameraPosition (0, 100, -10) plus (0, 2, 9) puts every hint at (0, 102, -1), one
		// unit nearer the camera than the button grid at z 0.
		go.transform.position = MenuCameraPosition + new Vector3(0, 2, 9);
		return go;
	}

	// A car: body, collider, four wheels, effects and the JCar script, facing +x on the track.
	static GameObject Car(int id)
	{
		GameObject car = Wiring.Asset("car" + id, typeof(Rigidbody), typeof(AudioSource));
		car.tag = "Player";
		car.layer = CAR_LAYER;
		// The car is raised to y 0.55 and turned 90 degrees about y. Its local +z, where the front
		// wheels sit at z 1.1, then points along world +x, the axis along which the track tables
		// count distance.
		car.transform.position = new Vector3(0, 0.55f, 0);
		car.transform.rotation = Quaternion.Euler(0, 90, 0);
		car.rigidbody.mass = 1000;
		car.audio.clip = new AudioClip { name = "engine" };
		car.audio.loop = true;
		JCar j = car.AddComponent<JCar>();
		j.wheelFR = Part(car, "wheelFR", new Vector3(0.5f, -0.3f, 1.1f));
		j.wheelFL = Part(car, "wheelFL", new Vector3(-0.5f, -0.3f, 1.1f));
		j.wheelBR = Part(car, "wheelBR", new Vector3(0.5f, -0.3f, -1.1f));
		j.wheelBL = Part(car, "wheelBL", new Vector3(-0.5f, -0.3f, -1.1f));
		j.car_renderer = Part(car, "body", Vector3.zero).gameObject.AddComponent<Renderer>();
		j.car_collider = Part(car, "car_collider", new Vector3(0, 0.2f, 0)).gameObject;
		j.car_collider.AddComponent<BoxCollider>().size = new Vector3(3, 0.8f, 1);
		// Bits 13, 15 and 26: 8192 + 32768 + 67108864 = 67141632.
		j.raycastLayers_fire = (1 << ZOMBIE_LAYER) | (1 << HAZARD_LAYER) | (1 << 26);
		j._y = 1;
		j._z = -10;
		Wiring.Wire(j, n => car.transform);
		// Only direct children are visited, so this must come after the Part calls. It puts
		// wheels, body and collider on CAR_LAYER; anything nested deeper keeps its own layer.
		foreach (Transform t in car.transform) t.gameObject.layer = CAR_LAYER;
		EngineHost.MakeAsset(car);
		return car;
	}

	static Transform Part(GameObject car, string name, Vector3 at)
	{
		return Wiring.Make(name, car.transform, at).transform;
	}

	static void BuildGarage()
	{
		GameObject pivot = new GameObject("garage_pivot");
		pivot.AddComponent<CameraGarage>();
		// Tagged MainCamera, so Camera.main finds it in the garage. Program's Find uses
		// Camera.main whenever Menu.instance is null.
		GameObject cam = Wiring.Make("Main Camera", pivot.transform, new Vector3(0, 2, -8), typeof(Camera));
		cam.tag = "MainCamera";
		Wiring.Make("barn_fan", null, new Vector3(3, 4, 5), typeof(Renderer)).AddComponent<RotateBarn>();
	}
}
