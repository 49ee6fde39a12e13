/*
 * Routes both collisions and trigger entries to one handler. It skips objects whose tag differs
 * from TagFilter, plays SoundName at this position and raises OnTrigger with this proxy.
 */
using UnityEngine;
using System;

namespace Oblerio
{
	public class TriggerProxy : MonoBehaviour 
	{
		public string TagFilter;
		public string SoundName;

		public Action<TriggerProxy> OnTrigger;

		void OnCollisionEnter(Collision collision)
		{
			collided(collision.gameObject);
		}

		void OnTriggerEnter(Collider other)
		{
			collided(other.gameObject);
		}

		void collided(GameObject other)
		{
			// An empty filter accepts every object.
			if (!String.IsNullOrEmpty(TagFilter))
			{
				if (!other.CompareTag(TagFilter))
				{
					return;
				}
			}

			if (!String.IsNullOrEmpty(SoundName))
				SoundManager.Play(SoundName, transform.position);

			if (OnTrigger != null)
			{
				OnTrigger(this);
			}
		}
	}
}
