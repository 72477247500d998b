// Stand-in for the Unity engine: the player's inner loop (life cycle, messages, coroutines,
// Instantiate, Destroy and scene loads). Not Unity API; EngineHost is its public face.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static Dictionary<int, KeyValuePair<string, Action>> builders = new Dictionary<int, KeyValuePair<string, Action>>();
		internal static int deferring;
		internal static int loadedLevel;
		internal static int pendingLevel = -1;
		internal static bool inEndOfFrame;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static void Reset()
		{
			objects.Clear();
			scripts.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			builders.Clear();
			deferring = 0;
			loadedLevel = 0;
			pendingLevel = -1;
			inEndOfFrame = false;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) break;
				t = null;
			}
			if (t == null) throw new Exception("Can't add component: '" + name + "' is not a known class");
			types[name] = t;
			return t;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
				}
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			string line = e.GetType().Name + ": " + e.Message + (where.Length > 0 ? " (" + where + ")" : "");
			EngineHost.Errors.Add(line);
			EngineHost.Output.WriteLine(line);
		}

		internal static void Invoke(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return;
			object result;
			try {
				result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
			} catch (Exception e) {
				Report(e);
				return;
			}
			if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result, null);
		}

		internal static bool Live(MonoBehaviour mb)
		{
			return mb.Alive && mb.awoken && mb.enabled_ && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy;
		}

		internal static void Added(MonoBehaviour mb)
		{
			scripts.Add(mb);
			UpdateState(mb);
		}

		internal static void Refresh(GameObject go)
		{
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) UpdateState(mb);
		}

		internal static void WakePending()
		{
			foreach (MonoBehaviour mb in scripts.ToArray()) if (!mb.awoken) UpdateState(mb);
		}

		static void UpdateState(MonoBehaviour mb)
		{
			if (!mb.Alive || mb.gameObject.isAsset) return;
			bool active = mb.gameObject.activeInHierarchy;
			if (!mb.awoken) {
				if (!active || deferring > 0) return;
				mb.awoken = true;
				Invoke(mb, "Awake");
				if (!mb.Alive) return;
				active = mb.gameObject.activeInHierarchy;
			}
			bool want = active && mb.enabled_;
			if (want && !mb.onEnabled) {
				mb.onEnabled = true;
				Invoke(mb, "OnEnable");
			} else if (!want && mb.onEnabled) {
				mb.onEnabled = false;
				Invoke(mb, "OnDisable");
			}
			if (!active) foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			c.waitFor = null;
			c.endOfFrame = false;
			try {
				if (!c.routine.MoveNext()) { c.done = true; return; }
			} catch (Exception e) {
				Report(e);
				c.done = true;
				return;
			}
			object y = c.routine.Current;
			c.resumeTime = Time.time;
			c.resumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds) {
				c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			} else if (y is WaitForEndOfFrame) {
				c.endOfFrame = true;
				c.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
			} else if (y is Coroutine) {
				c.waitFor = (Coroutine)y;
			} else if (y is IEnumerator) {
				c.waitFor = StartCoroutine(c.owner, (IEnumerator)y, null);
			}
		}

		internal static void RunCoroutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) continue;
				if (!c.owner.Alive || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.endOfFrame != endOfFrame || Time.frameCount < c.resumeFrame) continue;
				if (c.waitFor != null ? !c.waitFor.done : Time.time < c.resumeTime) continue;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
			inEndOfFrame = false;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			deferring++;
			try {
				copy = CopyTree(src, null, map);
				copy.name = src.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in map.ToArray()) {
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
				}
				if (position.HasValue) {
					copy.transform.position = position.Value;
					copy.transform.rotation = rotation.Value;
				}
			} finally {
				deferring--;
			}
			if (deferring == 0) Refresh(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			GameObject d = new GameObject(s.name);
			map[s] = d;
			map[s.transform] = d.transform;
			d.layer = s.layer;
			d.tag = s.tag;
			d.activeSelf_ = s.activeSelf_;
			d.transform.parent_ = parent;
			if (parent != null) parent.children.Add(d.transform);
			d.transform.localPosition = s.transform.localPosition;
			d.transform.localRotation = s.transform.localRotation;
			d.transform.localScale = s.transform.localScale;
			foreach (Component c in s.components) {
				if (c.destroyed || c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = d;
				d.components.Add(n);
				map[c] = n;
				if (c is Behaviour) ((Behaviour)n).enabled_ = ((Behaviour)c).enabled_;
				if (n is MonoBehaviour) scripts.Add((MonoBehaviour)n);
			}
			foreach (Transform ch in s.transform.children) CopyTree(ch.gameObject, d.transform, map);
			return d;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Every non-readonly field is copied, private ones included, and only arrays
					// get fresh copies. Lists and other objects stay shared with the original
					// unless they are cloned parts of the tree. Unity's Instantiate copies only
					// serialized fields and gives serialized lists their own copies.
					if (!f.IsInitOnly) f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
			dst.Cloned();
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			Array a = v as Array;
			if (a == null || a.Rank != 1) return v;
			Array b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
			return b;
		}

		internal static void Destroy(Object obj, bool now)
		{
			if (obj == null) return;
			if (now) DoDestroy(obj);
			else if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		internal static void DoDestroy(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform ch in go.transform.children.ToArray()) DoDestroy(ch.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.destroyed = true;
				objects.Remove(go);
				if (go.transform.parent_ != null) go.transform.parent_.children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			// Destroying a Transform is silently ignored here, while Unity refuses it and logs an
			// error.
			if (comp is Transform) return;
			if (comp != null) {
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.destroyed) {
				if (mb.onEnabled) {
					mb.onEnabled = false;
					Invoke(mb, "OnDisable");
				}
				if (mb.awoken) Invoke(mb, "OnDestroy");
				scripts.Remove(mb);
				foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
			}
			c.destroyed = true;
		}

		internal static void FlushDestroyed()
		{
			while (toDestroy.Count > 0) {
				Object[] list = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in list) DoDestroy(o);
			}
		}

		internal static void LoadPending()
		{
			int index = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent_ == null && !go.keepOnLoad && !go.destroyed) DoDestroy(go);
			}
			loadedLevel = index;
			KeyValuePair<string, Action> b;
			deferring++;
			try {
				if (builders.TryGetValue(index, out b)) b.Value();
			} catch (Exception e) {
				Report(e);
			} finally {
				deferring--;
			}
			WakePending();
			foreach (MonoBehaviour mb in scripts.ToArray()) if (mb.awoken && mb.Alive) Invoke(mb, "OnLevelWasLoaded", index);
		}
	}
}
