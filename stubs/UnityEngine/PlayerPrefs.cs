// Stand-in for Unity's PlayerPrefs: keys kept in playerprefs.json in Application.persistentDataPath, written on each Set.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object sync = new object();
		static Dictionary<string, JsonElement> values;
		static string file;

		static Dictionary<string, JsonElement> Values()
		{
			string f = Path.Combine(Application.persistentDataPath, "playerprefs.json");
			if (values == null || f != file)
			{
				file = f;
				values = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(f)) : new Dictionary<string, JsonElement>();
			}
			return values;
		}
		internal static void Reload() { lock (sync) values = null; }
		/// <summary>
		/// Unity keeps changed values in memory until PlayerPrefs.Save or quit, but here each
		/// setter rewrites the whole file through a temporary copy before it returns.
		/// </summary>
		static void Set(string key, JsonElement v)
		{
			lock (sync) { Values()[key] = v; File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(values)); File.Move(file + ".tmp", file, true); }
		}

		public static bool HasKey(string key) { lock (sync) return Values().ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			lock (sync) return Values().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, JsonSerializer.SerializeToElement(value)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			lock (sync) return Values().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static void SetString(string key, string value) { Set(key, JsonSerializer.SerializeToElement(value)); }
	}
}
