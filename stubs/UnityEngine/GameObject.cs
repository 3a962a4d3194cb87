// Stand-in for Unity's GameObject, Component and Behaviour: components, activation (Awake/OnEnable/OnDisable), SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		public bool activeSelf { get; internal set; } = true;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, typeof(Transform), null) { }
		internal GameObject(string name, Type transformType, Transform parent)
		{
			this.name = name;
			transform = (Transform)Activator.CreateInstance(transformType, true);
			Attach(transform);
			if (parent == null) EngineHost.roots.Add(this); else transform.Attach(parent);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this; components.Add(c);
			if (c is MonoBehaviour m) EngineHost.behaviours.Add(m);
		}

		public T AddComponent<T>() where T : Component
		{
			if (typeof(T) == typeof(RectTransform))
			{
				if (transform is RectTransform) return (T)(Component)transform;
				var rt = new RectTransform(); rt.Replace(transform); components[components.IndexOf(transform)] = rt; rt.gameObject = this;
				transform = rt; return (T)(Component)rt;
			}
			var c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			// Inside a LoadScene builder, the new Behaviour gets no Awake or OnEnable here, only
			// once the builder returns. Unity's AddComponent runs Awake at once on an active
			// object.
			if (EngineHost.deferActivation == 0 && activeInHierarchy && c is Behaviour b) b.Wake();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (!c.destroyed && c is T t) return t;
			return default(T);
		}

		public void SetActive(bool value)
		{
			if (value == activeSelf) return;
			bool was = activeInHierarchy;
			activeSelf = value;
			if (EngineHost.deferActivation > 0 || was == activeInHierarchy) return;
			if (value) Activate(this); else Deactivate(this);
		}

		internal static void Activate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!go.activeInHierarchy || go.destroyed) return;
				if (c is Behaviour b && !c.destroyed) b.Wake();
			}
			foreach (var t in go.transform.children.ToArray()) if (t.gameObject.activeSelf) Activate(t.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (c is Behaviour b) b.Sleep();
				if (c is MonoBehaviour m) EngineHost.StopCoroutines(m);
			}
			foreach (var t in go.transform.children.ToArray()) if (t.gameObject.activeSelf) Deactivate(t.gameObject);
		}

		public void SendMessage(string methodName) { Send(methodName, null, false); }
		public void SendMessage(string methodName, object value) { Send(methodName, value, true); }
		void Send(string methodName, object value, bool hasArg)
		{
			bool found = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour m && !c.destroyed) found |= m.Call(methodName, value, hasArg);
			if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool enabledSelf = true, awoken, isOn, started;
		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (value == enabledSelf) return;
				enabledSelf = value;
				if (EngineHost.deferActivation > 0 || gameObject == null || !gameObject.activeInHierarchy) return;
				if (value) Wake(); else Sleep();
			}
		}
		public bool isActiveAndEnabled { get { return isOn; } }

		internal void Wake()
		{
			if (!awoken) { awoken = true; Message("Awake"); }
			if (enabledSelf && !isOn && !destroyed && gameObject.activeInHierarchy) { isOn = true; Message("OnEnable"); }
		}
		internal void Sleep() { if (isOn) { isOn = false; Message("OnDisable"); } }
		internal virtual void Message(string name) { }
	}
}
