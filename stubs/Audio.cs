// Stand-in for the engine (UnityEngine): audio sources and clips as plain state (no sound is made).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	/// <summary>Play starts its clip, which plays for the clip's length (scaled by pitch) unless it loops.
	/// playCount and lastPlayedClip let the host read what was played (Play and PlayOneShot).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, playOnAwake = true;
		public bool isPlaying { get; private set; }
		public int playCount;
		public AudioClip lastPlayedClip;

		public void Play()
		{
			time = 0f;
			isPlaying = clip != null;
			playCount++;
			lastPlayedClip = clip;
		}

		// As in the engine, a playOnAwake source with a clip starts whenever it becomes enabled, and stops when disabled.
		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() { isPlaying = false; }

		public void Stop() { isPlaying = false; time = 0f; }

		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
		{
			playCount++;
			lastPlayedClip = oneShot;
		}

		protected internal override void EngineFrameStep(float dt)
		{
			if (!isPlaying) return;
			time += dt * Mathf.Abs(pitch);
			if (time >= clip.length)
			{
				if (loop) time = clip.length > 0f ? time % clip.length : 0f;
				else Stop();
			}
		}
	}
}
