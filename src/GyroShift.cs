/*
 * Shifts the local position by the gyro's user acceleration and eases it back to zero. It uses
 * unscaled time, so it still moves when time is frozen.
 */
using UnityEngine;

namespace Oblerio
{
	public class GyroShift : MonoBehaviour 
	{
		void Update () 
		{
			var diff = new Vector3(-Input.gyro.userAcceleration.x, -Input.gyro.userAcceleration.y, Input.gyro.userAcceleration.z);

			transform.localPosition += diff * Time.unscaledDeltaTime * 10f;
			transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Time.unscaledDeltaTime * 2f);
		}
	}
}
