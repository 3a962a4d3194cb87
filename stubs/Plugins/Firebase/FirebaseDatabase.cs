// Stands in for Firebase Realtime Database: no server; a small JSON tree kept in firebase-db.json in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database {
    public class FirebaseDatabase {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference RootReference { get { return new DatabaseReference(string.Empty); } }

        public DatabaseReference GetReference(string _path) {
            return RootReference.Child(_path);
        }

        static readonly object sync = new object();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "firebase-db.json"); } }

        // Whole numbers come back as long, other numbers as double, objects as Dictionary<string, object>; empty objects are no node.
        static object FromJson(JsonElement _e) {
            switch (_e.ValueKind) {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in _e.EnumerateObject()) {
                        object v = FromJson(p.Value);
                        if (v != null) dict[p.Name] = v;
                    }
                    return dict.Count > 0 ? dict : null;
                case JsonValueKind.String: return _e.GetString();
                case JsonValueKind.Number: long l; return _e.TryGetInt64(out l) ? (object)l : _e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                // Arrays fall here and are dropped, so a list written by an update is lost;
                // Firebase stores it as children keyed 0, 1, 2 and can read it back as a list.
                default: return null;
            }
        }

        internal static string[] Split(string _path) {
            return _path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static object Find(object _node, string[] _keys) {
            foreach (string k in _keys) {
                Dictionary<string, object> dict = _node as Dictionary<string, object>;
                if (dict == null || !dict.TryGetValue(k, out _node)) return null;
            }
            return _node;
        }

        internal static object Read(string _path) {
            lock (sync) {
                object root = File.Exists(FilePath) ? FromJson(JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement) : null;
                return Find(root, Split(_path));
            }
        }

        internal static void Update(string _path, IDictionary<string, object> _update) {
            lock (sync) {
                Dictionary<string, object> root = (Read(string.Empty) as Dictionary<string, object>) ?? new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> kv in _update) {
                    Set(root, Split(_path + "/" + kv.Key), 0, FromJson(JsonSerializer.SerializeToElement(kv.Value)));
                }
                File.WriteAllText(FilePath, JsonSerializer.Serialize(root));
            }
        }

        static void Set(Dictionary<string, object> _node, string[] _keys, int _i, object _value) {
            if (_keys.Length == 0) return;
            string k = _keys[_i];
            if (_i == _keys.Length - 1) {
                if (_value == null) _node.Remove(k); else _node[k] = _value;
                return;
            }
            object child;
            Dictionary<string, object> dict = _node.TryGetValue(k, out child) ? child as Dictionary<string, object> : null;
            if (dict == null) {
                if (_value == null) return;
                _node[k] = dict = new Dictionary<string, object>();
            }
            Set(dict, _keys, _i + 1, _value);
            if (dict.Count == 0) _node.Remove(k);
        }
    }

    public class DatabaseReference {
        readonly string path;

        internal DatabaseReference(string _path) {
            path = string.Join("/", FirebaseDatabase.Split(_path));
        }

        public string Key { get { return path.Length == 0 ? null : path.Substring(path.LastIndexOf('/') + 1); } }

        /// <summary>
        /// No check of the key: Firebase throws for paths containing '.', '#', '$', '[' or ']',
        /// while these are accepted here.
        /// </summary>
        public DatabaseReference Child(string _path) {
            return new DatabaseReference(path + "/" + _path);
        }

        // A new unique child key; nothing is written.
        public DatabaseReference Push() {
            // Firebase push keys are 20 characters encoding the time; these are a dash, the tick
            // count in hex and eight hex digits of a new GUID.
            return Child("-" + DateTime.UtcNow.Ticks.ToString("x") + Guid.NewGuid().ToString("N").Substring(0, 8));
        }

        // Keys are paths under this node ("a/b/c"); a null value deletes that node.
        public Task UpdateChildrenAsync(IDictionary<string, object> _update) {
            FirebaseDatabase.Update(path, _update);
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync() {
            return Task.FromResult(new DataSnapshot(Key, FirebaseDatabase.Read(path)));
        }
    }

    public class DataSnapshot {
        public string Key { get; }
        public object Value { get; }

        internal DataSnapshot(string _key, object _value) {
            Key = _key;
            Value = _value;
        }

        public IEnumerable<DataSnapshot> Children {
            get {
                Dictionary<string, object> dict = Value as Dictionary<string, object>;
                // Children come in the dictionary's order here; Firebase orders them by key.
                if (dict != null) foreach (KeyValuePair<string, object> kv in dict) yield return new DataSnapshot(kv.Key, kv.Value);
            }
        }

        public bool HasChild(string _path) {
            return FirebaseDatabase.Find(Value, FirebaseDatabase.Split(_path)) != null;
        }
    }
}
