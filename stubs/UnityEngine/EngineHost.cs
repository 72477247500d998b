// Stand-in for the Unity engine: the host-facing side of the player. Not Unity API: the example
// (and the tests through it) register scene builders, start the player, step frames, set input
// and read what is on screen through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Real time one frame takes.</summary>
		public const float FrameSeconds = 1f / 30f;
		public static TextWriter Output = Console.Out;
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;
		static float fixedAccumulator;
		static GameObject pointerTarget;

		public static void RegisterScene(int index, string name, Action build)
		{
			Scene.builders[index] = new KeyValuePair<string, Action>(name, build);
		}

		internal static int SceneIndex(string name)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, Action>> b in Scene.builders) if (b.Value.Key == name) return b.Key;
			throw new Exception("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
		}

		/// <summary>Loads the first scene, as the player does when it starts.</summary>
		public static void Start()
		{
			Scene.pendingLevel = 0;
			Scene.LoadPending();
		}

		/// <summary>Clears everything a new process would not have: objects, time, input, prefs.</summary>
		public static void Reset()
		{
			Scene.Reset();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			AudioListener.volume = 1;
			Screen.width = 1280;
			Screen.height = 800;
			Random.rng = new System.Random(1);
			Physics.Reset();
			Errors.Clear();
			QuitRequested = false;
			fixedAccumulator = 0;
			pointerTarget = null;
		}

		/// <summary>Makes an object (and its children) an asset: out of the scene, woken only in copies.</summary>
		public static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			Scene.objects.Remove(go);
			foreach (Transform ch in go.transform.children) MakeAsset(ch.gameObject);
		}

		public static IEnumerable<GameObject> SceneObjects { get { return Scene.objects.Where(o => !o.destroyed).ToArray(); } }

		public static void SetTouches(params Touch[] touches) { Input.touchList = touches; }
		public static void SetKey(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
		public static void SetAcceleration(Vector3 value) { Input.accel = value; }
		public static IDictionary<string, object> Prefs { get { return new SortedDictionary<string, object>(PlayerPrefs.values, StringComparer.Ordinal); } }

		public static void Step(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		/// <summary>One frame: Start, Update, fixed steps with physics, LateUpdate, coroutines, end of frame.</summary>
		public static void Step()
		{
			Time.Advance(FrameSeconds);
			PointerEvents();
			foreach (MonoBehaviour mb in Scene.scripts.ToArray()) {
				if (!Scene.Live(mb)) continue;
				if (!mb.started) {
					mb.started = true;
					Scene.Invoke(mb, "Start");
					if (!Scene.Live(mb)) continue;
				}
				Scene.Invoke(mb, "Update");
			}
			fixedAccumulator += Time.deltaTime;
			for (int n = 0; Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime && n < 20; n++) {
				fixedAccumulator -= Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in Scene.scripts.ToArray()) if (Scene.Live(mb) && mb.started) Scene.Invoke(mb, "FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			if (fixedAccumulator > Time.fixedDeltaTime) fixedAccumulator = 0;
			foreach (MonoBehaviour mb in Scene.scripts.ToArray()) if (Scene.Live(mb) && mb.started) Scene.Invoke(mb, "LateUpdate");
			Scene.RunCoroutines(false);
			Renderer.CheckVisibility();
			Scene.RunCoroutines(true);
			Scene.FlushDestroyed();
			if (Scene.pendingLevel >= 0) {
				Scene.LoadPending();
				Scene.FlushDestroyed();
			}
			Input.EndFrame();
		}

		// OnMouseDown and OnMouseUpAsButton for the collider under the first touch.
		static void PointerEvents()
		{
			if (Input.touchCount == 0) return;
			Touch t = Input.GetTouch(0);
			bool down = t.phase == TouchPhase.Began, up = t.phase == TouchPhase.Ended;
			Vector3 pos = t.position;
			if (!down && !up) return;
			GameObject hit = null;
			foreach (Camera cam in Camera.allCameras) {
				RaycastHit h;
				if (Physics.Raycast(cam.ScreenPointToRay(pos), out h, cam.farClipPlane, ~(1 << 2))) { hit = h.collider.gameObject; break; }
			}
			if (down) {
				pointerTarget = hit;
				if (hit != null) hit.SendMessage("OnMouseDown");
			} else if (pointerTarget != null) {
				GameObject target = pointerTarget;
				pointerTarget = null;
				if (target) {
					target.SendMessage("OnMouseUp");
					if (hit == target) target.SendMessage("OnMouseUpAsButton");
				}
			}
		}
	}
}
