// Stand-in for Unity's audio: sources keep their clip and play state (a clip "plays" for its length), nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip() { }
		/// <summary>Seconds.</summary>
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, playOnAwake = true;
		float endsAt = -1;
		public bool isPlaying => endsAt >= 0 && (loop || Time.unscaledTime < endsAt);
		/// <summary>
		/// Unlike Unity, which will not play a disabled AudioSource, this stub plays regardless of
		/// enabled.
		/// </summary>
		public void Play() => endsAt = clip == null ? -1 : Time.unscaledTime + clip.length;
		public void Stop() => endsAt = -1;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}
}
