/*
 * Returns a copy of a vector or quaternion in which every NaN component is replaced by the
 * matching component of a fallback value, zero by default; e.g. (NaN, 2) with fallback (1, 5)
 * gives (1, 2).
 */
using UnityEngine;

namespace Oblerio
{
	public class NaNSafe
	{
		public static Vector2 Vector2(Vector2 vector, Vector2 prevVector = default(Vector2))
		{
			vector.x = double.IsNaN(vector.x) ? prevVector.x : vector.x;
			vector.y = double.IsNaN(vector.y) ? prevVector.y : vector.y;
			return vector;
		}

		public static Vector3 Vector3(Vector3 vector, Vector3 prevVector = default(Vector3))
		{
			vector.x = double.IsNaN(vector.x) ? prevVector.x : vector.x;
			vector.y = double.IsNaN(vector.y) ? prevVector.y : vector.y;
			vector.z = double.IsNaN(vector.z) ? prevVector.z : vector.z;
			return vector;
		}

		/// <summary>
		/// The default fallback is (0,0,0,0) rather than the identity rotation, so a NaN component
		/// becomes 0 unless a previous rotation is passed.
		/// </summary>
		public static Quaternion Quaternion(Quaternion quaternion, Quaternion prevQuaternion = default(Quaternion))
		{
			quaternion.x = double.IsNaN(quaternion.x) ? prevQuaternion.x : quaternion.x;
			quaternion.y = double.IsNaN(quaternion.y) ? prevQuaternion.y : quaternion.y;
			quaternion.z = double.IsNaN(quaternion.z) ? prevQuaternion.z : quaternion.z;
			quaternion.w = double.IsNaN(quaternion.w) ? prevQuaternion.w : quaternion.w;
			return quaternion;
		}
	}
}
