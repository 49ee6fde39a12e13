// Unity engine stand-in written for this project: UnityEngine.Object and the inspector attributes.
// A destroyed object compares equal to null, as in Unity; Instantiate clones a whole hierarchy
// (see World.Clone), Destroy happens at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Each object takes an increasing instance ID from a static counter, and that ID is also its
	/// hash code.
	/// </summary>
	public class Object
	{
		static int next_id;
		[NonSerialized] internal readonly int instance_id = ++next_id;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string object_name = "";

		public virtual string name { get { return object_name; } set { object_name = value; } }

		public int GetInstanceID() { return instance_id; }

		static bool is_null(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = is_null(a), bn = is_null(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !is_null(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return instance_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return World.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return World.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)World.Instantiate(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)World.Instantiate(original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!is_null(obj)) World.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!is_null(obj)) World.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { World.KeepOnLoad(target); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type type) { return World.FindComponents(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type) { return World.FindComponents(type).ToArray(); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// The type is dropped in this stub, unlike Unity's attribute, which keeps it so the required
	/// component gets added.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	/// <summary>
	/// min and max are dropped here, unlike Unity, which keeps them in the fields min and max.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
