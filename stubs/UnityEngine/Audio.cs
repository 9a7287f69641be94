// Stand-in for the Unity engine: audio (AudioSource, AudioClip, UnityEngine.Audio). Blank: a
// source keeps its settings and plays nothing, so it is never playing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Stop() { }
		/// <summary>
		/// volumeScale is ignored here, unlike Unity, which scales the one-shot's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}

// gameUI.cs imports UnityEngine.Audio without using a type of it.
namespace UnityEngine.Audio
{
	public class AudioMixer : Object { }
}
