// The start: the engine host's part. It builds the scenes, runs the frame loop and reads typed
// commands from standard input, one a line, writing what the screen would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Game game = new Game(Console.Out);
		// Reading stops at end of input, when ReadLine gives null, or once quit sets
		// EngineHost.QuitRequested, which is checked before each read.
		string line;
		while (!game.Quit && (line = Console.ReadLine()) != null) game.Execute(line);
	}
}

public class Game
{
	public const string HELP = "commands: tap NAME | hold NAME FRAMES | drag DX DY FRAMES | tilt X | key NAME [FRAMES] | wait FRAMES | show | prefs | quit";
	readonly TextWriter output;

	public bool Quit { get { return EngineHost.QuitRequested; } }

	/// <summary>
	/// The writer is handed to EngineHost before the scenes are registered and the engine started,
	/// so anything written during startup reaches it. Scenes are registered before Start is called,
	/// and one frame runs before the first command.
	/// </summary>
	public Game(TextWriter output)
	{
		this.output = output;
		EngineHost.Output = output;
		Scenes.Register();
		EngineHost.Start();
		EngineHost.Step(1);
	}

	public void Execute(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		// Minimum word counts, the command word included: drag needs DX and DY (3), the other
		// listed commands one argument (2), and any other word only itself (default 1). For
		// example, "drag 5" has 2 words, fewer than 3, so only the help line is printed.
		if (w.Length < new Dictionary<string, int> { { "tap", 2 }, { "hold", 2 }, { "drag", 3 }, { "tilt", 2 }, { "key", 2 } }.GetValueOrDefault(w[0], 1)) {
			output.WriteLine(HELP);
			return;
		}
		switch (w[0]) {
		case "tap": Tap(w[1]); break;
		// Defaults when the count is left out: hold 30 frames, drag 10, key 1, wait 1.
		case "hold": Hold(w[1], Arg(w, 2, 30)); break;
		case "drag": Drag(Number(w[1]), Number(w[2]), Arg(w, 3, 10)); break;
		// Only the x component of the acceleration is set, then one frame runs.
		case "tilt": EngineHost.SetAcceleration(new Vector3(Number(w[1]), 0, 0)); EngineHost.Step(1); break;
		case "key": Key(w[1], Arg(w, 2, 1)); break;
		case "wait": EngineHost.Step(Arg(w, 1, 1)); break;
		case "show": Show(); break;
		case "prefs": foreach (var p in EngineHost.Prefs) output.WriteLine(p.Key + "=" + p.Value); break;
		case "quit": EngineHost.QuitRequested = true; break;
		default: output.WriteLine(HELP); break;
		}
	}

	/// <summary>
	/// Gives def when there is no word at index i. A word that is not an integer makes int.Parse
	/// throw FormatException; nothing here catches it, so it ends Execute and Main.
	/// </summary>
	static int Arg(string[] w, int i, int def) { return w.Length > i ? int.Parse(w[i]) : def; }
	/// <summary>
	/// Uses the invariant culture, so "0.5" parses the same whatever the machine's locale.
	/// </summary>
	static float Number(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	// The active button of that name and where it is on the screen, seen by the menu camera.
	GameObject Find(string name, out Vector2 screen)
	{
		screen = Vector2.zero;
		// Takes the first object of that name that is active and has an enabled collider, so
		// buttons of closed windows are skipped.
		GameObject go = EngineHost.SceneObjects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && o.collider != null && o.collider.enabled);
		// The menu's own camera is preferred; Camera.main is used only when there is no Menu
		// instance.
		Camera cam = Menu.instance != null ? Menu.instance.camera : Camera.main;
		if (go == null || cam == null) {
			output.WriteLine("no " + name + " on screen");
			return null;
		}
		// WorldToScreenPoint returns a Vector3; assigning it to the Vector2 drops z.
		screen = cam.WorldToScreenPoint(go.transform.position);
		return go;
	}

	void Tap(string name)
	{
		Vector2 at;
		if (Find(name, out at) == null) return;
		// Touch steps one frame per phase, so Began and Ended land on separate frames. SetTouches
		// is then called with no touch.
		Touch(at, Vector2.zero, TouchPhase.Began);
		Touch(at, Vector2.zero, TouchPhase.Ended);
		EngineHost.SetTouches();
		// Frames run one at a time, at most 60, until Menu.instance.isNullClick is true or the
		// menu is gone; then three more run. With no menu, the loop ends at once.
		for (int i = 0; i < 60 && Menu.instance != null && !Menu.instance.isNullClick; i++) EngineHost.Step(1);
		EngineHost.Step(3);
	}

	void Hold(string name, int frames)
	{
		Vector2 at;
		if (Find(name, out at) == null) return;
		Touch(at, Vector2.zero, TouchPhase.Began);
		// Each Stationary touch is its own frame. So "hold NAME 30" spans 32 touch frames (Began,
		// 30 Stationary, Ended) plus one more with no touch.
		for (int i = 0; i < frames; i++) Touch(at, Vector2.zero, TouchPhase.Stationary);
		Touch(at, Vector2.zero, TouchPhase.Ended);
		EngineHost.SetTouches();
		EngineHost.Step(1);
	}

	void Drag(float dx, float dy, int frames)
	{
		// Drags start at the screen's centre and move in equal steps. "drag 100 0 10" gives a step
		// of (10, 0) and ends 100 pixels right of centre after ten Moved frames. With 0 frames, no
		// Moved touch is sent.
		Vector2 at = new Vector2(Screen.width / 2, Screen.height / 2);
		Vector2 step = new Vector2(dx / frames, dy / frames);
		Touch(at, Vector2.zero, TouchPhase.Began);
		for (int i = 0; i < frames; i++) {
			at += step;
			Touch(at, step, TouchPhase.Moved);
		}
		Touch(at, Vector2.zero, TouchPhase.Ended);
		EngineHost.SetTouches();
		EngineHost.Step(1);
	}

	/// <summary>
	/// Replaces the touch list with this single touch and advances one frame.
	/// </summary>
	void Touch(Vector2 at, Vector2 delta, TouchPhase phase)
	{
		EngineHost.SetTouches(new Touch(0, at, delta, phase));
		EngineHost.Step(1);
	}

	void Key(string name, int frames)
	{
		// Matched ignoring case, so "space" names KeyCode.Space. An unknown name makes Enum.Parse
		// throw ArgumentException.
		KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		EngineHost.SetKey(key, true);
		EngineHost.Step(frames);
		// The key is released, then one more frame runs with it up.
		EngineHost.SetKey(key, false);
		EngineHost.Step(1);
	}

	// The menu's windows that are open, then every text on screen.
	void Show()
	{
		if (Menu.instance != null) {
			// Looks only at public instance fields declared in Menu itself, of type GameObject,
			// other than last_window. Each active one is printed as [name].
			foreach (FieldInfo f in typeof(Menu).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
				GameObject go = f.FieldType == typeof(GameObject) && f.Name != "last_window" ? (GameObject)f.GetValue(Menu.instance) : null;
				if (go != null && go.activeInHierarchy) output.WriteLine("[" + f.Name + "]");
			}
		}
		foreach (GameObject go in EngineHost.SceneObjects) {
			TextMesh tm = go.GetComponent<TextMesh>();
			// Line breaks in the text are written as a backslash and n, so each text stays on one
			// output line.
			if (tm != null && go.activeInHierarchy && !string.IsNullOrEmpty(tm.text)) output.WriteLine(go.name + ": " + tm.text.Replace("\n", "\\n"));
		}
	}
}
