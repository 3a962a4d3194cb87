// Stand-in for Unity's audio (AudioSource, AudioClip, AudioMixerGroup): nothing is played; Play and PlayOneShot print "[audio] play <clip>".
using System;

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
	public enum FFTWindow { Rectangular }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		bool m_Playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float panStereo { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		// a clip has no length here: only a looping one keeps playing
		public bool isPlaying { get { return m_Playing && loop; } }
		internal override void Message(string name) { if (name == "OnDisable") m_Playing = false; }

		public void Play()
		{
			if (clip == null) return;
			m_Playing = true;
			Console.WriteLine("[audio] play " + clip.name);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) Console.WriteLine("[audio] play " + clip.name);
		}

		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
	}
}
