// A plain stand-in written for this project for Unity's audio: AudioClip and AudioSource.
// No sound is made; each play prints one line naming the clip through Debug.Log.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;

		/// <summary>True from Play or PlayOneShot until Stop (or until the source is disabled).</summary>
		public bool isPlaying
		{
			get { return playing; }
		}

		[System.NonSerialized] bool playing;

		public void Play()
		{
			if (clip == null) return;
			if (!CanPlay()) return;
			Report(clip, transform.position);
			playing = true;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null) return;
			if (!CanPlay()) return;
			Report(clip, transform.position);
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		/// <summary>Plays the clip at a point in the world, apart from any source.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip == null) return;
			Report(clip, position);
		}

		bool CanPlay()
		{
			if (isActiveAndEnabled) return true;
			Debug.LogWarning("Can not play a disabled audio source");
			return false;
		}

		static void Report(AudioClip clip, Vector3 position)
		{
			var c = System.Globalization.CultureInfo.InvariantCulture;
			Debug.Log("[Audio] play " + clip.name + " at (" + position.x.ToString("F2", c) + ", "
				+ position.y.ToString("F2", c) + ", " + position.z.ToString("F2", c) + ")");
		}

		void OnDisable()
		{
			playing = false;
		}
	}
}
