/*
 * Swaps one group of scene objects for another when a Player-tagged collider enters the trigger.
 * Awake hides the objects to be enabled, so they stay hidden until the swap.
 */
using UnityEngine;

namespace Oblerio
{
	public class EnableSection3 : MonoBehaviour 
	{
		public GameObject[] EnableObjects;
		public GameObject[] DisableObjects;

		void Awake()
		{
			foreach (var obj in EnableObjects)
			{
				if (obj != null)
				{
					obj.SetActive(false);
				}
			}
		}

		void OnTriggerEnter(Collider other)
		{
			if (!other.CompareTag("Player"))
			{
				return;
			}
			foreach (var obj in DisableObjects)
			{
				if (obj != null)
				{
					obj.SetActive(false);
				}
			}
			// Hiding runs before showing, so an object listed in both arrays ends up active.
			foreach (var obj in EnableObjects)
			{
				if (obj != null)
				{
					obj.SetActive(true);
				}
			}
			// Deactivating the trigger object means the swap happens once.
			gameObject.SetActive(false);
		}
	}
}
