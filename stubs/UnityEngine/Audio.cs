// Stand-in for Unity 4's engine: AudioListener, AudioSource and AudioClip; they keep what is played, nothing is heard.

namespace UnityEngine
{
	public class AudioClip : Object
	{
		readonly float _length;

		/// <summary>
		/// A blank clip (missing sound), length seconds long.
		/// </summary>
		public AudioClip(float length = 0f)
		{
			_length = length;
		}

		public float length { get { return _length; } }
	}

	/// <summary>
	/// The listener's master volume: 0 silent, 1 full; nothing is heard here.
	/// </summary>
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		bool _playing;
		bool _paused;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;

		/// <summary>
		/// True after Play until Stop or Pause (clips have no length here).
		/// </summary>
		public bool isPlaying { get { return _playing && !_paused; } }

		/// <summary>
		/// Not in Unity: the clip PlayOneShot last played, for tests.
		/// </summary>
		public AudioClip lastOneShot { get; private set; }

		public void Play()
		{
			_playing = true;
			_paused = false;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
		}

		public void Pause() { _paused = true; }

		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }

		internal override void copyTo(Component copy)
		{
			AudioSource a = (AudioSource)copy;
			a.clip = clip;
			a.loop = loop;
			a.pitch = pitch;
			a.volume = volume;
		}
	}
}
