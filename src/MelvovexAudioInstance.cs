/*
 * One pooled, playing copy of a sound with its own AudioSource, supporting a start delay, fade-in,
 * fade-out and reuse. Setup starts it, the owning entry's AudioUpdate advances the delay and fades
 * each frame, and Cancel begins a fade-out or releases it. ReturnObject disables the source and
 * puts the object back in MelvovexAudio.freeInstances. A disabled source is the signal entries use
 * to drop the instance.
 */
using UnityEngine;

public class MelvovexAudioInstance : MonoBehaviour {
	public AudioSource source;

	private MelvovexAudioSound template;

	private float receivedPan;
	private float receivedVolume;
	private float receivedPitch;

	private float max_fadeout;
	private float fadeout;
	private float fadein;
	private float max_fadein;

	private float delay;

	/// <summary>
	/// Counts outstanding plays. Setup adds one, and Cancel or a finished non-looping clip removes
	/// one; at zero or below the instance is released. Starting a fade-out adds one back, so the
	/// instance survives until the fade ends.
	/// </summary>
	private int semaphore;

	private void Refresh () {
		source.clip = template.GetClip();
		source.loop = template.loop;
		
		source.pitch = template.GetPitch(receivedPitch);
		source.volume = GetVolume();
		source.panStereo = template.GetPan(receivedPan);
	}

	public void Setup (MelvovexAudioSound _template, float _pan, float _volume, float _pitch, string _trigger) {
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			source.outputAudioMixerGroup = MelvovexAudio.instance.mixer;
			source.playOnAwake = false;
		}

		semaphore++;
		template = _template;

		fadeout = 0;
		fadein = 0;
		delay = 0;

		int limit = (template.extraTriggers)? template.triggers.Count : 1;
		for (int i = 0; i < limit; i++)
		{
			if (_trigger == template.triggers[i].trigger && template.triggers[i].fade)
			{
				max_fadein = template.triggers[i].fadeTime;
				// fadein counts down from max_fadein, and volume scales by 1 - fadein/max_fadein.
				// With fadeTime 2, after 0.5 s the volume is 0.25 of full.
				fadein = max_fadein;
			}
		}

		receivedPan = _pan;
		receivedVolume = _volume;
		receivedPitch = _pitch;

		if (template.useDelay) {
			delay = template.delay;
		}

		Refresh();

		source.enabled = true;
		// When a delay is pending, Play is deferred to AudioUpdate, which calls it once the delay
		// runs out.
		if (!template.useDelay || delay <= 0) {
			source.Play();
		}
	}

	/// <summary>
	/// Only acts during a fade-out: it stops the fade and, for a fading trigger, resumes the
	/// fade-in from the same level. For example, fadeout 0.25 of max 1 gives volume 0.25; with a
	/// refade time of 2, fadein becomes 1.5, and 1 - 1.5/2 = 0.25.
	/// </summary>
	public void Replay (float _pan, float _volume, float _pitch, string _trigger) {
		if (fadeout > 0)
		{
			bool refade = false;
			float refadeTime = 0;

			int limit = (template.extraTriggers)? template.triggers.Count : 1;
			for (int i = 0; i < limit; i++)
			{
				if (template.triggers[i].trigger == _trigger && template.triggers[i].fade)
				{
					refade = true;
					refadeTime = template.triggers[i].fadeTime;
				}
			}

			if (refade)
			{
				max_fadein = refadeTime;
				fadein = (1 - fadeout/max_fadeout)*max_fadein;
			}
			
			fadeout = 0;
		}
	}
	
	public void Cancel (string _trigger) {
		semaphore--;
		if (semaphore <= 0) {
			float result = 0;

			for (int i = 0; i < template.triggerCancels.Count; i++)
			{
				if (_trigger == template.triggerCancels[i].trigger && template.triggerCancels[i].fade)
				{
					result = template.triggerCancels[i].fadeTime;
				}
			}

			// While a delay is still pending, the instance is released at once instead of fading.
			if (result > 0 && delay <= 0)
			{
				max_fadeout = result;
				fadeout = result;
				semaphore++;
			}
			else
			{
				ReturnObject();
			}
		}
	}

	public float GetVolume () 
	{
		float result = 0;

		if (template.volumeAuto) {
			result = receivedVolume;
		}
		else {
			result = template.volume;
		}

		// Fade-in takes precedence; the two fade factors never combine.
		if (fadein > 0) {
			result *= 1-(fadein/max_fadein);
		}
		else if (fadeout > 0) {
			result *= (fadeout/max_fadeout);
		}

		result *= (template.music)? MelvovexAudio.musicVolume : MelvovexAudio.sfxVolume;

		return result;
	}

	public void ReturnObject () {
		if (source.enabled) {
			semaphore = 0;
			source.enabled = false;
			MelvovexAudio.instance.freeInstances.Add(this);
		}
	}

	public void AudioUpdate (float _deltaTime) {
		if (template.useDelay && delay > 0) {
			delay -= _deltaTime;
			if (delay <= 0 && !source.isPlaying) {
				source.Play();
			}
		}
		else
		{	
			if (fadeout > 0) {
				fadeout -= _deltaTime;
				if (fadeout <= 0) {
					ReturnObject();
				}
			}
			if (fadein > 0) {
				fadein -= _deltaTime;
			}
			if (!template.loop && !source.isPlaying && source.enabled) {
				semaphore--;
			}
			if (semaphore <= 0 && !source.isPlaying) {
				ReturnObject();
			}

			source.volume = GetVolume();
		}
	}
}
