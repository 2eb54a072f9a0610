// Stand-in for Unity 4's audio (AudioClip, AudioSource): nothing is heard; each clip played or
// stopped is printed.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Only blank placeholder clips are shipped, so every clip lasts 0 s.
		public float length { get { return 0f; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public void Play()
		{
			if (clip != null) Engine.Print("[sound] play " + clip.name);
		}

		public void Stop()
		{
			if (clip != null) Engine.Print("[sound] stop " + clip.name);
		}

		public void PlayOneShot(AudioClip clip)
		{
			Engine.Print("[sound] once " + clip.name);
		}
	}
}
