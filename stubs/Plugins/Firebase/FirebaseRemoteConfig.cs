// Stands in for Firebase Remote Config: defaults in memory; a fetch reads remote-config.json (key -> value) in Application.persistentDataPath, no file: the fetch fails.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig {
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    public class ConfigInfo {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Invalid;
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue {
        internal string value;
        public string StringValue { get { return value ?? string.Empty; } }
        public bool BooleanValue { get { return StringValue == "1" || StringValue.Equals("true", StringComparison.OrdinalIgnoreCase); } }
        public long LongValue { get { double d; return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (long)d : 0; } }
    }

    public static class FirebaseRemoteConfig {
        static readonly object sync = new object();
        static Dictionary<string, string> defaults = new Dictionary<string, string>(), active = new Dictionary<string, string>(), fetched;
        public static ConfigInfo Info { get; } = new ConfigInfo();

        public static IEnumerable<string> Keys { get { lock (sync) return defaults.Keys.Union(active.Keys).ToList(); } }

        public static void SetDefaults(IDictionary<string, object> _defaults) {
            lock (sync) defaults = _defaults.ToDictionary(kv => kv.Key, kv => Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
        }

        public static ConfigValue GetValue(string _key) {
            string v;
            lock (sync) if (!active.TryGetValue(_key, out v)) defaults.TryGetValue(_key, out v);
            return new ConfigValue { value = v };
        }

        /// <summary>
        /// The cache expiration is ignored and each call rereads the file, while Firebase serves
        /// its cached values until they are older than it.
        /// </summary>
        public static Task FetchAsync(TimeSpan _cacheExpiration) {
            string file = Path.Combine(Application.persistentDataPath, "remote-config.json");
            try {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject()) {
                    values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
                lock (sync) fetched = values;
                Info.LastFetchStatus = LastFetchStatus.Success;
                return Task.CompletedTask;
            } catch (Exception e) {
                Info.LastFetchStatus = LastFetchStatus.Failure;
                Info.LastFetchFailureReason = FetchFailureReason.Error;
                return Task.FromException(e);
            }
        }

        // Puts the last fetched values over the defaults.
        public static bool ActivateFetched() {
            lock (sync) {
                if (fetched == null) return false;
                active = fetched;
                fetched = null;
                return true;
            }
        }
    }
}
