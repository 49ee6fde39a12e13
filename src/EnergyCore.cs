/*
 * Implements IHitHandler so only melee hits count: ApplyHit returns false for any other hit, and
 * true once the core is destroyed.
 */
using System;
using UnityEngine;

namespace Oblerio
{
	public class EnergyCore : MonoBehaviour, IHitHandler
	{
		public event Action<EnergyCore> Destroyed;
		public GameObject DestroyFXPrefab;


		public bool ApplyHit(int source_id, HitSourceType source_type, Vector3 source, Vector3 direction,
							 Vector3 point, int amount)
		{
			if (source_type != HitSourceType.Melee)
				return false;

			var fx = Instantiate(DestroyFXPrefab, transform.position, transform.rotation);
			Destroy(fx, 1f);

			// Listeners run while the core still exists; Unity defers Destroy until the end of the
			// frame.
			if (Destroyed != null)
				Destroyed(this);

			Destroy(gameObject);
			return true;
		}


	}
}
