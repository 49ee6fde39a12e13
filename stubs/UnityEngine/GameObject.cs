// Unity engine stand-in written for this project: GameObject, Component, Behaviour and
// MonoBehaviour. The lifecycle (Awake, OnEnable, Start, Update, ...) is driven by World; methods
// are found by name, private ones included, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each game object's component list, with its Transform first, and registers the object
	/// with World, which runs activation, enabling, method calls by name and coroutines. Lookups
	/// skip destroyed components, and Component forwards its queries and messages to its owning
	/// GameObject. SetActive takes World's active states before the change so that World can
	/// compare them afterwards.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal Transform transform_ref;
		[NonSerialized] internal bool active_self = true;
		[NonSerialized] internal bool keep_on_load;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform_ref = new Transform();
			transform_ref.game_object = this;
			this.components.Add(transform_ref);
			World.Register(this);
			foreach (var type in components) AddComponent(type);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transform_ref; } }
		public bool activeSelf { get { return active_self; } }
		public bool activeInHierarchy { get { return !destroyed && active_self && (transform_ref.parent_ref == null || transform_ref.parent_ref.game_object.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active_self == value) return;
			var before = World.ActiveStates(this);
			active_self = value;
			World.ApplyActiveChanges(before);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return World.ReplaceTransform(this, type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.game_object = this;
			World.InitSerialized(c);
			components.Add(c);
			if (activeInHierarchy) World.Activate(this);
			return c;
		}

		internal IEnumerable<Component> live_components { get { return components.Where(c => !c.destroyed); } }

		public T GetComponent<T>() { return live_components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return live_components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var result = new List<T>();
			collect(transform_ref, includeInactive, result);
			return result.ToArray();
		}

		static void collect<T>(Transform t, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !t.game_object.activeInHierarchy) return;
			result.AddRange(t.game_object.live_components.OfType<T>());
			foreach (var child in t.children.ToArray()) collect(child, includeInactive, result);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform_ref; t != null; t = t.parent_ref)
			{
				if (!t.game_object.activeInHierarchy) continue;
				var c = t.game_object.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (var c in live_components.OfType<MonoBehaviour>().ToArray())
				received |= World.Call(c, methodName, value == null ? new object[0] : new[] { value });
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// Matches the whole name exactly; unlike Unity, a name containing '/' is not followed as a
		/// path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			return World.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return World.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject game_object;
		[NonSerialized] internal bool awoken;

		public GameObject gameObject { get { return game_object; } }
		public Transform transform { get { return game_object.transform_ref; } }
		public override string name { get { return game_object.name; } set { game_object.name = value; } }
		public string tag { get { return game_object.tag; } set { game_object.tag = value; } }

		public bool CompareTag(string tag) { return game_object.tag == tag; }
		public T GetComponent<T>() { return game_object.GetComponent<T>(); }
		public T[] GetComponents<T>() { return game_object.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return game_object.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return game_object.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return game_object.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return game_object.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { game_object.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { game_object.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool enabled_field = true;
		[NonSerialized] internal bool enable_called;
		[NonSerialized] internal bool started;

		public bool enabled
		{
			get { return enabled_field; }
			set
			{
				if (enabled_field == value) return;
				enabled_field = value;
				if (awoken && game_object.activeInHierarchy) World.SetEnabledState(this, value);
			}
		}

		public bool isActiveAndEnabled { get { return !destroyed && enabled_field && game_object.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			var routine = (IEnumerator)World.Method(GetType(), methodName, 0).Invoke(this, new object[0]);
			return World.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine) { World.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { World.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine(string methodName) { World.StopCoroutines(this, c => c.method_name == methodName); }

		public void Invoke(string methodName, float time) { World.Invoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { World.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}
}
