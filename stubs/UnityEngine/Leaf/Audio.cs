// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener): silent playback that lasts as long as the clip, in unscaled time.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{

		AudioClip()
		{
		}

		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		float m_EndTime;

		public AudioClip clip { get; set; }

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
			m_EndTime = clip != null ? Time.unscaledTime + Mathf.Max(0f, delay) + clip.length : 0f;
		}

		public void Stop()
		{
			m_EndTime = 0f;
		}

		internal override string HostDescribe()
		{
			return "AudioSource clip=" + (clip != null ? clip.name : "none") + " playing=" + isPlaying + " enabled=" + enabled;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
