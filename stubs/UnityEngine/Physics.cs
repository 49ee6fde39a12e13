// Unity engine stand-in written for this project: the 3D physics the game's scripts use, plain but
// real. Colliders have world shapes: boxes are turned boxes (oriented by the transform), spheres
// are spheres and capsules are capsules along their local Y axis. Raycasts and sphere casts test
// those shapes exactly. Each fixed step (after FixedUpdate) moves the awake bodies by gravity and
// velocity, pushes them out of the solid colliders they overlap along the shortest way (box
// against box as their world axis-aligned bounds, any pair with a sphere or capsule exactly),
// takes away the velocity into each other (with a plain friction), then sends the trigger and
// collision messages. Contacts don't bounce or turn bodies; forces at a position act on the
// velocity only.
using System;
using System.Collections.Generic;
using System.Linq;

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
		public Collider() { Physics.Hook(); }

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody on this object or the nearest one above it, as in Unity.</summary>
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>World-space axis-aligned box around the collider's shape; a bare Collider has no volume.</summary>
		public Bounds bounds
		{
			get
			{
				var s = shape;
				return s != null ? s.Bounds() : new Bounds(transform.position, Vector3.zero);
			}
		}

		/// <summary>The collider's volume in world space now, or null for a collider with none.</summary>
		internal virtual Shape shape { get { return null; } }

		// A local point of the collider moved to world space (scale, then rotation, then position).
		internal Vector3 WorldCenter(Vector3 local_center) { return transform.position + transform.rotation * Vector3.Scale(local_center, transform.lossyScale); }

		internal static Vector3 AbsScale(Vector3 s) { return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override Shape shape
		{
			get { return Shape.Box(WorldCenter(center), transform.rotation, AbsScale(Vector3.Scale(size, transform.lossyScale)) * 0.5f); }
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal override Shape shape
		{
			get
			{
				Vector3 s = AbsScale(transform.lossyScale);
				Vector3 c = WorldCenter(center);
				return Shape.Capsule(c, c, Mathf.Abs(radius) * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
			}
		}
	}

	/// <summary>A capsule along the local Y axis (Unity's default direction).</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override Shape shape
		{
			get
			{
				Vector3 s = AbsScale(transform.lossyScale);
				float r = Mathf.Abs(radius) * Mathf.Max(s.x, s.z);
				float half_height = Mathf.Max(Mathf.Abs(height) * s.y * 0.5f, r);
				// The segment between the two cap centres, turned with the transform.
				Vector3 c = WorldCenter(center), seg = transform.rotation * new Vector3(0f, half_height - r, 0f);
				return Shape.Capsule(c - seg, c + seg, r);
			}
		}
	}

	/// <summary>
	/// A volume in world space: a core grown by a radius. Spheres and capsules have a segment core
	/// (one point for a sphere); a box is its turned box with no radius.
	/// </summary>
	internal sealed class Shape
	{
		public bool box;
		public Vector3 center, half;
		public Quaternion rotation, inverse;
		public Vector3 a, b;
		public float radius;

		public static Shape Box(Vector3 center, Quaternion rotation, Vector3 half) { return new Shape { box = true, center = center, half = half, rotation = rotation, inverse = Quaternion.Inverse(rotation) }; }

		public static Shape Capsule(Vector3 a, Vector3 b, float radius) { return new Shape { a = a, b = b, radius = radius }; }

		public Bounds Bounds()
		{
			if (!box)
			{
				var r = new Vector3(radius, radius, radius);
				var result = new Bounds();
				result.SetMinMax(Vector3.Min(a, b) - r, Vector3.Max(a, b) + r);
				return result;
			}
			Vector3 ax = rotation * new Vector3(half.x, 0f, 0f), ay = rotation * new Vector3(0f, half.y, 0f), az = rotation * new Vector3(0f, 0f, half.z);
			return new Bounds(center, 2f * new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z)));
		}

		/// <summary>Signed distance from p to the core (negative inside a box) and the outward normal there.</summary>
		public float CoreDistance(Vector3 p, out Vector3 normal)
		{
			if (box)
			{
				float d = Physics.BoxDistance(inverse * (p - center), half, out normal);
				normal = rotation * normal;
				return d;
			}
			Vector3 v = p - Physics.OnSegment(p, a, b);
			float m = v.magnitude;
			normal = m > 1e-6f ? v / m : Vector3.up;
			return m;
		}
	}

	public class Rigidbody : Component
	{
		[NonSerialized] bool sleeping;
		[NonSerialized] Vector3? move_position;
		[NonSerialized] Quaternion? move_rotation;
		internal Vector3 linear_velocity;

		public Rigidbody() { Physics.Hook(); }

		/// <summary>Setting a velocity other than zero wakes the body, as PhysX does.</summary>
		public Vector3 velocity
		{
			get { return linear_velocity; }
			set { linear_velocity = value; if (value != Vector3.zero) sleeping = false; }
		}

		public Vector3 angularVelocity { get; set; } = Vector3.zero;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;

		/// <summary>Moves the body at once, as setting Rigidbody.position does in Unity.</summary>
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

		/// <summary>Changes the velocity as Unity does for each mode; a kinematic body ignores forces.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
			case ForceMode.Force: linear_velocity += force / m * Time.fixedDeltaTime; break;
			case ForceMode.Acceleration: linear_velocity += force * Time.fixedDeltaTime; break;
			case ForceMode.Impulse: linear_velocity += force / m; break;
			case ForceMode.VelocityChange: linear_velocity += force; break;
			}
			sleeping = false;
		}

		/// <summary>The linear part of the force is applied; the torque about the centre is not modelled.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

		/// <summary>
		/// As documented for Unity: the explosion centre is lowered by upwardsModifier, the force
		/// points from it to the body and falls off linearly to nothing at explosionRadius (a radius
		/// of 0 applies full force at any distance).
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 body = position;
			float distance = Vector3.Distance(body, explosionPosition);
			if (explosionRadius > 0f && distance > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 dir = body - (explosionPosition - Vector3.up * upwardsModifier);
			if (dir == Vector3.zero) dir = Vector3.up;
			AddForce(dir.normalized * (explosionForce * scale), mode);
		}

		/// <summary>
		/// Moves the body at the next physics step; a kinematic body then reports the velocity of
		/// that move, so things standing on it can follow.
		/// </summary>
		public void MovePosition(Vector3 position) { move_position = position; }

		public void MoveRotation(Quaternion rot) { move_rotation = rot; }

		/// <summary>Puts the body to sleep, which stops it, as PhysX does.</summary>
		public void Sleep()
		{
			linear_velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
			sleeping = true;
		}

		public void WakeUp() { sleeping = false; }


		/// <summary>Whether contacts can push this body (an awake, non-kinematic body).</summary>
		internal float inverse_mass { get { return isKinematic || sleeping ? 0f : 1f / (mass > 0f ? mass : 1f); } }

		/// <summary>The body's own changes in one fixed step; the step then moves it by its velocity.</summary>
		internal void Integrate(float dt)
		{
			Vector3 from = transform.position;
			if (move_rotation.HasValue) transform.rotation = move_rotation.Value;
			if (move_position.HasValue) transform.position = move_position.Value;
			if (isKinematic)
			{
				linear_velocity = move_position.HasValue && dt > 0f ? (move_position.Value - from) / dt : Vector3.zero;
				move_position = null;
				move_rotation = null;
				return;
			}
			move_position = null;
			move_rotation = null;
			if (sleeping) return;
			if (useGravity) linear_velocity += Physics.gravity * dt;
			Vector3 w = angularVelocity;
			if (w != Vector3.zero) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
		}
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
		/// <summary>The other body's velocity minus this one's, as they were before the contact.</summary>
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

	/// <summary>Scene queries and the simulation step.</summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		/// <summary>Colliders closer than this count as touching, so a resting body stays in contact.</summary>
		const float ContactOffset = 0.01f;
		/// <summary>Unity's default material friction, the same for every pair.</summary>
		const float Friction = 0.6f;
		const float Infinity = float.PositiveInfinity;

		static readonly Vector3 default_gravity = new Vector3(0f, -9.81f, 0f);
		public static Vector3 gravity { get; set; } = default_gravity;
		/// <summary>Whether queries report trigger colliders; true by default, as in Unity.</summary>
		public static bool queriesHitTriggers { get; set; } = true;

		// ---- queries ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		/// <summary>Every collider along the ray, one hit each, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, 0f, direction, maxDistance, layerMask).ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
		}

		/// <summary>
		/// Sweeps a sphere; the hit's point is where it touches the collider, its distance how far the
		/// centre travelled. Colliders the sphere already overlaps at the start are not reported.
		/// </summary>
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = Cast(origin, radius, direction, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1e-12f) return hits;
			Vector3 d = direction.normalized;
			radius = Mathf.Max(radius, 0f);
			foreach (Collider c in World.FindComponents(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
				var s = c.shape;
				float t;
				Vector3 n;
				if (s == null || !CastShape(s, origin, d, radius, out t, out n) || t > maxDistance) continue;
				hits.Add(new RaycastHit { point = origin + d * t - n * radius, normal = n, distance = t, collider = c });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}

		// ---- geometry ----

		static float get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
		static Vector3 axis(int i, float length) { return i == 0 ? new Vector3(length, 0f, 0f) : i == 1 ? new Vector3(0f, length, 0f) : new Vector3(0f, 0f, length); }

		internal static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		/// <summary>Signed distance from a point to a box of half sizes h at the origin, with the outward normal.</summary>
		internal static float BoxDistance(Vector3 p, Vector3 h, out Vector3 normal)
		{
			float qx = Mathf.Abs(p.x) - h.x, qy = Mathf.Abs(p.y) - h.y, qz = Mathf.Abs(p.z) - h.z;
			var outside = new Vector3(Mathf.Sign(p.x) * Mathf.Max(qx, 0f), Mathf.Sign(p.y) * Mathf.Max(qy, 0f), Mathf.Sign(p.z) * Mathf.Max(qz, 0f));
			float d = outside.magnitude;
			if (d > 0f) { normal = outside / d; return d; }
			// Inside: the nearest face.
			float m = Mathf.Max(qx, Mathf.Max(qy, qz));
			int i = m == qx ? 0 : m == qy ? 1 : 2;
			normal = axis(i, Mathf.Sign(get(p, i)));
			return m;
		}

		/// <summary>Sweeps a sphere of radius r (0 for a ray) along the unit direction d into the shape.</summary>
		static bool CastShape(Shape s, Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
		{
			if (!s.box) return CastCapsule(o, d, s.a, s.b, s.radius + r, out t, out n);
			bool hit = CastBox(s.inverse * (o - s.center), s.inverse * d, s.half, r, out t, out n);
			n = s.rotation * n;
			return hit;
		}

		/// <summary>Where the ray first enters the capsule around segment a-b; false if it starts inside or misses.</summary>
		static bool CastCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			if ((o - OnSegment(o, a, b)).sqrMagnitude <= r * r) return false;
			float best = Infinity;
			enter_sphere(o, d, a, r, ref best);
			enter_sphere(o, d, b, r, ref best);
			// The side: the infinite cylinder, kept where the hit lies between the caps.
			Vector3 ab = b - a, ao = o - a;
			float l = ab.sqrMagnitude;
			if (l > 1e-12f)
			{
				Vector3 dp = d - ab * (Vector3.Dot(d, ab) / l), op = ao - ab * (Vector3.Dot(ao, ab) / l);
				float qa = dp.sqrMagnitude, qb = Vector3.Dot(dp, op), qc = op.sqrMagnitude - r * r, h = qb * qb - qa * qc;
				if (qa > 1e-12f && h >= 0f)
				{
					float tc = (-qb - Mathf.Sqrt(h)) / qa, s = Vector3.Dot(ao + d * tc, ab) / l;
					if (tc >= 0f && s >= 0f && s <= 1f && tc < best) best = tc;
				}
			}
			if (best == Infinity) return false;
			t = best;
			Vector3 p = o + d * t;
			n = (p - OnSegment(p, a, b)).normalized;
			return true;
		}

		static void enter_sphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float best)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), h = b * b - (oc.sqrMagnitude - r * r);
			if (h < 0f) return;
			float t = -b - Mathf.Sqrt(h);
			if (t >= 0f && t < best) best = t;
		}

		/// <summary>
		/// A ray in the box's own frame against the box of half sizes h grown by r (rounded edges):
		/// the box grown by r on every side gives the faces, a capsule along each edge the rest.
		/// </summary>
		static bool CastBox(Vector3 o, Vector3 d, Vector3 h, float r, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			Vector3 ignored;
			if (BoxDistance(o, h, out ignored) <= r) return false;
			float t0 = -Infinity, t1 = Infinity;
			int face = 0;
			for (int i = 0; i < 3; i++)
			{
				float e = get(h, i) + r, oi = get(o, i), di = get(d, i);
				if (Mathf.Abs(di) < 1e-9f) { if (Mathf.Abs(oi) > e) return false; continue; }
				float ta = (-e - oi) / di, tb = (e - oi) / di;
				if (ta > tb) { float x = ta; ta = tb; tb = x; }
				if (ta > t0) { t0 = ta; face = i; }
				t1 = Mathf.Min(t1, tb);
			}
			if (t0 > t1 || t1 < 0f) return false;
			Vector3 p = o + d * t0;
			int j = (face + 1) % 3, k = (face + 2) % 3;
			if (t0 >= 0f && (r <= 0f || (Mathf.Abs(get(p, j)) <= get(h, j) && Mathf.Abs(get(p, k)) <= get(h, k))))
			{
				t = t0;
				n = axis(face, Mathf.Sign(get(p, face)));
				return true;
			}
			if (r <= 0f) return false;
			float best = Infinity;
			for (int i = 0; i < 3; i++)
				for (int sj = -1; sj <= 1; sj += 2)
					for (int sk = -1; sk <= 1; sk += 2)
					{
						j = (i + 1) % 3;
						k = (i + 2) % 3;
						Vector3 a = axis(i, -get(h, i)) + axis(j, sj * get(h, j)) + axis(k, sk * get(h, k));
						float tc;
						Vector3 nc;
						if (CastCapsule(o, d, a, a + axis(i, 2f * get(h, i)), r, out tc, out nc) && tc < best) { best = tc; n = nc; }
					}
			t = best;
			return best < Infinity;
		}

		/// <summary>
		/// How far a overlaps b (negative: how far apart) and the way out for a, from b towards a.
		/// Two boxes compare their world bounds; with a sphere or capsule the nearest points of the
		/// shapes are found (by a ternary search along the segment, the distance being convex).
		/// </summary>
		static float Penetration(Shape a, Shape b, out Vector3 normal)
		{
			if (a.box && b.box)
			{
				Bounds ba = a.Bounds(), bb = b.Bounds();
				float depth = Infinity;
				normal = Vector3.up;
				for (int i = 0; i < 3; i++)
				{
					float gap = get(ba.center, i) - get(bb.center, i), overlap = get(ba.extents, i) + get(bb.extents, i) - Mathf.Abs(gap);
					if (overlap < depth) { depth = overlap; normal = axis(i, Mathf.Sign(gap)); }
				}
				return depth;
			}
			if (a.box)
			{
				float depth = Penetration(b, a, out normal);
				normal = -normal;
				return depth;
			}
			Vector3 n;
			float lo = 0f, hi = 1f;
			if ((a.b - a.a).sqrMagnitude > 1e-12f)
				for (int i = 0; i < 40; i++)
				{
					float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
					if (b.CoreDistance(Vector3.LerpUnclamped(a.a, a.b, m1), out n) < b.CoreDistance(Vector3.LerpUnclamped(a.a, a.b, m2), out n)) hi = m2;
					else lo = m1;
				}
			float d = b.CoreDistance(Vector3.LerpUnclamped(a.a, a.b, (lo + hi) * 0.5f), out normal);
			return a.radius + b.radius - d;
		}

		static bool Close(Shape a, Shape b, float margin)
		{
			Bounds ba = a.Bounds(), bb = b.Bounds();
			ba.extents += new Vector3(margin, margin, margin);
			return ba.Intersects(bb);
		}

		// ---- the simulation step ----

		static bool hooked;
		/// <summary>Touching pairs by (lower id, higher id, trigger) from the last step.</summary>
		static Dictionary<(int, int, bool), Collider[]> contacts = new Dictionary<(int, int, bool), Collider[]>();

		/// <summary>Called by every collider and body: runs the step after each FixedUpdate from then on.</summary>
		internal static void Hook()
		{
			if (hooked) return;
			hooked = true;
			World.FixedStep += Step;
		}

		/// <summary>Forgets the contacts and restores the settings; World.Clear calls it.</summary>
		internal static void Clear()
		{
			contacts.Clear();
			gravity = default_gravity;
			queriesHitTriggers = true;
		}

		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			var bodies = World.FindComponents(typeof(Rigidbody)).Cast<Rigidbody>().ToList();
			foreach (var body in bodies) body.Integrate(dt);
			var before = bodies.ToDictionary(body => body, body => body.linear_velocity);

			var colliders = World.FindComponents(typeof(Collider)).Cast<Collider>().Where(c => c.enabled && c.shape != null).ToList();
			var owners = colliders.Select(c => c.attachedRigidbody).ToArray();
			var moving = bodies.Where(body => body.inverse_mass > 0f).ToList();
			// Fast bodies move in substeps of at most 0.1, so they don't pass through thin colliders.
			float fastest = moving.Count > 0 ? moving.Max(body => body.linear_velocity.magnitude) * dt : 0f;
			int substeps = Mathf.Clamp((int)Math.Ceiling(fastest / 0.1f), 1, 20);
			for (int sub = 0; sub < substeps; sub++)
			{
				foreach (var body in moving) body.transform.position += body.linear_velocity * (dt / substeps);
				for (int pass = 0; pass < 4; pass++) resolve(colliders, owners);
			}

			// Contacts: pairs with a body in them (a non-kinematic one for collisions) that touch.
			var now = new Dictionary<(int, int, bool), Collider[]>();
			var entered = new List<KeyValuePair<(int, int, bool), Collider[]>>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Rigidbody ra = owners[i], rb = owners[j];
					if (ra == rb) continue;
					bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					Shape sa = colliders[i].shape, sb = colliders[j].shape;
					Vector3 n;
					if (!Close(sa, sb, ContactOffset) || Penetration(sa, sb, out n) <= -ContactOffset) continue;
					int ia = colliders[i].GetInstanceID(), ib = colliders[j].GetInstanceID();
					var key = (Math.Min(ia, ib), Math.Max(ia, ib), trigger);
					var pair = new[] { colliders[i], colliders[j] };
					now[key] = pair;
					if (!contacts.ContainsKey(key)) entered.Add(new KeyValuePair<(int, int, bool), Collider[]>(key, pair));
				}
			// A pair that stopped touching leaves; one whose collider was disabled, deactivated or
			// destroyed is dropped without a message, as in Unity.
			var left = contacts.Where(p => !now.ContainsKey(p.Key) && live(p.Value[0]) && live(p.Value[1])).ToList();
			contacts = now;
			foreach (var p in left) tell(p.Value, p.Key.Item3, "Exit", before);
			foreach (var p in entered) tell(p.Value, p.Key.Item3, "Enter", before);
		}

		/// <summary>Pushes the bodies out of the solid colliders they overlap, shared by inverse mass.</summary>
		static void resolve(List<Collider> colliders, Rigidbody[] owners)
		{
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Rigidbody ra = owners[i], rb = owners[j];
					if (colliders[i].isTrigger || colliders[j].isTrigger || ra == rb) continue;
					float wa = ra != null ? ra.inverse_mass : 0f, wb = rb != null ? rb.inverse_mass : 0f;
					if (wa + wb == 0f) continue;
					Shape sa = colliders[i].shape, sb = colliders[j].shape;
					Vector3 n;
					float depth;
					if (!Close(sa, sb, 0f) || (depth = Penetration(sa, sb, out n)) <= 0f) continue;
					wa /= wa + wb;
					wb = 1f - wa;
					if (wa > 0f) ra.transform.position += n * (depth * wa);
					if (wb > 0f) rb.transform.position -= n * (depth * wb);
					// The velocity into each other goes, and friction takes up to Friction times as much
					// off the sliding along each other.
					Vector3 relative = (ra != null ? ra.linear_velocity : Vector3.zero) - (rb != null ? rb.linear_velocity : Vector3.zero);
					float closing = Vector3.Dot(relative, n);
					if (closing >= 0f) continue;
					Vector3 slide = relative - n * closing;
					float speed = slide.magnitude;
					Vector3 change = n * closing + (speed > 1e-6f ? slide * (Mathf.Min(speed, -closing * Friction) / speed) : Vector3.zero);
					if (wa > 0f) ra.linear_velocity -= change * wa;
					if (wb > 0f) rb.linear_velocity += change * wb;
				}
		}

		static bool live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		static void tell(Collider[] pair, bool trigger, string change, Dictionary<Rigidbody, Vector3> before)
		{
			for (int side = 0; side < 2; side++)
			{
				Collider self = pair[side], other = pair[1 - side];
				object arg = other;
				if (!trigger)
				{
					Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
					Vector3 v_mine = Vector3.zero, v_theirs = Vector3.zero;
					if (mine != null) before.TryGetValue(mine, out v_mine);
					if (theirs != null) before.TryGetValue(theirs, out v_theirs);
					arg = new Collision { collider = other, rigidbody = theirs, relativeVelocity = v_theirs - v_mine };
				}
				send(self, (trigger ? "OnTrigger" : "OnCollision") + change, arg);
			}
		}

		/// <summary>
		/// To every script on the collider's object, and on its body's object if that is another;
		/// Unity sends these even to disabled scripts, but only on active objects.
		/// </summary>
		static void send(Collider self, string message, object arg)
		{
			var body = self.attachedRigidbody;
			var targets = new List<GameObject> { self.gameObject };
			if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
			foreach (var target in targets)
				foreach (var script in target.live_components.OfType<MonoBehaviour>().ToArray())
					if (script.awoken && !script.destroyed && target.activeInHierarchy) World.Call(script, message, arg);
		}
	}
}
