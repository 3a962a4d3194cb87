// Stand-in for Unity's Object: name, null comparison of destroyed objects, Instantiate (deep clone), Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, position, rotation);
		}
		public static void Destroy(Object obj) { if (obj != null) EngineHost.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		// ---- cloning: serialized fields copied, references into the original remapped into the clone
		static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Anything that is neither a GameObject nor a Component, such as a ScriptableObject,
			// is copied shallowly, so its lists and nested objects stay shared with the original.
			// Unity's Instantiate makes fresh copies of the serialized data.
			if (src == null) { Object o = (Object)original.MemberwiseClone(); o.name = original.name + "(Clone)"; return o; }
			var map = new Dictionary<Object, Object>();
			GameObject root = Build(src, null, map);
			foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
			else if (kv.Key is RectTransform) CopyFields(kv.Key, kv.Value, map);
			root.name = src.name + "(Clone)";
			root.transform.position = position ?? src.transform.position;
			root.transform.rotation = position == null ? src.transform.rotation : rotation;
			if (EngineHost.deferActivation == 0 && root.activeInHierarchy) GameObject.Activate(root);
			return map[original];
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform.GetType(), parent);
			go.activeSelf = src.activeSelf; go.layer = src.layer; go.tag = src.tag;
			map[src] = go; map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n).enabledSelf = b.enabledSelf;
				go.Attach(n); map[c] = n;
			}
			foreach (var ch in src.transform.children.ToArray()) if (!ch.destroyed) Build(ch.gameObject, go.transform, map);
			return go;
		}

		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Type[] bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

		// fields Unity would serialize (public or [SerializeField], of a serializable type); engine types: all non-[NonSerialized] fields
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && Array.IndexOf(bases, t) < 0 && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					if (t.Assembly == engine || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)) yield return f;
				}
		}

		internal static bool Serializable(Type t)
		{
			// Jagged arrays, and lists of lists or of arrays, pass this test. Unity does not
			// serialize nested containers, so its clone would leave such fields at their defaults
			// rather than copied.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engine
				|| t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface;
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
			if (v is Array a)
			{
				var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
				return n;
			}
			if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || depth > 10) return v;
			object c = New(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}
	}
}
