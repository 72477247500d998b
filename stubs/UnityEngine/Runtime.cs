// Stand-in for the Unity engine: time, input, application, screen, prefs, resources, logging, audio.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 1f / 3f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float real)
		{
			frameCount++;
			realtimeSinceStartup += real;
			deltaTime = Math.Min(real * timeScale, maximumDeltaTime);
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0;
			frameCount = 0;
			timeScale = 1;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.phase = phase;
		}
	}

	public enum KeyCode { Escape, Space, LeftShift }

	public static class Input
	{
		internal static Touch[] touchList = new Touch[0];
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysPrev = new HashSet<KeyCode>();
		internal static Vector3 accel;
		public static bool multiTouchEnabled;

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int i) { return touchList[i]; }
		public static Vector3 acceleration { get { return accel; } }
		// A phone: no mouse and no axes; the pointer is the touch screen.
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		/// <summary>
		/// Unity on a phone turns the first touch into mouse button 0 by default, but here every
		/// mouse call gives false or zero.
		/// </summary>
		public static bool GetMouseButton(int b) { return false; }
		public static bool GetMouseButtonDown(int b) { return false; }
		public static bool GetMouseButtonUp(int b) { return false; }
		public static float GetAxis(string name) { return 0; }
		public static float GetAxisRaw(string name) { return 0; }
		public static bool GetKey(KeyCode k) { return keys.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return keys.Contains(k) && !keysPrev.Contains(k); }
		public static bool anyKey { get { return keys.Count > 0 || touchList.Length > 0; } }

		internal static void EndFrame()
		{
			keysPrev = new HashSet<KeyCode>(keys);
		}
		internal static void Reset()
		{
			touchList = new Touch[0];
			keys.Clear();
			keysPrev.Clear();
			accel = Vector3.zero;
		}
	}

	public enum RuntimePlatform { Android }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Application
	{
		// The game is a device build: always Android, never the editor.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get { return Scene.loadedLevel; } }
		public static void LoadLevel(int index) { Scene.pendingLevel = index; }
		public static void LoadLevel(string name) { Scene.pendingLevel = EngineHost.SceneIndex(name); }
		public static void Quit() { EngineHost.QuitRequested = true; }
		/// <summary>
		/// Only writes the address to the host output, where Unity would hand it to the device's
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.Output.WriteLine("[OpenURL] " + url); }

		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				while (!c.IsNeutralCulture && !c.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
				if (c.Equals(CultureInfo.InvariantCulture)) return SystemLanguage.English;
				SystemLanguage l;
				return Enum.TryParse(c.EnglishName.Split(' ')[0], out l) ? l : SystemLanguage.Unknown;
			}
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 800, while Unity reports the real display size.
		/// </summary>
		public static int width = 1280;
		public static int height = 800;
		public static int sleepTimeout = -2;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept in memory for the process only, while Unity writes PlayerPrefs to device storage.
		/// </summary>
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : def; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : def; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	public class TextAsset : Object
	{
		internal byte[] data;
		public byte[] bytes { get { return data; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
	}

	public static class Resources
	{
		static readonly string[] sounds = { ".wav", ".ogg", ".mp3" };

		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string stem = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir)) {
				if (Path.GetFileNameWithoutExtension(file) != stem) continue;
				if (Array.IndexOf(sounds, Path.GetExtension(file).ToLowerInvariant()) >= 0) {
					// A sound file yields a clip with no audio whose length stays at one second,
					// unlike Unity, which loads the real clip.
					AudioClip clip = new AudioClip();
					clip.name = stem;
					return clip;
				}
				TextAsset t = new TextAsset();
				t.name = stem;
				t.data = File.ReadAllBytes(file);
				return t;
			}
			return null;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Output.WriteLine(message); }
	}

	public class WWW
	{
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}

	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool playOnAwake = true;
		bool playing;
		float endTime;

		public bool isPlaying
		{
			get
			{
				// No sound is output here; playing just lapses once real time passes the clip
				// length.
				if (playing && !loop && Time.realtimeSinceStartup >= endTime) playing = false;
				return playing;
			}
		}
		public void Play()
		{
			if (clip == null) return;
			playing = true;
			endTime = Time.realtimeSinceStartup + clip.length;
		}
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}
