/*
 * OnSignal hands each listed part to physics, shrinks it by 10 percent and throws it outward from
 * this object's position, then deactivates this object.
 */
using UnityEngine;

namespace Oblerio
{
	public class ExplodeExit_3 : MonoBehaviour
	{
		public Rigidbody[] Parts;
		public float Power = 1000;
		public float Radius = 30;

		public void OnSignal()
		{
			foreach (var p in Parts)
			{
				p.transform.localScale *= 0.9f;
				p.isKinematic = false;
				p.useGravity = true;
				// The last argument is the upward modifier, which lifts the push so parts fly up
				// as well as outward.
				p.AddExplosionForce(Power, transform.position, Radius, 3.0f);
			}
			gameObject.SetActive(false);
		}
	}
}
