/*
 * Holds the game's sound clips and plays them by name. The last SoundManager to wake is the one
 * used; without one, or for an empty name, Play does nothing.
 */
using UnityEngine;

namespace Oblerio
{
	public class SoundManager : MonoBehaviour
	{
		public AudioClip[] Sounds = new AudioClip[0];

		static SoundManager instance;

		void Awake()
		{
			instance = this;
		}

		void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		public static void Play(string name, Vector3 point)
		{
			if (instance == null || string.IsNullOrEmpty(name))
				return;

			foreach (var clip in instance.Sounds)
			{
				if (clip != null && clip.name == name)
				{
					AudioSource.PlayClipAtPoint(clip, point);
					return;
				}
			}

			Debug.LogWarning("[SoundManager] no sound named " + name);
		}
	}
}
