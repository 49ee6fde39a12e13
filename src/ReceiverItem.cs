/*
 * One receiver of a SignalSender: Delay seconds after the signal, the method named Action is called
 * on the Receiver's components through SendMessage.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Oblerio
{
	[Serializable]
	public class ReceiverItem
	{
		public GameObject Receiver;
		public string Action = "OnSignal";
		public float Delay;

		public IEnumerator SendWithDelay(MonoBehaviour sender)
		{
			yield return new WaitForSeconds(Delay);

			if (Receiver != null)
				Receiver.SendMessage(Action);
		}
	}
}
