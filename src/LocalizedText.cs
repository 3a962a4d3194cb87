/*
 * Unity component that fills the Text on its own GameObject from Localization. It joins a static
 * registry on its first Initialize, so RefreshAll can re-render every live label after the
 * language text changes.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class LocalizedText : MonoBehaviour {

	public int id;
	public string index = string.Empty;
	public string suffix = string.Empty;
	public bool upperCase;
	public bool capitalized;
	public bool capitalizedSP;
	public int capitalizedSize = 130;

	public bool special;

	private bool setup = false;

	public static List<LocalizedText> all;

	Text m_text;

	Text text {
		get {
			if (m_text == null) {
				m_text = GetComponent<Text>();
			}
			return m_text;
		}
	}

	private void Start () {
		Initialize();
	}

	/// <summary>
	/// The setup flag keeps repeated calls from registering the same component twice.
	/// </summary>
	public void Initialize() {
		Refresh();

		if (!setup) {
			if (all == null) {
				all = new List<LocalizedText>();
			}
			all.Add(this);
			setup = true;
		}
	}

	public void Refresh() {
		// A negative id leaves the label untouched.
		if (id >= 0) {
			string source = string.Empty;
			if (capitalized) {
				source = Localization.GetCapitalized(id, capitalizedSize, capitalizedSP, index);
			} else {
				source = Localization.GetText(index, id);
			}
			if (upperCase) {
				source = source.ToUpper();
			}
			source += suffix;
			if (text.text != source) {
				text.text = source;
			}
		}
	}

	public static void RefreshAll() {
		// Walking backwards lets destroyed components, which compare equal to null in Unity, be
		// removed without skipping entries.
		for (int ii = all.Count - 1; ii >= 0; ii --) {
			if (all[ii] != null) {
				all[ii].Refresh();
			} else {
				all.RemoveAt(ii);
			}
		}
	}
}
