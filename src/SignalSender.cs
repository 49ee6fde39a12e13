/*
 * Starts each receiver's delayed send as a coroutine on the given sender; with OnlyOnce set, only
 * the first call sends anything.
 */
using UnityEngine;

namespace Oblerio
{
	internal class SignalSender
	{
		public bool OnlyOnce;
		public ReceiverItem[] Receivers;

		private bool hasFired;

		public void SendSignals(MonoBehaviour sender)
		{
			if (!hasFired || !OnlyOnce)
			{
				for	(int i = 0; i < Receivers.Length; i++) 
				{
					sender.StartCoroutine(Receivers[i].SendWithDelay(sender));
				}

				hasFired = true;
			}
		}
	}
}
