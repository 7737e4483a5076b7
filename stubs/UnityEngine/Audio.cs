// Stand-in for the engine's audio components: a source records what it plays (playing while its clip lasts, or until stopped when looping); the listener holds the master volume.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		float startedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return startedAt >= 0f && clip != null && (loop || Time.time - startedAt < clip.length); } }
		public AudioClip lastOneShot { get; private set; }

		public void Play() { startedAt = Time.time; }
		public void Stop() { startedAt = -1f; }
		public void Pause() { startedAt = -1f; }
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
