/*
 * Loads average completion times per id, from the server config named by configName or else from
 * the bundled "average" text asset, and maps a player's time onto an animation curve. Initialize
 * parses whichever source it finds and registers CheckOnline to reparse once the server value is
 * non-empty. The table is static and shared, so Initialize must run before GetAverage or
 * GetPercent read it.
 */
#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0618
#pragma warning disable 0649
#pragma warning disable 0414
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using System;

public class AverageSystem : MonoBehaviour {
	
	public AnimationCurve curve;
	public AnimationCurve curveSurvival;

	public static AverageSystem instance;

	private static string loadedVersion = string.Empty;	//Debug

	/// <summary>
	/// Key of the server-side table; with backend_version 1 this is "average_1".
	/// </summary>
	public static string configName {
		get {
			return "average_"+backend_version.ToString();
		}
	}

	void Awake () {
		instance = this;
	}

	private static Dictionary<string, float> averages;
	private static string cachedRaw;
	public static bool loaded = false;

	public const string localpath = "average";
	private const int backend_version = 1;

	public static void Initialize() {
		ServerConfigs.RegisterCallback(CheckOnline);

		string service = ServerConfigs.GetString(configName);
		if(string.IsNullOrEmpty(service)) {
			TextAsset txtAsset = Resources.Load(localpath) as TextAsset;
			service = txtAsset.text;
		}

		Process(service);
	}

	private static void CheckOnline() {
		string online = ServerConfigs.GetString(configName);
		if(!string.IsNullOrEmpty(online)) {
			Process(online);
		}
	}

	/// <summary>
	/// Ids missing from the table return float.MaxValue rather than throwing.
	/// </summary>
	public float GetAverage(string _id) {
		if(!averages.ContainsKey(_id)) return float.MaxValue;
		else return averages[_id];
	}

	public float GetPercent(int _index, float _time) {
		if(_index >= 0) {
			float avg = GetAverage(Level.levels[_index].id);
			float max = avg*2;
			if(Level.levels[_index].starMarcks != null) {
				max = Level.levels[_index].starMarcks[0]; //1 star threshold
			}
			// avgValue is max divided by twice the average, so with avg 30 and max 60 it is 1, and
			// a time of 30 gives 30/60 = 0.5, evaluated at 1-0.5 for levels.
			float avgValue = 0.5f/(avg/max);
			return curve.Evaluate(1-Mathf.Clamp01((_time*avgValue)/max));
		} else {
			float avg = GetAverage("survival");
			float max = 2;
			float avgValue = 0.5f/(avg/max);
			return curveSurvival.Evaluate(Mathf.Clamp((_time*avgValue)/max, 0, 1));
		}
	}

	/// <summary>
	/// Text is split on tabs and pipes and read as alternating key, value entries; a trailing
	/// unpaired entry is ignored, an unparsable value stores 0, and a repeated key keeps its last
	/// value.
	/// </summary>
	static void Process(string _result) {
		
		string[] result = _result.Split(new char[] {'\t', '|'});
		if(result.Length > 0) {
			averages = new Dictionary<string, float>(120);
			for(int i = 0; i < result.Length-1; i+=2) {
				float av = 0;
				float.TryParse(result[i+1], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out av);
				if(averages.ContainsKey(result[i])) averages[result[i]] = av;
				else averages.Add(result[i], av);
			}
		}
		loaded = true;
	}
}
