// The scene side of the start: what the editor's scenes held. Each public field a script reads
// gets an object of the field's type named after it, or a value; blank placeholders stand for art.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Wiring
{
	/// <summary>Field name to the array size the scene gave it.</summary>
	public static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>();

	public static GameObject Make(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.layer = parent.gameObject.layer;
		}
		return go;
	}

	public static GameObject Make(string name, Transform parent, Vector3 localPosition, params Type[] components)
	{
		GameObject go = Make(name, parent);
		go.transform.localPosition = localPosition;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>A button: a collider and a renderer on the given layer, at its place.</summary>
	public static GameObject Button(string name, Transform parent, Vector3 worldPosition, int layer)
	{
		GameObject go = Make(name, parent);
		go.layer = layer;
		go.transform.position = worldPosition;
		go.transform.localScale = new Vector3(0.5f, 0.4f, 0.1f);
		go.AddComponent<BoxCollider>();
		go.AddComponent<Renderer>();
		return go;
	}

	public static GameObject Asset(string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		EngineHost.MakeAsset(go);
		return go;
	}

	/// <summary>Fills every public field of the script that is still empty. parentOf names where a field's object sits.</summary>
	public static void Wire(Component script, Func<string, Transform> parentOf, params string[] skip)
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			object value = f.GetValue(script);
			Type t = f.FieldType;
			if (typeof(MonoBehaviour).IsAssignableFrom(t) || Array.IndexOf(skip, f.Name) >= 0) continue;
			if (t.IsArray && IsObject(t.GetElementType())) {
				int n;
				Array a = (Array)value;
				if (a == null) a = Array.CreateInstance(t.GetElementType(), Sizes.TryGetValue(f.Name, out n) ? n : 1);
				for (int i = 0; i < a.Length; i++) {
					if (a.GetValue(i) == null) a.SetValue(Placeholder(t.GetElementType(), f.Name + i, parentOf(f.Name)), i);
				}
				f.SetValue(script, a);
			} else if (IsObject(t) && (value == null || (value is UnityEngine.Object && !(UnityEngine.Object)value))) {
				f.SetValue(script, Placeholder(t, f.Name, parentOf(f.Name)));
			}
		}
	}

	static bool IsObject(Type t)
	{
		return typeof(UnityEngine.Object).IsAssignableFrom(t);
	}

	static object Placeholder(Type t, string name, Transform parent)
	{
		if (t == typeof(GameObject)) return Make(name, parent);
		if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(64, 64) { name = name };
		if (t == typeof(Material)) return new Material { name = name };
		if (t == typeof(AudioClip)) return new AudioClip { name = name };
		if (t == typeof(Transform)) return Make(name, parent).transform;
		if (t == typeof(Collider)) t = typeof(BoxCollider);
		GameObject go = Make(name, parent);
		Component c = go.GetComponent(t) ?? go.AddComponent(t);
		if (t == typeof(TextMesh) || t == typeof(GUIText)) go.AddComponent<Renderer>();
		return c;
	}
}
