// Stand-in for the Unity player loop: scenes built in code, frames stepped by the host, input fed from outside.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string dataPath = Environment.GetEnvironmentVariable("SYMMETRIA_DATA") ?? "playerdata/";
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static SystemLanguage systemLanguage = Enum.TryParse(Environment.GetEnvironmentVariable("SYMMETRIA_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English;
		public static Vector3 mousePosition;
		public static bool quitRequested;
		public static int screenWidth = 1080, screenHeight = 1920;
		public static readonly List<Exception> exceptions = new List<Exception>();

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour, string, float)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<int, (string, Action)> scenes = new Dictionary<int, (string, Action)>();
		internal static int deferActivation, pendingLevel = -1;
		internal static Touch[] touches = new Touch[0];
		static Touch[] nextTouches = new Touch[0];
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();

		public static void RegisterScene(int index, Action build) { RegisterScene(index, "Scene" + index, build); }
		public static void RegisterScene(int index, string name, Action build) { scenes[index] = (name, build); }

		// objects made by the builder get Awake/OnEnable once it returns, as in a Unity scene load
		public static void LoadScene(int index)
		{
			if (!scenes.TryGetValue(index, out var scene)) throw new ArgumentException("Scene " + index + " is not registered");
			pendingLevel = -1;
			foreach (var go in roots.ToArray()) if (!go.keep) DestroyNow(go);
			Application.loadedLevelName = scene.Item1;
			Time.timeSinceLevelLoad = 0;
			deferActivation++;
			try { scene.Item2(); } finally { deferActivation--; }
			foreach (var go in roots.ToArray()) if (go.activeSelf && !go.destroyed) GameObject.Activate(go);
		}

		/// <summary>
		/// Touches passed here are seen by Input during the next Step only and then cleared. Unity
		/// keeps reporting a finger each frame until it lifts, so the host must resend a held touch
		/// for every frame it should be seen.
		/// </summary>
		public static void SetTouches(params Touch[] touches) { nextTouches = (Touch[])touches.Clone(); }
		public static void PressKey(KeyCode key) { nextKeys.Add(key); }
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
		public static void Focus(bool focused) { Broadcast("OnApplicationFocus", focused); }
		static void Broadcast(string message, bool arg) { foreach (var b in behaviours.ToArray()) if (b.isOn && !b.destroyed) b.Call(message, arg, true); }

		public static void Step(float dt)
		{
			touches = nextTouches; nextTouches = new Touch[0];
			keys = nextKeys; nextKeys = new HashSet<KeyCode>();
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime; Time.timeSinceLevelLoad += Time.deltaTime; Time.frameCount++;
			foreach (var b in behaviours.ToArray()) if (b.isOn && !b.started && !b.destroyed) { b.started = true; b.Message("Start"); }
			Pass("Update");
			foreach (var i in invokes.ToArray())
				if (i.Item3 <= Time.time) { invokes.Remove(i); if (i.Item1 != null) i.Item1.Call(i.Item2, null, false); }
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.frame != Time.frameCount && (c.waitFor == null || c.waitFor.done) && Time.time >= c.until) Advance(c);
			coroutines.RemoveAll(c => c.done);
			Pass("LateUpdate");
			while (pendingDestroy.Count > 0) { var o = pendingDestroy[0]; pendingDestroy.RemoveAt(0); DestroyNow(o); }
			behaviours.RemoveAll(b => b.destroyed);
			if (pendingLevel >= 0) LoadScene(pendingLevel);
		}
		static void Pass(string message) { foreach (var b in behaviours.ToArray()) if (b.isOn && b.started && !b.destroyed) b.Message(message); }

		internal static void Advance(Coroutine c)
		{
			c.frame = Time.frameCount; c.waitFor = null; c.until = 0;
			while (!c.done)
			{
				if (c.stack.Count == 0 || c.owner.destroyed) { c.done = true; return; }
				IEnumerator e = c.stack.Peek();
				try { if (!e.MoveNext()) { c.stack.Pop(); continue; } }
				catch (Exception ex) { Report(ex); c.done = true; return; }
				object y = e.Current;
				if (y is IEnumerator n) c.stack.Push(n);
				else if (y is Coroutine w) { c.waitFor = w; return; }
				else if (y is WaitForSeconds s) { c.until = Time.time + s.seconds; return; }
				else return;
			}
		}
		internal static void StopCoroutines(MonoBehaviour m) { foreach (var c in coroutines) if (c.owner == (object)m) c.done = true; }

		internal static void Report(Exception ex) { exceptions.Add(ex); Console.Error.WriteLine(ex); }
		internal static void QueueDestroy(Object o) { pendingDestroy.Add(o); }

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				GameObject.Deactivate(go);
				go.transform.Detach();
				Kill(go);
			}
			else if (o is Component c)
			{
				// Destroying a Transform is ignored silently here; Unity refuses it too, but logs
				// an error.
				if (c is Transform) return;
				if (c is Behaviour b) { b.Sleep(); if (b.awoken) b.Message("OnDestroy"); }
				if (c is MonoBehaviour m) StopCoroutines(m);
				c.gameObject.components.Remove(c); c.destroyed = true;
			}
			else o.destroyed = true;
		}
		static void Kill(GameObject go)
		{
			foreach (var c in go.components) { if (c is Behaviour b && b.awoken) b.Message("OnDestroy"); c.destroyed = true; }
			go.destroyed = true;
			foreach (var t in go.transform.children) Kill(t.gameObject);
		}

		public static GameObject Find(string path)
		{
			int i = path.IndexOf('/');
			string first = i < 0 ? path : path.Substring(0, i);
			foreach (var go in roots)
				if (!go.destroyed && go.name == first)
				{
					Transform t = i < 0 ? go.transform : go.transform.Find(path.Substring(i + 1));
					if (t != null) return t.gameObject;
				}
			return null;
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			var all = new List<GameObject>();
			foreach (var go in roots) Collect(go.transform, all);
			return all;
		}
		static void Collect(Transform t, List<GameObject> all) { if (t.destroyed) return; all.Add(t.gameObject); foreach (var c in t.children) Collect(c, all); }

		public static void Reset()
		{
			foreach (var go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); exceptions.Clear();
			pendingLevel = -1; deferActivation = 0; quitRequested = false; mousePosition = Vector3.zero;
			touches = nextTouches = new Touch[0]; keys.Clear(); nextKeys.Clear();
			Time.time = Time.deltaTime = Time.timeSinceLevelLoad = 0; Time.timeScale = 1; Time.frameCount = 0;
			Application.loadedLevelName = "";
			PlayerPrefs.Reload();
		}
	}
}
