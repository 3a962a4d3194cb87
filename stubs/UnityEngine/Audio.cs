// Stand-in for Unity's audio (AudioSource, AudioClip, AudioMixerGroup): nothing is played; Play and PlayOneShot print "[audio] play <clip>"
// when it would be heard (a looping source that is played silent is printed once its volume makes it heard).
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
		bool m_Playing, m_Heard;
		float m_Volume = 1f;
		// below one step of 16-bit sound nothing is heard
		static bool Audible(float volume) { return volume >= 1f / 32768; }
		public AudioClip clip { get; set; }
		public float volume { get { return m_Volume; } set { m_Volume = value; if (isPlaying && !m_Heard) Print(); } }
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
			m_Heard = false;
			Print();
		}
		void Print() { if (Audible(volume)) { m_Heard = true; Console.WriteLine("[audio] play " + clip.name); } }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null && Audible(volume * volumeScale)) Console.WriteLine("[audio] play " + clip.name);
		}

		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
	}
}
