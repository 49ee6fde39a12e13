/*
 * When a Player-tagged collider enters the trigger, deactivates every listed object and then this
 * object itself.
 */
using UnityEngine;

namespace Oblerio
{
	public class EnergyShield_01 : MonoBehaviour 
	{
		public GameObject[] DisableObjects;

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
			gameObject.SetActive(false);
		}
	}
}
