/*
 * Routes named string triggers to sound entries and plays them, either as one-shots on a shared
 * AudioSource or through pooled per-sound GameObjects. Awake sets the static instance, creates the
 * shared source if none is assigned, and loads the data asset from Resources. LoadData then builds
 * the trigger-to-entry table and reconciles the entry list against the asset's sounds. Each entry
 * registers itself in that table under its play and cancel triggers, so ReceiveEvent only looks up
 * the trigger and forwards it. Update ticks every entry each frame, and finished instances go to
 * freeInstances for reuse by GetSoundInstance.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class MelvovexAudio : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake. WEvent, GetSoundInstance and every entry reach the manager through it, so
	/// Awake must have run before any of them is used.
	/// </summary>
	public static MelvovexAudio instance = null;

	/// <summary>
	/// Global multipliers applied by the GetVolume methods of sounds and instances: music sounds
	/// use musicVolume, all others use sfxVolume.
	/// </summary>
	public static float sfxVolume;
	public static float musicVolume;

	private MelvovexAudioData data;

	/// <summary>
	/// Maps each trigger name to the entries listening for it, for both starting and cancelling.
	/// LoadData adds the keys, and Register indexes this dictionary directly, so an entry whose
	/// trigger is not a key throws there.
	/// </summary>
	public Dictionary<string, List<MelvovexAudioSoundEntry>> subscription;
	public List<MelvovexAudioSoundEntry> sounds;
	/// <summary>
	/// Pool of disabled instances, filled by MelvovexAudioInstance.ReturnObject and drained by
	/// GetSoundInstance.
	/// </summary>
	public List<MelvovexAudioInstance> freeInstances;
	public AudioSource source;
	public AudioMixerGroup mixer;

	void Awake ()
	{
		instance = this;

		// The source is only created and configured when none was assigned; an assigned source
		// keeps its own mixer and playOnAwake settings.
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			source.outputAudioMixerGroup = mixer;
			source.playOnAwake = false;
		}

		sounds = new List<MelvovexAudioSoundEntry>();
		subscription = new Dictionary<string, List<MelvovexAudioSoundEntry>>();
		freeInstances = new List<MelvovexAudioInstance>();

		// The collections must exist before Reload, because LoadData fills subscription and
		// sounds.
		Reload();
	}

	/// <summary>
	/// Can be called again at runtime: LoadData keeps existing keys and reconciles current entries
	/// instead of rebuilding them.
	/// </summary>
	public void Reload ()
	{
		LoadData((MelvovexAudioData)Resources.Load("MelvovexAudio/data", typeof(MelvovexAudioData)));
	}

	void Update ()
	{
		for (int i=0; i<sounds.Count; i++)
		{
			sounds[i].Update(Time.deltaTime);
		}
	}

	/// <summary>
	/// Pan 0, volume 1 and pitch 1 are neutral values, which templates with the Auto flags pass
	/// through unchanged.
	/// </summary>
	public static void WEvent (string _trigger, float _pan = 0, float _volume = 1, float _pitch = 1) {
		instance.ReceiveEvent(_trigger, _pan, _volume, _pitch);
	}

	public void ReceiveEvent (string _trigger, float _pan = 0, float _volume = 1, float _pitch = 1) {
		// An unknown trigger is only logged; nothing plays.
		if (subscription.ContainsKey(_trigger))
		{
			for (int i=0; i<subscription[_trigger].Count; i++)
			{
				subscription[_trigger][i].Receive(_trigger, _pan, _volume, _pitch);
			}
		}
		else
		{
			Debug.LogError("[WOLOAUDIO] Unrecognized trigger: " + _trigger);
		}
	}

	/// <summary>
	/// Sends each matching entry its own first trigger, so only entries using this template react.
	/// </summary>
	public void PlaySound(MelvovexAudioSound _sound)
	{
		for (int i=0; i<sounds.Count; i++)
		{
			if (sounds[i].template == _sound)
			{
				sounds[i].Receive(sounds[i].template.triggers[0].trigger, 0, 1, 1);
			}
		}
	}

	public void CancelSound(MelvovexAudioSound _sound)
	{
		for (int i=0; i<sounds.Count; i++)
		{
			// Requires cancel to be on and at least one cancel trigger to exist; only the first
			// cancel trigger is sent.
			if (sounds[i].template == _sound && _sound.cancel && _sound.triggerCancels.Count > 0)
			{
				sounds[i].Receive(sounds[i].template.triggerCancels[0].trigger, 0, 1, 1);
			}
		}
	}

	private void LoadData (MelvovexAudioData _data)
	{
		// The keys are "none" plus every declared trigger. Keys already present are kept, so a
		// trigger dropped from the data stays in the table.
		List<string> trigger_options = _data.triggerOptionsUpd;
		for (int i=0; i<trigger_options.Count; i++)
		{
			if (!subscription.ContainsKey(trigger_options[i]))
			{
				subscription.Add(trigger_options[i], new List<MelvovexAudioSoundEntry>());
			}
		}

		// Starts as every current entry. Each entry matched to a sound in the new data is updated
		// and taken off, and the entries left at the end have no sound in the new data.
		List<MelvovexAudioSoundEntry> remove_queue = new List<MelvovexAudioSoundEntry>();
		remove_queue.AddRange(sounds);

		for (int i=0; i<_data.sounds.Count; i++)
		{
			// Older sound formats are upgraded in place before matching, so Register sees the
			// triggers lists.
			if (_data.sounds[i].version != MelvovexAudioData.version)
				_data.sounds[i].CheckVersion();

			bool found = false;
			// Walks backwards so RemoveAt leaves the unvisited indices valid. Matching is by
			// reference equality on the template.
			for (int j=remove_queue.Count-1; j>=0; j--)
			{
				if (remove_queue[j].template == _data.sounds[i])
				{
					found = true;
					remove_queue[j].UpdateTemplate(_data.sounds[i]);
					remove_queue.RemoveAt(j);
				}
			}
			if (!found)
			{	
				sounds.Add(new MelvovexAudioSoundEntry(_data.sounds[i]));
			}
		}
		// Remove unregisters the entry and cancels its playing instances before it leaves the
		// list.
		for (int i=0; i<remove_queue.Count; i++)
		{
			remove_queue[i].Remove();
			sounds.Remove(remove_queue[i]);
		}
	}
	
	/// <summary>
	/// Reuses the oldest free instance when one exists; otherwise it creates a child GameObject at
	/// the manager's position. The caller must call Setup, which re-enables the source.
	/// </summary>
	public MelvovexAudioInstance GetSoundInstance() {
		MelvovexAudioInstance new_instance = null;
		if (freeInstances.Count > 0)
		{
			new_instance = freeInstances[0];
			freeInstances.RemoveAt(0);
			return new_instance;
		}

		new_instance = new GameObject("MelvovexSound").AddComponent<MelvovexAudioInstance>();
		new_instance.transform.parent = instance.transform;
		new_instance.transform.position = instance.transform.position;
		return new_instance;
	}


	/// <summary>
	/// One per sound in the data: it holds the template and the instances currently playing it.
	/// </summary>
	public class MelvovexAudioSoundEntry {
		public MelvovexAudioSound template;
		public List<MelvovexAudioInstance> instances;

		public MelvovexAudioSoundEntry (MelvovexAudioSound _template) {
			template = _template;
			instances = new List<MelvovexAudioInstance>();
			Register();
		}

		/// <summary>
		/// Unregister has to read the old template's triggers, so it runs before the template is
		/// replaced.
		/// </summary>
		public void UpdateTemplate(MelvovexAudioSound _template) {
			Unregister();
			template = _template;
			Register();
		}

		public void Update (float _deltaTime)
		{
			// Walks backwards so removal keeps indices valid. The source is checked twice because
			// AudioUpdate can disable it through ReturnObject in the same pass.
			for (int i=instances.Count-1; i>=0; i--)
			{
				if (instances[i].source.enabled)
				{
					instances[i].AudioUpdate(_deltaTime);
				}
				if (!instances[i].source.enabled)
				{
					instances.RemoveAt(i);
				}
			}
		}

		public void Remove() {
			Unregister();
			for (int i=instances.Count-1; i>=0; i--)
			{
				instances[i].Cancel(MelvovexAudioData.noneTrigger);
			}
		}

		private void Unregister () {
			// Only the first trigger counts unless extraTriggers is set; for example, with three
			// triggers and extraTriggers false, limit is 1. Register and Receive use the same
			// rule, so subscriptions match.
			int limit = (template.extraTriggers)? template.triggers.Count : 1;
			for (int i=0; i<limit; i++)
			{
				MelvovexAudio.instance.subscription[template.triggers[i].trigger].Remove(this);
			}

			if (template.cancel)
			{
				for (int i=0; i<template.triggerCancels.Count; i++)
				{
					MelvovexAudio.instance.subscription[template.triggerCancels[i].trigger].Remove(this);
				}
			}
		}

		/// <summary>
		/// One trigger can be both a play trigger and a cancel trigger for the same sound.
		/// </summary>
		public void Receive (string _trigger, float _pan, float _volume, float _pitch)
		{
			bool new_sound = false;
			bool free = instances.Count == 0;
			bool cancel_trigger = false;
			bool sound_trigger = false;

			// Check cancel condition	
			if (template.cancel)
			{
				for (int i=0; i<template.triggerCancels.Count; i++)
				{
					cancel_trigger = cancel_trigger || _trigger == template.triggerCancels[i].trigger;
				}
			}

			// Check sound condition
			int limit = (template.extraTriggers)? template.triggers.Count : 1;
			for (int i=0; i<limit; i++)
			{
				sound_trigger = sound_trigger || _trigger == template.triggers[i].trigger;
			}

			// Construye nuevo sonido
			if (sound_trigger)
			{
				// new_sound is true only when nothing was playing, and then a trigger that is also
				// a cancel trigger starts the sound without cancelling. Otherwise the cancel pass
				// below also reaches the instance that StartSound just added or replayed.
				new_sound = free;
				StartSound(_pan, _volume, _pitch, _trigger);

			}
			

			// Atiende los cancel
			if (!new_sound && template.cancel) {
				if (cancel_trigger)
				{
					for (int i=instances.Count-1; i>=0; i--)
					{
						// Cancel lowers the instance's semaphore; only at zero does the instance
						// fade out or return to the pool. It leaves this list only if its source
						// is now disabled; a fading instance stays until Update sees it disabled.
						instances[i].Cancel(_trigger);
						if (!instances[i].source.enabled) {
							instances.RemoveAt(i);
						}
					}
				}
			}
		}

		public void StartSound(float _pan, float _volume, float _pitch, string _trigger) {
			// A pooled instance is used for fades, loops, pitch other than 1, cancellable sounds,
			// a delay or a non-zero pan. Otherwise the shared source plays a one-shot that is not
			// tracked in instances.
			if (template.NeedGameOBject(_pitch) || template.GetPan(_pan) != 0)
			{
				if (template.loop)
				{
					// A looping sound keeps at most one instance: a repeated trigger calls Replay
					// on it instead of adding another.
					if (instances.Count > 0)
					{
						instances[0].Replay(_pan, _volume, _pitch, _trigger);
					}
					else
					{
						MelvovexAudioInstance soundInstance = MelvovexAudio.instance.GetSoundInstance();
						soundInstance.Setup(template, _pan, _volume, _pitch, _trigger);
						instances.Add(soundInstance);
					}
				}
				else
				{
					MelvovexAudioInstance soundInstance = MelvovexAudio.instance.GetSoundInstance();
					soundInstance.Setup(template, _pan, _volume, _pitch, _trigger);
					instances.Add(soundInstance);
				}
			}
			else
			{
				// The pan is 0 on this branch, because a non-zero pan takes the branch above.
				// template.GetVolume already applies the global multiplier.
				MelvovexAudio.instance.source.panStereo = template.GetPan(_pan);
				MelvovexAudio.instance.source.PlayOneShot(template.GetClip(), template.GetVolume(_volume));
			}
		}

		private void Register () {
			int limit = (template.extraTriggers)? template.triggers.Count : 1;
			for (int i=0; i<limit; i++)
			{
				MelvovexAudio.instance.subscription[template.triggers[i].trigger].Add(this);
			}

			if (template.cancel)
			{
				for (int i=0; i<template.triggerCancels.Count; i++)
				{
					MelvovexAudio.instance.subscription[template.triggerCancels[i].trigger].Add(this);
				}
			}
		}
	}
}
