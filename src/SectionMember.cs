/*
 * An object shown and hidden with its Section: Active turns its game object on, Deactive off.
 */
using UnityEngine;

namespace Oblerio
{
	public class SectionMember : MonoBehaviour
	{
		public virtual void Active()
		{
			gameObject.SetActive(true);
		}

		public virtual void Deactive()
		{
			gameObject.SetActive(false);
		}
	}
}
