/*
 * One named input action, bound to a set of keys: keyboard and mouse keys plus the joystick key
 * calibrated for its gamepad control.
 */
using UnityEngine;

namespace Oblerio
{
	public class PlayerInputAction
	{
		private KeyCode[] keys;

		public PlayerInputAction(KeyCode[] keys)
		{
			this.keys = keys;
		}

		/// <summary>
		/// True while any of the keys is held.
		/// </summary>
		public bool IsPressed
		{
			get
			{
				foreach (var key in keys)
					if (Input.GetKey(key)) return true;
				return false;
			}
		}

		/// <summary>
		/// True in the frame any of the keys went down.
		/// </summary>
		public bool WasPressed
		{
			get
			{
				foreach (var key in keys)
					if (Input.GetKeyDown(key)) return true;
				return false;
			}
		}
	}
}
