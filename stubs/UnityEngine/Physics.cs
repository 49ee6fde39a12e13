// Unity engine stand-in written for this project: the 3D physics API the game's scripts use
// (colliders, Rigidbody, raycast results, collisions and the Physics queries). There is no
// simulation yet: the queries report no hit, and only the velocity changes made by the AddForce
// family are real.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5,
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody on this object or the nearest one above it, as in Unity.</summary>
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>World-space axis-aligned box around the collider; a bare Collider has no volume.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// A local point of the collider moved to world space (scale, then rotation, then position).
		internal Vector3 WorldCenter(Vector3 local_center)
		{
			return transform.position + transform.rotation * Vector3.Scale(local_center, transform.lossyScale);
		}

		// World axis-aligned extents of a box with the given local half sizes, turned with the transform.
		internal Vector3 WorldExtents(Vector3 half)
		{
			Quaternion r = transform.rotation;
			Vector3 ax = r * new Vector3(half.x, 0f, 0f);
			Vector3 ay = r * new Vector3(0f, half.y, 0f);
			Vector3 az = r * new Vector3(0f, 0f, half.z);
			return new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
		}

		internal static Vector3 AbsScale(Vector3 s)
		{
			return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 half = Vector3.Scale(size, AbsScale(transform.lossyScale)) * 0.5f;
				return new Bounds(WorldCenter(center), WorldExtents(AbsScale(half)) * 2f);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = AbsScale(transform.lossyScale);
				float r = Mathf.Abs(radius) * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
				return new Bounds(WorldCenter(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	/// <summary>A capsule along the local Y axis (Unity's default direction).</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = AbsScale(transform.lossyScale);
				float r = Mathf.Abs(radius) * Mathf.Max(s.x, s.z);
				float half_height = Mathf.Max(Mathf.Abs(height) * s.y * 0.5f, r);
				// The segment between the two cap centres, turned with the transform, plus the radius.
				Vector3 seg = WorldExtents(new Vector3(0f, half_height - r, 0f));
				return new Bounds(WorldCenter(center), (seg + new Vector3(r, r, r)) * 2f);
			}
		}
	}

	public class Rigidbody : Component
	{
		bool sleeping;

		public Vector3 velocity { get; set; } = Vector3.zero;
		public Vector3 angularVelocity { get; set; } = Vector3.zero;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>
		/// Changes the velocity as Unity does for each mode. A kinematic body ignores forces. The
		/// turning a force can cause is not modelled yet.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			switch (mode)
			{
			case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
			case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
			case ForceMode.Impulse: velocity += force / mass; break;
			case ForceMode.VelocityChange: velocity += force; break;
			}
			sleeping = false;
		}

		/// <summary>The linear part of the force is applied; the torque about the centre is not modelled yet.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
		}

		/// <summary>
		/// As documented for Unity: the explosion centre is lowered by upwardsModifier, the force
		/// points from it to the body and falls off linearly to nothing at explosionRadius (a radius
		/// of 0 applies full force at any distance).
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 body = position;
			float distance = Vector3.Distance(body, explosionPosition);
			if (explosionRadius > 0f && distance > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 dir = body - (explosionPosition - Vector3.up * upwardsModifier);
			if (dir == Vector3.zero) dir = Vector3.up;
			AddForce(dir.normalized * (explosionForce * scale), ForceMode.Force);
		}

		/// <summary>Moves the body at once (there is no physics step to defer it to yet).</summary>
		public void MovePosition(Vector3 position) { transform.position = position; }

		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		/// <summary>Puts the body to sleep, which stops it, as PhysX does.</summary>
		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
			sleeping = true;
		}

		public void WakeUp() { sleeping = false; }

		public bool IsSleeping() { return sleeping; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collision
	{
		/// <summary>The Rigidbody that was hit, or null if the collider has none.</summary>
		public Rigidbody rigidbody { get; internal set; }
		/// <summary>The Collider that was hit.</summary>
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }

		/// <summary>The object hit: the body's if there is one, otherwise the collider's.</summary>
		public GameObject gameObject
		{
			get
			{
				if (rigidbody != null) return rigidbody.gameObject;
				return collider != null ? collider.gameObject : null;
			}
		}
	}

	/// <summary>Scene queries. No colliders are tested yet, so every query reports no hit.</summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			return new RaycastHit[0];
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}
}
