using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new process would: the engine stand-in, the game's static fields and the
/// native SDK stand-in are put back to their first state.
/// </summary>
public abstract class GameTest
{
	protected readonly StringWriter Out = new StringWriter();
	protected Game game;

	[DllImport("hcsdkunity")]
	static extern void hcsdkStubReset();

	[DllImport("hcsdkunity")]
	protected static extern void hcsdkStubAnswerPurchased(int purchased);

	[DllImport("hcsdkunity")]
	static extern IntPtr hcsdkStubLastLine();

	protected static string SdkLastLine { get { return Marshal.PtrToStringAnsi(hcsdkStubLastLine()); } }

	protected GameTest()
	{
		NewProcess();
	}

	/// <summary>What a new process has: the first state of the engine, the game and the native library.</summary>
	protected void NewProcess()
	{
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		EngineHost.Reset();
		EngineHost.Output = Out;
		hcsdkStubReset();
		foreach (var f in FirstValues) f.Key.SetValue(null, Fresh(f.Value));
	}

	// The game's static fields as the process starts; collections start empty.
	static readonly System.Collections.Generic.Dictionary<FieldInfo, object> FirstValues = typeof(Menu).Assembly.GetTypes()
		.Where(t => !t.IsGenericTypeDefinition)
		.SelectMany(t => { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic); })
		.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));

	static object Fresh(object v)
	{
		if (v is Array) return Array.CreateInstance(v.GetType().GetElementType(), ((Array)v).Length);
		if (v is System.Collections.IEnumerable && !(v is string)) return Activator.CreateInstance(v.GetType());
		return v;
	}

	/// <summary>The start, then the logo scene's three logos, into the menu.</summary>
	protected void StartToMenu()
	{
		game = new Game(Out);
		Do("wait 280");
	}

	/// <summary>From the menu through track select into the garage with that track's car.</summary>
	protected void ToGarage(string track)
	{
		StartToMenu();
		Do("tap daily_ok", "tap main_start", "tap " + track);
	}

	protected static JCar Car { get { return Menu.instance_car.GetComponent<JCar>(); } }

	/// <summary>Holds the accelerator until the car is past x (or the time is up).</summary>
	protected void DriveTo(float x)
	{
		for (int i = 0; i < 400 && Menu.instance_car.transform.position.x < x; i++) Do("hold butt_accel 10");
	}

	protected bool WaitFor(Func<bool> done, int frames = 3000)
	{
		for (int i = 0; i < frames && !done(); i++) EngineHost.Step(1);
		return done();
	}

	protected string Do(params string[] commands)
	{
		int mark = Out.GetStringBuilder().Length;
		foreach (string c in commands) game.Execute(c);
		return Out.ToString().Substring(mark);
	}

	protected string[] Shown()
	{
		return Do("show").Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
	}

	protected string Text(string name)
	{
		string line = Shown().FirstOrDefault(l => l.StartsWith(name + ": "));
		return line == null ? null : line.Substring(name.Length + 2);
	}

	protected bool Open(string window)
	{
		return Shown().Contains("[" + window + "]");
	}

	protected static string Repo(string path)
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "src"))) dir = Path.GetDirectoryName(dir);
		return Path.Combine(dir, path);
	}
}
