/*
 * Loads the current language's strings as one tab-separated list and serves them by 1-based number
 * or by an offset under a named '##' section header. Initialize picks the language from the saved
 * preference or the system language, and prefers a server-config copy over the bundled resource.
 * It re-splits only when the text changed. It registers with ServerConfigs once, so a later config
 * update re-runs Initialize and refreshes every LocalizedText. Returned strings have escaped
 * newlines expanded and '#singular|plural#' segments resolved.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Localization {

	public const int langCount = 3;

	/// <summary>
	/// Spanish maps to 1, Portuguese to 2 and any other system language to 0, matching FileName's
	/// cases.
	/// </summary>
	public static int GetLang() {
		int currentLanguage = (Application.systemLanguage == SystemLanguage.Spanish) ? 1 : 0;

		currentLanguage = (Application.systemLanguage == SystemLanguage.Portuguese) ? 2 : currentLanguage;

		return currentLanguage;
	}

	public const int backend_version = 1;

#region files
	/// <summary>
	/// Numbers outside 0 to 2 fall back to the English resource name.
	/// </summary>
	public static string FileName(int _lang) {
		string filename = "L_EN";
		switch (_lang)
		{
			case 0:
				filename = "L_EN";
				break;
			case 1:
				filename = "L_ES";
				break;
			case 2:
				filename = "L_PT";
				break;
		}
		return filename;
	}
#endregion

	public static string[] texts;
	public static Dictionary<string, int> indexes;
	public static bool Initialize() {
		bool changed = false;
		ServerConfigs.Initialize();
		PrefInt langPref = Options.language;
		if (langPref == null) {
			langPref = new PrefInt("language", Pref.MergeType.Local, Localization.GetLang(), true);
		}
		string filename = FileName(langPref.content);
		// The server key is the file name plus backend_version, for example L_ES_1. An empty
		// result falls back to the bundled TextAsset.
		string language = ServerConfigs.GetString(filename + "_" + Localization.backend_version, string.Empty);
		if (string.IsNullOrEmpty(language)) {
			TextAsset asset = Resources.Load(filename) as TextAsset;
			language = asset.text;
		}
		// Comparing against current skips re-splitting and reports no change, so CheckOnline
		// refreshes labels only when the text differs.
		if (language != current) {
			current = language;
			texts = language.Split('\t');
			Filter();
			changed = true;
		}
		if (!configRegistered) {
			configRegistered = true;
			ServerConfigs.RegisterCallback(CheckOnline);
		}
		return changed;
	}
	private static void CheckOnline() {
		if (Initialize()) {
			LocalizedText.RefreshAll();
		}
	}
	private static bool configRegistered = false;
	/// <summary>
	/// Expands literal \n escapes and records each '##' header. The key drops the first three
	/// characters and trailing whitespace, and the value is the header's position plus 2. A
	/// repeated header name makes Dictionary.Add throw.
	/// </summary>
	private static void Filter() {
		indexes = new Dictionary<string, int>();
		for (int tt = 0; tt < texts.Length; tt++) {
			string text = texts[tt];
			texts[tt] = text.Replace("\\n", "\n");
			if (text.StartsWith("##")) {
				indexes.Add(texts[tt].Substring(3).TrimEnd(), tt + 2);				
			}
		}
	}

	public static string GetText(string _index, int _id, bool _plural = false) {
		if (texts == null) {
			Localization.Initialize();
		}
		if (string.IsNullOrEmpty(_index)) {
			return GetText(_id, _plural);
		}
		// With a header at position 4, indexes holds 6, so _id 0 reads texts[5], the entry right
		// after the header. An unknown _index throws KeyNotFoundException.
		int i = indexes[_index];
		return GetText(i + _id, _plural);
	}

	/// <summary>
	/// _id is 1-based, so 1 reads texts[0]. Zero logs an error and returns ERR, and numbers past
	/// the end return NOT FOUND.
	/// </summary>
	public static string GetText(int _id, bool _plural = false) {
		if (_id == 0) {
			Debug.LogError("!!!");
			return "ERR";
		}
		if (texts == null) {
			Localization.Initialize();
		}
		string s = "NOT FOUND";
		if (texts.Length > _id - 1) {
			s = texts[_id - 1];
			s = FilterPlural(s, _plural);
		}
		return s;
	}

	/// <summary>
	/// Wraps every character that ToUpper leaves unchanged, apart from spaces and newlines, in a
	/// rich-text size tag, so digits and punctuation are wrapped too. With _special the size scales
	/// by Screen.height / 747, so 130 on a 1494-pixel-high screen becomes 260.
	/// </summary>
	public static string GetCapitalized(int _id, int _size, bool _special, string _index = "") {
		List<char> uppercaseLetters = new List<char>();
		uppercaseLetters.AddRange(new char[]{'A', 'B', 'C', 'D', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'X', 'Y', 'Z', 'Ñ', 'Ç', '¡', '!', 'É'});
		List<char> notReplaceSize = new List<char>();
		notReplaceSize.AddRange(new char[]{'\n', ' '});
		string baseString = GetText(_index, _id, false);
		string outputString = string.Empty;
		float size = _size;
		if (_special) {
			size = _size * (Screen.height / 747.0f);
		}
		string addSize = "<size=" + Mathf.RoundToInt(size) + ">";
		for (int cc = 0; cc < baseString.Length; cc++) {
			string next = string.Empty;
			if (baseString[cc].ToString().ToUpper() == baseString[cc].ToString() && !notReplaceSize.Contains(baseString[cc])) {
				next = addSize + baseString[cc].ToString() + "</size>";
			} else {
				next = baseString[cc].ToString();
			}
			outputString += next;
		}
		return outputString;
	}

	/// <summary>
	/// Pairs '#' marks in order and replaces each enclosed segment, marks included, with
	/// PickPlural's choice. An unpaired final '#' is left as it is.
	/// </summary>
	private static string FilterPlural(string _s, bool _plural) {
		if (!_s.Contains("#")) {
			return _s;
		}
		List<string> replaces = new List<string>();
		List<string> reps = new List<string>();

		int lastSplit = -1;
		bool cut = false;
		for (int ss = 0; ss < _s.Length; ss++) {
			char c = _s[ss];
			if (c == '#') {
				if (!cut) {
					lastSplit = ss;
					cut = true;
				} else {
					string morce = _s.Substring(lastSplit, (ss + 1 - lastSplit));
					replaces.Add(morce);
					reps.Add(PickPlural(morce, _plural));
					cut = false;
				}
			}
		}

		for (int ss = 0; ss < replaces.Count; ss++) {
			_s = _s.Replace(replaces[ss], reps[ss]);
		}
		return _s;
	}

	/// <summary>
	/// Splits at the last '|' after the opening mark: '#child|children#' gives child when singular
	/// and children when plural. A segment without '|' comes back unchanged, marks and all.
	/// </summary>
	private static string PickPlural(string _morce, bool _plural) {
		int internalSplit = -1;

		for (int cc = 1; cc < _morce.Length; cc++) {
			if (_morce[cc] == '|') {
				internalSplit = cc;
			}
		}

		if (internalSplit < 0) {
			return _morce;
		}

		string choosen = string.Empty;

		if (_plural) {
			choosen = _morce.Substring(internalSplit + 1, _morce.Length - (2 + internalSplit));
		} else {
			choosen = _morce.Substring(1, internalSplit - 1);
		}
		return choosen;
	}

	/// <summary>
	/// Last loaded text, which Initialize compares against to detect a change.
	/// </summary>
	private static string current = string.Empty;
}
