// Stand-in for the Unity engine: AudioSource (what was played goes to Host.Played; a clip plays for its length).

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;

		bool playing;
		float startedAt, playLength;

		public bool isPlaying { get { return playing && Time.time - startedAt < playLength; } }

		public void Play()
		{
			if (clip == null) return;
			Host.Played.Add(clip.name);
			playing = true;
			startedAt = Time.time;
			playLength = clip.length;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) Host.Played.Add(clip.name);
		}

		public void Stop() { playing = false; }
	}
}
