// Stand-in for the engine (UnityEngine): audio sources and clips as plain state (no sound is made).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>Play starts its clip, which plays for the clip's length (scaled by pitch) unless it loops.
	/// playCount lets the host read how often a clip was played (Play and PlayOneShot).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, playOnAwake = true;
		public bool isPlaying { get; private set; }
		public int playCount;

		public void Play()
		{
			time = 0f;
			isPlaying = clip != null;
			playCount++;
		}

		// As in the engine, a playOnAwake source with a clip starts whenever it becomes enabled, and stops when disabled.
		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() { isPlaying = false; }

		public void Stop() { isPlaying = false; time = 0f; }

		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { playCount++; }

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
