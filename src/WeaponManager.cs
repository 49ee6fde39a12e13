/*
 * Base class for weapon owners. It holds the bullet spawn point, audio source, network handle and
 * weapons prefab, and its ConsumeAmmo grants every request in full.
 */
using UnityEngine;

namespace Oblerio
{
	public class WeaponManager : MonoBehaviour
	{
		public Transform BulletSpawnPosition;
		public AudioSource AudioSource;
		[HideInInspector]
		public NetworkObject net;
		public GameObject WeaponsPrefab;

		public virtual int ConsumeAmmo(int count) 
		{ 
			return count; 
		}
	}
}
