// Unity engine stand-in written for this project: Transform and RectTransform, with parents and
// real local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component
	{
		[NonSerialized] internal Transform parent_ref;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		internal Vector3 local_position = Vector3.zero;
		internal Quaternion local_rotation = Quaternion.identity;
		internal Vector3 local_scale = Vector3.one;

		public Vector3 localPosition { get { return local_position; } set { local_position = value; } }
		public Quaternion localRotation { get { return local_rotation; } set { local_rotation = value; } }
		public Vector3 localScale { get { return local_scale; } set { local_scale = value; } }

		public Vector3 position
		{
			get { return parent_ref == null ? local_position : parent_ref.TransformPoint(local_position); }
			set { local_position = parent_ref == null ? value : parent_ref.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_ref == null ? local_rotation : parent_ref.rotation * local_rotation; }
			set { local_rotation = parent_ref == null ? value : Quaternion.Inverse(parent_ref.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This multiplies the scales axis by axis and ignores rotation. Unity derives lossyScale
		/// from the world matrix, so the two differ for a rotated child under a parent whose axes
		/// are scaled unequally.
		/// </summary>
		public Vector3 lossyScale { get { return parent_ref == null ? local_scale : Vector3.Scale(parent_ref.lossyScale, local_scale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent { get { return parent_ref; } set { SetParent(value, true); } }
		public Transform root { get { return parent_ref == null ? this : parent_ref.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var position = this.position;
			var rotation = this.rotation;
			var scale = lossyScale;
			var before = World.ActiveStates(game_object);

			if (parent_ref != null) parent_ref.children.Remove(this);
			parent_ref = parent;
			if (parent != null) parent.children.Add(this);

			if (worldPositionStays)
			{
				this.position = position;
				this.rotation = rotation;
				var ps = parent == null ? Vector3.one : parent.lossyScale;
				local_scale = new Vector3(div(scale.x, ps.x), div(scale.y, ps.y), div(scale.z, ps.z));
			}
			World.ApplyActiveChanges(before);
		}

		static float div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 TransformPoint(Vector3 point)
		{
			var p = local_position + local_rotation * Vector3.Scale(local_scale, point);
			return parent_ref == null ? p : parent_ref.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var p = parent_ref == null ? point : parent_ref.InverseTransformPoint(point);
			p = Quaternion.Inverse(local_rotation) * (p - local_position);
			return new Vector3(div(p.x, local_scale.x), div(p.y, local_scale.y), div(p.z, local_scale.z));
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			var v = local_rotation * Vector3.Scale(local_scale, vector);
			return parent_ref == null ? v : parent_ref.TransformVector(v);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			var v = parent_ref == null ? vector : parent_ref.InverseTransformVector(vector);
			v = Quaternion.Inverse(local_rotation) * v;
			return new Vector3(div(v.x, local_scale.x), div(v.y, local_scale.y), div(v.z, local_scale.z));
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void Rotate(Vector3 eulers) { local_rotation = local_rotation * Quaternion.Euler(eulers); }

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// This is a plain writable field, fixed at 100 by 100 from the origin. In Unity, rect is
		/// read-only and is computed from the anchors, pivot and sizeDelta.
		/// </summary>
		public Rect rect = new Rect(0, 0, 100, 100);
	}
}
