/*
 * Spins the object around Axis at Speed degrees per second. In unscaled-time mode it also bobs the
 * object along Float.Direction from its start position.
 */
using UnityEngine;

namespace Oblerio
{
	public class Rotate : MonoBehaviour 
	{
		public float Speed;
		public Vector3 Axis = new Vector3(0, 1, 0);
		public bool UnscaledTime;

		public FloatSettings Float;

		[System.Serializable]
		public class FloatSettings
		{
			public float Speed;
			public float Amplitude;
			public Vector3 Direction = Vector3.zero;
		}

		private Vector3 pos;
		private float float_time;

		void Start() 
		{
			pos = transform.position;
		}

		// Update is called once per frame
		void Update () 
		{
			if (UnscaledTime)
			{
				transform.Rotate(Axis * (Speed * Time.unscaledDeltaTime));

				if (Float.Speed > 0) 
				{
					float_time += Time.unscaledDeltaTime * Float.Speed;
					// The offset swings between plus and minus Amplitude; e.g. Amplitude 0.5 moves
					// the object up to half a unit each way.
					transform.position = pos + Float.Direction * Mathf.Sin(float_time) * Float.Amplitude;
				}
			}
			else 
			{
				transform.Rotate(Axis * (Speed * Time.deltaTime));
			}
		}
	}
}
