/*
 * ScriptableObject asset holding the sound templates and the user-defined trigger names that
 * MelvovexAudio loads from Resources. triggerOptionsUpd builds the option list, with noneTrigger
 * first and then every declared trigger.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MelvovexAudioData : ScriptableObject {
	/// <summary>
	/// LoadData compares this with each sound's version and runs CheckVersion on any sound that
	/// differs.
	/// </summary>
	public const int version = 1;
	public const string noneTrigger = "none";

	[SerializeField] public List<MelvovexAudioSound> sounds;
	[SerializeField] public List<string> triggers;
	[NonSerialized] private string[] triggerOptions;
	[NonSerialized] private List<string> triggerOptionsList;

	public void OnEnable () {
		// Only a null sounds list triggers initialisation, and both lists are then created
		// together.
		if (sounds == null) {
			sounds = new List<MelvovexAudioSound>();
			triggers = new List<string>();
		}

		UpdateTriggerOptions();
	}

	private void UpdateTriggerOptions () {
		triggerOptionsList = triggerOptionsUpd;
		triggerOptions = triggerOptionsList.ToArray();
	}

	private bool unlockTriggers;

	private string tempTrigger = string.Empty;

	/// <summary>
	/// Rebuilt on every read, so each caller gets a new list. "none" at index 0 is always present,
	/// even when triggers is empty.
	/// </summary>
	public List<string> triggerOptionsUpd { get {
		List<string> options = new List<string>();
		options.Add(noneTrigger);
		for (int i = 0; i < triggers.Count; i++)
		{
			options.Add(triggers[i]);
		}

		return options;
	}}

	#region GUI
	private int curWidth;
	private GUIStyle soundName;
	private GUIStyle propertyToggle;
	#endregion
}
