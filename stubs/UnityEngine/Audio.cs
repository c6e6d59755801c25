// Stand-in for the Unity engine: AudioSource (keeps what was played; a clip plays for its length).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;

		// Host/test side: names of the clips played (Play and PlayOneShot), oldest first.
		public IReadOnlyList<string> hostPlayed { get { return played; } }
		List<string> played = new List<string>();   // replaced, never edited, so a clone never shares it

		bool playing;
		float startedAt, playLength;

		public bool isPlaying { get { return playing && Time.time - startedAt < playLength; } }

		public void Play()
		{
			if (clip == null) return;
			played = new List<string>(played) { clip.name };
			playing = true;
			startedAt = Time.time;
			playLength = clip.length;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null) played = new List<string>(played) { clip.name };
		}

		public void Stop() { playing = false; }
	}
}
