// Stand-in for Unity's MonoBehaviour and ScriptableObject (messages by reflection, coroutines, Invoke), YieldInstructions and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, bool oneArg)
		{
			lock (methods)
			{
				if (methods.TryGetValue((type, name, oneArg), out MethodInfo m)) return m;
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length == (oneArg ? 1 : 0)) { m = mi; break; }
				return methods[(type, name, oneArg)] = m;
			}
		}

		// calls a message method (private or public); true when one exists
		internal bool Call(string name, object arg, bool hasArg)
		{
			MethodInfo m = hasArg ? FindMethod(GetType(), name, true) : null;
			bool withArg = m != null;
			if (m == null) m = FindMethod(GetType(), name, false);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(this, withArg ? new[] { arg } : null);
				if (r is IEnumerator e) StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { EngineHost.Report(ex.InnerException); }
			return true;
		}
		internal override void Message(string name) { Call(name, null, false); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			EngineHost.coroutines.Add(c);
			EngineHost.Advance(c);
			return c;
		}

		public void Invoke(string methodName, float time) { EngineHost.invokes.Add((this, methodName, Time.time + time)); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var o = (T)Activator.CreateInstance(typeof(T), true);
			o.Message("OnEnable");
			return o;
		}
		/// <summary>
		/// An exception from OnEnable escapes CreateInstance as a TargetInvocationException, and
		/// the new object is lost. Unity logs such an exception and still returns the instance.
		/// </summary>
		internal void Message(string name) { MonoBehaviour.FindMethod(GetType(), name, false)?.Invoke(this, null); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal float until;
		internal Coroutine waitFor;
		internal int frame = -1;
		internal Coroutine(MonoBehaviour o, IEnumerator e) { owner = o; stack.Push(e); }
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public class GUIStyle { }
}
