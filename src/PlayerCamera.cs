/*
 * Derives a rectangle from the child Camera's field of view and near plane, then places its four
 * corners around any given point. Start reads the camera once. UpdateClipPlanePoints relies on the
 * Width and Height from that read and overwrites ClipPlanePoints on every call.
 */
namespace Oblerio
{
	using UnityEngine;
	using System.Collections;
	using Random = UnityEngine.Random;

	public abstract class PlayerCamera : MonoBehaviour
	{
		public Transform Direction;
		public Transform Position;
		public Transform Aim;

		[HideInInspector]
		public float NearClipPlane;
		[HideInInspector]
		public float Height;
		[HideInInspector]
		public float Width;
		[HideInInspector]
		public Vector3[] ClipPlanePoints = new Vector3[4];

		protected virtual IEnumerator Start()
		{
			ReadCamParams();

			yield return null;
		}

		protected void ReadCamParams()
		{
			Camera cam = GetComponentInChildren<Camera>();

			// This is half the vertical angle. A 60 degree view gives 30 degrees, tan about 0.577,
			// so a near plane of 0.3 yields a half-height of 0.173 and, at aspect 1.78, a
			// half-width of 0.308.
			float fieldOfView = cam.fieldOfView / 2.0f * Mathf.Deg2Rad; // Get Angle of View in Radian
			Height = (cam.nearClipPlane * Mathf.Tan(fieldOfView));
			Width = (cam.aspect * Height);
			NearClipPlane = cam.nearClipPlane;

			// After this scaling the example half extents become 0.616 wide and 0.242 high.
			Width *= 2;
			Height *= 1.4f;
		}

		public void UpdateClipPlanePoints(Vector3 pos)
		{
			// The corners run bottom-right, bottom-left, top-right, top-left, spanning 2×Width by
			// 2×Height centred on pos along Direction's axes.
			Vector3 c1 = ClipPlanePoints[0] = pos + Direction.right * Width - Direction.up * Height;
			Vector3 c2 = ClipPlanePoints[1] = c1 + Direction.right * -(Width * 2);
			Vector3 c3 = ClipPlanePoints[2] = c1 + Direction.up * (Height * 2);
			Vector3 c4 = ClipPlanePoints[3] = c3 + Direction.right * -(Width * 2);

			for (int i = 0; i < 4; i++)
				for (int k = 0; k < 4; k++)
				{
					Debug.DrawLine(ClipPlanePoints[i], ClipPlanePoints[k]);
				}
		}
	}

	public class StandardPlayerCamera : PlayerCamera
	{
		protected override IEnumerator Start()
		{
			ReadCamParams();

			yield return null;
		}
	}
}
