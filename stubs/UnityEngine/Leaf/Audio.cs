// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener): silent playback that lasts as long as the clip, in unscaled time.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;

		AudioClip()
		{
		}

		public float length
		{
			get { return m_Length; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_EndTime;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		/// <summary>True from Play (or PlayDelayed, delay included) until the clip's length has passed.</summary>
		public bool isPlaying
		{
			get { return Time.unscaledTime < m_EndTime; }
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			m_EndTime = m_Clip != null ? Time.unscaledTime + Mathf.Max(0f, delay) + m_Clip.length : 0f;
		}

		public void Stop()
		{
			m_EndTime = 0f;
		}

		internal override string HostDescribe()
		{
			return "AudioSource clip=" + (m_Clip != null ? m_Clip.name : "none") + " playing=" + isPlaying + " enabled=" + enabled;
		}
	}

	public class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = value; }
		}
	}
}
