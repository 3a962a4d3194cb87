/*
 * Static registry of every persisted setting, keyed by name, with typed get and set helpers, bulk
 * save, a text dump and the merge of a Firebase snapshot into local values. Initialize must run
 * first: it builds the dictionary and registers the save counters, the version and the game
 * settings, and only then do the accessors work. After a merge both save counters are advanced.
 * Dirty flags decide what gets uploaded until EndedUpload reports success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SecPlayerPrefs;
using Firebase.Database;
using SymmetriaNS;

public static class SaveCentral
{
	public static Dictionary<string,Pref> prefs;

	public static bool initialized = false;

	/// <summary>
	/// saveCount tracks local saves, and saveCountServer holds the last count agreed with the
	/// server. Incremental prefs compare the two during a merge.
	/// </summary>
	public static PrefLong saveCount;
	public static PrefLong saveCountServer;

    public static PrefBool abtest;

    public static System.Action onMerge;

    public const int numVersion = 3;

    public static void Initialize()
    {
        currentID = SecurePlayerPrefs.GetString("currentID", string.Empty);

		prefs = new Dictionary<string, Pref>();

		saveCount = new PrefLong("saveCount",Pref.MergeType.Local,0);
		prefs.Add("saveCount",saveCount);
		saveCountServer = new PrefLong("saveCountServer",Pref.MergeType.Server,0);
		prefs.Add("saveCountServer",saveCountServer);

		// The pref is preloaded from storage and then set to numVersion deferred, so any stored
		// number is replaced in memory and written by the next Save. Greater merging keeps the
		// higher of the local and server numbers.
		var _version = new PrefInt("version",Pref.MergeType.Greater,numVersion,true);
		_version.SetValue(numVersion,true);
		prefs.Add("version",_version);

		GameInitialize();

		CheckValuesEnd();

		CheckAfterFirst();

		initialized = true;


    }

	public static void AddPref(Pref _pref) {
		// Dictionary.Add throws on a duplicate key, so every registered key must be unique,
		// including the level ids added below.
		prefs.Add(_pref.key,_pref);
	}

	private static void GameInitialize() {
		prefs.Add("music",new PrefBool("music",Pref.MergeType.Local,true,true));
		prefs.Add("sound",new PrefBool("sound",Pref.MergeType.Local,true,true));
		prefs.Add("hints",new PrefBool("hints",Pref.MergeType.Local,true,true));
		prefs.Add("language",new PrefInt("language",Pref.MergeType.Local,Localization.GetLang(),true));
        prefs.Add("lefty",new PrefBool("lefty",Pref.MergeType.Local,false,true));
        prefs.Add("notime",new PrefBool("notime",Pref.MergeType.Local,false,true));
        prefs.Add("rateDone", new PrefBool("rateDone", Pref.MergeType.Greater, false, true));
        prefs.Add("facebookDone",new PrefBool("facebookDone",Pref.MergeType.Greater,false,true));
        prefs.Add("twitterDone",new PrefBool("twitterDone",Pref.MergeType.Greater,false,true));

		prefs.Add("sub_survival", new PrefInt("sub_survival",Pref.MergeType.Greater,0,true));
		prefs.Add("ad_count",new PrefInt("ad_count", Pref.MergeType.Incremental,0,true));
		prefs.Add("premiumTimes", new PrefInt("premiumTimes",Pref.MergeType.Local,2,true));
		prefs.Add("lastDay", new PrefLong("lastDay", Pref.MergeType.Local,-1,true));
		prefs.Add("lastNotif", new PrefInt("lastNotif",Pref.MergeType.Local,-1,true));

		prefs.Add("gCenter", new PrefBool("gCenter",Pref.MergeType.Local,true,true));

		prefs.Add("colorHelp", new PrefBool("colorHelp",Pref.MergeType.Local,false,true));

		AddPref(new PrefLong("lastNotifMinutes",Pref.MergeType.Local,-1,true));

		for (var i = 0; i < Level.levels.Count; i++) {
			var _key = Level.levels[i].id;
			prefs.Add(_key,new PrefRecord(_key,true));
		}

		prefs.Add("survival",new PrefRecord("survival",true));
		prefs.Add("z_survival",new PrefRecord("z_survival",true));
		prefs.Add("battle",new PrefRecord("battle",true));
		prefs.Add("level",new PrefInt("level",Pref.MergeType.Greater,-1,true));
		prefs.Add("premium", new PrefBool("premium", Pref.MergeType.Greater, false, true));
        prefs.Add("battlesPlayed", new PrefInt("battlesPlayed", Pref.MergeType.Incremental, 0, true));


        // The random draw is only the default, used when no value is stored. Random.value below
        // 0.5 makes it true about half the time.
        abtest = new PrefBool("abtesting", Pref.MergeType.Local, UnityEngine.Random.value < 0.5f, true);
        AddPref(abtest);

        // PrefBool.SetValue writes while the key is unconfirmed, so this stores the current value
        // and later launches read it back instead of using a new draw.
        abtest.SetValue(abtest.content,false);

        Analytics.AddPrefs();
	}


	public static Pref GetPref(string _key) {
		return prefs[_key];
	}

	public static int GetInt(string _key) {
		// A missing key throws KeyNotFoundException. A pref of another type makes the as cast
		// null, so the content access throws.
		return (prefs[_key] as PrefInt).content;
	}

	public static int GetInt(string _key, int _index) {
		return (prefs[_key] as PrefIntArray).prefs[_index].content;
	}

	public static void SetInt(string _key, int _value, bool _deferred = false) {
		(prefs[_key] as PrefInt).SetValue(_value,_deferred);
	}

	public static void SetInt(string _key, int _index, int _value, bool _deferred = false) {
		(prefs[_key] as PrefIntArray).prefs[_index].SetValue(_value,_deferred);
	}

	public static float GetFloat(string _key) {
		return (prefs[_key] as PrefFloat).content;
	}

	public static void SetFloat(string _key, float _value, bool _deferred = false) {
		(prefs[_key] as PrefFloat).SetValue(_value,_deferred);
	}

	public static bool GetBool(string _key) {
		return (prefs[_key] as PrefBool).content;
	}

	public static bool GetBool(string _key, int _index) {
		return (prefs[_key] as PrefBoolArray).prefs[_index].content;
	}

	public static void SetBool(string _key, bool _value, bool _deferred = false) {
		(prefs[_key] as PrefBool).SetValue(_value,_deferred);
	}

	public static void SetBool(string _key, int _index, bool _value, bool _deferred = false) {
		(prefs[_key] as PrefBoolArray).prefs[_index].SetValue(_value,_deferred);
	}

	public static string GetString(string _key) {
		return (prefs[_key] as PrefString).content;
	}

	public static void SetString(string _key, string _value, bool _deferred = false) {
		(prefs[_key] as PrefString).SetValue(_value,_deferred);
	}

	public static bool HasKey(string _key) {
		return prefs[_key].HasKey();
	}

    public static string currentID = string.Empty;

	public static void Save() {
		// Only prefs holding deferred changes actually write anything.
		foreach(var _pref in prefs) {
			_pref.Value.Save();
		}
	}	

	public static string GetAllString() {
		string _res = string.Empty;
		// Entries follow the dictionary's enumeration order.
		foreach(var _var in prefs.Values) {
			_res += _var.ToSaveString();
		}
		return _res;
	}

	private static void CheckValuesEnd() {

	}

    public static bool NeedsUpdate()
    {

        foreach (var _pref in prefs.Values)
        {
			if (_pref.GetDirtyLight()) {
                return true;
			}
        }

        return false;
    }

    private static void Clear()
    {
        foreach (var _pref in prefs.Values)
        {
            _pref.Erase();
            _pref.Save();
        }
    }

    public static void EndedUpload(bool _success)
    {
        // On failure nothing changes, so dirty prefs stay queued for the next upload.
        if (_success)
        {
            foreach (var _pref in prefs.Values)
            {
                // Clears the flag in storage at once, then folds Incremental deltas into their
                // bases.
                _pref.SetDirty(false, false);
                _pref.Uploaded();
            }
        }
    }

    public struct keyTrim
    {
        public string key;
        public bool over;
    }

	public static keyTrim TrimKey(string _key) {
        // A leading "!" marks an override: "!level" yields key "level" with over set to true.
        var _over = _key.StartsWith("!");
        var _k = _over ? _key.Substring(1) : _key;

		return new keyTrim{ key = _k, over = _over};
	}

	public static void Merge(DataSnapshot _data) {

		// A "?" child erases and saves every pref. Otherwise a "!" child makes every merge below
		// an override.
		if (_data.HasChild("?")) {
			Clear();
			Debug.Log("SAVECENTRAL CLEAR");
		}
		else {
			Debug.Log("SAVECENTRAL MERGE");

			var _over = false;

			if (_data.HasChild("!")) {
				_over = true;
			}

            List<string> _unchanged = new List<string>(prefs.Count + 10);
            foreach (var _key in prefs.Keys)
            {
                _unchanged.Add(_key);
            }

            foreach (var _child in _data.Children)
            {
                // Only snapshot children that match a registered key are merged, and each is
                // removed from the list as it is merged. Keys left over are marked dirty so their
                // local values get uploaded.
                if (_unchanged.Contains(_child.Key))
                {
                    _unchanged.Remove(_child.Key);
				    // Incremental prefs read saveCount and saveCountServer as they stand at this
				    // point. Their outcome can therefore depend on whether the saveCountServer
				    // child has already been merged.
				    prefs[_child.Key].Merge(_child.Value,_over);
                }

            }

			for (var i = 0; i < _unchanged.Count; ++i) {
				prefs[_unchanged[i]].SetDirty(true,false);
			}

		}

		// Persists the deferred values set by the merges before the counters change.
		Save();

		// Both counters move to one past the larger count, so local 4 and server 7 both become 8.
		saveCount.SetValue((saveCountServer.content > saveCount.content ? saveCountServer.content : saveCount.content) + 1,false);
		saveCountServer.SetValue(saveCount.content,false);

		Octahedron.Upload(_data);

		if (onMerge != null) {
			onMerge();
		}
	}

    private static void CheckUnlocksMerge()
    {
    }

    private static void CheckAfterFirst()
    {
    }
}
