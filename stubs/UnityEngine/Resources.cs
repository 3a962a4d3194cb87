// Stand-in for Unity's Resources and TextAsset: text files as TextAsset, ScriptableObjects from JSON (JsonUtility style).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; private set; }
		internal TextAsset(string name, string text) { this.name = name; this.text = text; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string p = Path.Combine(EngineHost.resourcesPath, path.Replace('\\', '/'));
			string name = Path.GetFileName(p);
			if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
			{
				if (!File.Exists(p + ".json")) return null;
				var o = (ScriptableObject)Activator.CreateInstance(systemTypeInstance, true);
				using (var doc = JsonDocument.Parse(File.ReadAllText(p + ".json"))) Fill(o, doc.RootElement);
				o.name = name;
				o.Message("OnEnable");
				return o;
			}
			string dir = Path.GetDirectoryName(p);
			// Types other than ScriptableObject and TextAsset give null here, where Unity would
			// load prefabs, sprites and other assets.
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return null;
			foreach (var f in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".json")) return new TextAsset(name, File.ReadAllText(f));
			return null;
		}

		static void Fill(object target, JsonElement e)
		{
			foreach (var f in Object.SerializedFields(target.GetType()))
				if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
		}

		static object Read(JsonElement v, Type t, object current)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? current : null;
			if (t == typeof(string)) return v.GetString();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
			if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
			if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(v.GetDouble(), t);
			if (t.IsPrimitive) return Convert.ChangeType(v.GetInt64(), t);
			// A reference to another asset becomes a new, empty object of the field's type that
			// carries only the name given in the JSON, not the asset Unity would link.
			if (typeof(Object).IsAssignableFrom(t))
			{
				var o = (Object)Object.New(t);
				o.name = v.GetString();
				return o;
			}
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				foreach (var x in v.EnumerateArray()) list.Add(Read(x, et, null));
				if (!t.IsArray) return list;
				var a = Array.CreateInstance(et, list.Count); list.CopyTo(a, 0);
				return a;
			}
			object n = current ?? Object.New(t);
			Fill(n, v);
			return n;
		}
	}
}
