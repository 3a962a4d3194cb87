/*
 * Serializable template for one sound: its clip and variations, its volume, pitch and pan (taken
 * from the caller when the Auto flag is set, fixed otherwise), loop and delay, and the triggers
 * that start and cancel it. The Get methods resolve the final values for one play. NeedGameOBject
 * decides whether a pooled instance is required. CheckVersion converts the older single-trigger
 * fields into the triggers and triggerCancels lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MelvovexAudioSound
{
	public AudioClip clip;
	public bool volumeAuto = true;
	public float volume = 1.0f;
	public bool pitchAuto = true;
	public bool pitchRandom = true;
	public float pitch = 1.0f;
	public float pitch2 = 1.0f;
	public string namet;
	public string trigger;
	public bool loop;
	public bool music;
	public float delay;
	public bool useDelay;
	public float pan;
	public bool panAuto = true;
	
	public bool fadein;
	public bool fadeout;
	public bool cancel;

	public bool extraTriggers;

	public string triggerCancel;

	public int version;

	public List<MelvovexAudioSoundTrigger> triggers;
	public List<MelvovexAudioSoundTrigger> triggerCancels;

	[NonSerialized] public bool manage;

	public bool variationsEnabled;
	public List<AudioClip> variations;
	
	public bool hide;

	public MelvovexAudioSound () {
		namet = "New Sound";
		variations = new List<AudioClip>();
		triggerCancels = new List<MelvovexAudioSoundTrigger>();

		triggers = new List<MelvovexAudioSoundTrigger>();
		// New sounds start with one "none" play trigger, so triggers[0] exists; Register, Receive
		// and PlaySound all read at least that element.
		triggers.Add(new MelvovexAudioSoundTrigger() {trigger = MelvovexAudioData.noneTrigger, fade = false, fadeTime = 1});
	}
	
	/// <summary>
	/// Trigger lists are deep-copied through MelvovexAudioSoundTrigger.Clone, while clip and
	/// variations share the same AudioClip references. The fields trigger, triggerCancel, fadein,
	/// fadeout, hide and manage are not copied.
	/// </summary>
	public MelvovexAudioSound Clone ()
	{
		MelvovexAudioSound result = new MelvovexAudioSound();
		
		result.namet = namet + " (Clone)";

		result.loop = loop;
		result.music = music;

		result.volume = volume;
		result.volumeAuto = volumeAuto;
		result.pitch = pitch;
		result.useDelay = useDelay;
		result.delay = delay;
		result.pitch2 = pitch2;
		result.pitchAuto = pitchAuto;
		result.pitchRandom = pitchRandom;
		result.pan = pan;
		result.panAuto = panAuto;
		result.extraTriggers = extraTriggers;

		result.triggers = new List<MelvovexAudioSoundTrigger>();
		for (int i=0; i<triggers.Count; i++)
		{
			result.triggers.Add(triggers[i].Clone());
		}

		result.cancel = cancel;

		result.triggerCancels = new List<MelvovexAudioSoundTrigger>();
		for (int i=0; i<triggerCancels.Count; i++)
		{
			result.triggerCancels.Add(triggerCancels[i].Clone());
		}

		result.clip = clip;

		result.variationsEnabled = variationsEnabled;
		result.variations.AddRange(variations);

		result.version = version;
		
		return result;
	}

	public float GetPitch (float _receivedPitch) {
		float result = 0;
		if (pitchAuto)
		{
			result = _receivedPitch;
		}
		else if (pitchRandom)
		{
			// A float range between pitch and pitch2; for example, 0.9 and 1.1 yield any pitch in
			// that span.
			result = UnityEngine.Random.Range(pitch, pitch2);
		}
		else
		{
			result = pitch;
		}

		return result;
	}

	public AudioClip GetClip () {
		AudioClip result;
		if (variationsEnabled) {
			// The integer upper bound is exclusive, so rnd runs from 0 to Count, and the extra
			// slot picks the main clip. With 2 variations, each of the three clips has a
			// one-in-three chance.
			int rnd = UnityEngine.Random.Range(0, variations.Count+1);
			if (rnd == variations.Count) {
				result = clip;
			}
			else {
				result = variations[rnd];
			}
		}
		else {
			result = clip;
		}
		
		return result;
	}

	public float GetPan (float _receivedPan) {
		float result = 0;

		if (panAuto) {
			result = _receivedPan;
		}
		else {
			result = pan;
		}

		return result;
	}

	public float GetVolume (float _receivedVolume) {
		float result = 0;

		if (volumeAuto) {
			result = _receivedVolume;
		}
		else {
			result = volume;
		}

		// Unlike MelvovexAudioInstance.GetVolume, no fade factor applies; this value is used for
		// one-shots.
		result *= (music)? MelvovexAudio.musicVolume : MelvovexAudio.sfxVolume;
		return result;
	}

	public bool NeedGameOBject (float _receivedPitch) {
		bool result = false;

		bool fadeCancel = false;
		if (cancel)
		{
			for (int i = 0; i < triggerCancels.Count; i++)
			{
				fadeCancel = fadeCancel || (triggerCancels[i].fade && triggerCancels[i].fadeTime > 0);
			}
		}


		bool fadeIn = false;
		int limit = (extraTriggers)? triggers.Count : 1;
		for (int i = 0; i < limit; i++)
		{
			fadeIn = fadeIn || (triggers[i].fade && triggers[i].fadeTime > 0);
		}

		result = result || fadeIn;
		result = result || fadeCancel;
		result = result || loop;
		// With random pitch this draws a fresh random value, independent of the pitch the instance
		// later gets from its own GetPitch call.
		result = result || GetPitch(_receivedPitch) != 1;
		// Any cancellable sound needs an instance, which already covers fadeCancel.
		result = result || cancel;
		result = result || (useDelay && delay > 0);

		return result;
	}

	public void CheckVersion () {
		// Only version 0 is migrated: the old trigger, cancel trigger and fade flags become
		// single-entry lists with a one-second fade time.
		if (version == 0)
		{
			triggers = new List<MelvovexAudioSoundTrigger>();
			triggers.Add(new MelvovexAudioSoundTrigger() {trigger = trigger, fade = fadein, fadeTime = 1});

			triggerCancels = new List<MelvovexAudioSoundTrigger>();
			if (cancel)
			{
				triggerCancels.Add(new MelvovexAudioSoundTrigger() {trigger = triggerCancel, fade = fadeout, fadeTime = 1});
			}

			version = MelvovexAudioData.version;
		}
	}
}

[Serializable]
public class MelvovexAudioSoundTrigger {
	public string trigger;
	public bool fade;
	public float fadeTime = 1;

	public MelvovexAudioSoundTrigger Clone () {
		return new MelvovexAudioSoundTrigger() {trigger = trigger, fade = fade, fadeTime = fadeTime};
	}
}
