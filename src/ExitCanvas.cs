/*
 * Each frame places the exit canvas pivot 0.1 units from the player position, along the camera's
 * forward direction flattened onto the horizontal plane.
 */
using UnityEngine;

namespace Oblerio
{
	public class ExitCanvas : MonoBehaviour 
	{
		public Transform PlayerPosition;
		public Transform CameraDirection;
		public Transform ExitCanvasPivot;

		// Update is called once per frame
		void Update ()
		{
			Vector3 exit = new Vector3(this.CameraDirection.forward.x, 0, this.CameraDirection.forward.z);
			exit.Normalize ();
		
			this.ExitCanvasPivot.position = this.PlayerPosition.position + exit * 0.1f;
		}
	}
}
