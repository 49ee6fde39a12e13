// Unity engine stand-in written for this project: the world that the engine drives. It keeps the
// live objects, runs the lifecycle by frames (Start, FixedUpdate, Update, coroutines, Invoke,
// LateUpdate, OnGUI, OnRenderImage, then Destroy and scene loads at the end of the frame), clones
// hierarchies for Instantiate, and loads the scenes that the host registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal class InvokeEntry
	{
		public MonoBehaviour owner;
		public string method;
		public float at;
		public int frame;
	}

	internal static class World
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static List<KeyValuePair<Object, float>> pending_destroy = new List<KeyValuePair<Object, float>>();
		internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static string scene_name = "";
		internal static int scene_index = -1;
		internal static string pending_scene;
		internal static bool suspend_activation;
		internal static bool in_fixed_update;
		/// <summary>Runs after each fixed step's FixedUpdate; the physics stand-in hooks in here.</summary>
		internal static event Action FixedStep;

		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static void Register(GameObject go) { objects.Add(go); }

		// ---- lookup and calls by name ----

		internal static MethodInfo Method(Type type, string name, int args)
		{
			var key = type.FullName + "." + name + "/" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a message method by name; true if the component has one.</summary>
		internal static bool Call(Component c, string name, params object[] args)
		{
			var m = Method(c.GetType(), name, args.Length);
			if (m == null && args.Length == 1) { m = Method(c.GetType(), name, 0); args = new object[0]; }
			if (m == null) return false;
			try
			{
				var result = m.Invoke(c, args);
				var routine = result as IEnumerator;
				if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static IEnumerable<Component> FindComponents(Type type)
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.live_components).Where(type.IsInstanceOfType);
		}

		static List<Behaviour> running_behaviours()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.live_components).OfType<Behaviour>()
				.Where(b => b.enabled && b.awoken).ToList();
		}

		// ---- activation ----

		internal static Dictionary<GameObject, bool> ActiveStates(GameObject root)
		{
			var states = new Dictionary<GameObject, bool>();
			foreach (var g in subtree(root)) states[g] = g.activeInHierarchy;
			return states;
		}

		internal static IEnumerable<GameObject> subtree(GameObject root)
		{
			yield return root;
			foreach (var child in root.transform_ref.children.ToArray())
				foreach (var g in subtree(child.game_object)) yield return g;
		}

		internal static void ApplyActiveChanges(Dictionary<GameObject, bool> before)
		{
			foreach (var pair in before)
			{
				var now = pair.Key.activeInHierarchy;
				if (now == pair.Value) continue;
				if (now) Activate(pair.Key, false);
				else Deactivate(pair.Key);
			}
		}

		/// <summary>Awake and OnEnable for the components of an object that became active.</summary>
		internal static void Activate(GameObject root, bool recurse = true)
		{
			if (suspend_activation) return;
			foreach (var g in recurse ? subtree(root).ToList() : new List<GameObject> { root })
			{
				foreach (var c in g.components.ToArray())
				{
					if (!g.activeInHierarchy) break;
					if (c.destroyed) continue;
					if (!c.awoken)
					{
						c.awoken = true;
						Call(c, "Awake");
					}
					var b = c as Behaviour;
					if (b != null && b.enabled && !b.enable_called && !b.destroyed && g.activeInHierarchy)
					{
						b.enable_called = true;
						Call(b, "OnEnable");
					}
				}
			}
		}

		static void Deactivate(GameObject g)
		{
			foreach (var b in g.components.OfType<Behaviour>().ToArray())
			{
				if (b.enable_called)
				{
					b.enable_called = false;
					Call(b, "OnDisable");
				}
				if (b is MonoBehaviour) StopCoroutines((MonoBehaviour)b, c => true);
			}
		}

		internal static void SetEnabledState(Behaviour b, bool enabled)
		{
			if (enabled && !b.enable_called)
			{
				b.enable_called = true;
				Call(b, "OnEnable");
			}
			else if (!enabled && b.enable_called)
			{
				b.enable_called = false;
				Call(b, "OnDisable");
			}
		}

		internal static Transform ReplaceTransform(GameObject g, Type type)
		{
			var old = g.transform_ref;
			if (old.GetType() == type) return old;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.game_object = g;
			t.parent_ref = old.parent_ref;
			t.children = old.children;
			t.local_position = old.local_position;
			t.local_rotation = old.local_rotation;
			t.local_scale = old.local_scale;
			if (t.parent_ref != null) t.parent_ref.children[t.parent_ref.children.IndexOf(old)] = t;
			foreach (var child in t.children) child.parent_ref = t;
			g.components[g.components.IndexOf(old)] = t;
			g.transform_ref = t;
			return t;
		}

		// ---- the frame ----

		internal static void Frame(float dt)
		{
			Time.Advance(dt);

			RunStarts();

			if (Time.fixedDeltaTime > 0)
			{
				while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
				{
					Time.fixedTime += Time.fixedDeltaTime;
					in_fixed_update = true;
					try
					{
						foreach (var b in running_behaviours()) if (b.started && b.isActiveAndEnabled && !doomed(b)) Call(b, "FixedUpdate");
						if (FixedStep != null) FixedStep();
					}
					finally { in_fixed_update = false; }
				}
			}

			foreach (var b in running_behaviours()) if (b.started && b.isActiveAndEnabled && !doomed(b)) Call(b, "Update");

			ResumeCoroutines();
			RunInvokes();

			foreach (var b in running_behaviours()) if (b.started && b.isActiveAndEnabled && !doomed(b)) Call(b, "LateUpdate");
			// This stub calls OnGUI once per frame, after LateUpdate. Unity calls it several times
			// per frame: at least once for layout, once for repaint, and once for each input
			// event.
			foreach (var b in running_behaviours()) if (b.isActiveAndEnabled) Call(b, "OnGUI");
			GUILayout.EndFrame();
			Render();

			Input.EndFrame();
			EndOfFrame();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var pending = running_behaviours().Where(b => !b.started && !doomed(b)).ToList();
				if (pending.Count == 0) return;
				foreach (var b in pending)
				{
					if (b.started || !b.isActiveAndEnabled || doomed(b)) continue;
					b.started = true;
					Call(b, "Start");
				}
			}
		}

		// A behaviour whose destroy (or its object's, or a parent's) is due gets no Start and no updates, as in Unity.
		static bool doomed(Behaviour b)
		{
			foreach (var p in pending_destroy)
			{
				if (p.Value > Time.time) continue;
				if (p.Key == (object)b) return true;
				for (var t = b.transform; t != null; t = t.parent_ref) if (p.Key == (object)t.gameObject) return true;
			}
			return false;
		}

		static void Render()
		{
			foreach (var camera in FindComponents(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToList())
			{
				// The stub passes two new blank textures to each camera's OnRenderImage. It
				// renders nothing into the source, and it drops the destination. Unity instead
				// passes the camera's rendered image as the source and shows what is written to
				// the destination.
				var source = new RenderTexture(Screen.width, Screen.height, 24);
				var destination = new RenderTexture(Screen.width, Screen.height, 24);
				foreach (var b in camera.gameObject.GetComponents<Behaviour>())
					if (b.isActiveAndEnabled && b.awoken) Call(b, "OnRenderImage", source, destination);
			}
		}

		internal static void EndOfFrame()
		{
			var due = pending_destroy.Where(p => p.Value <= Time.time).ToList();
			pending_destroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
			if (pending_scene != null) LoadPendingScene();
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method_name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, method_name = method_name };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner && !c.done && match(c)).ToList())
			{
				c.done = true;
				if (c.nested != null && c.nested.owner == (object)owner) c.nested.done = true;
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception e)
			{
				c.done = true;
				Debug.LogException(e);
				return;
			}
			var y = c.routine.Current;
			c.frame = Time.frameCount;
			c.resume_at = 0;
			c.nested = null;
			c.custom = null;
			if (y is WaitForSeconds) c.resume_at = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is Coroutine) c.nested = (Coroutine)y;
			else if (y is IEnumerator && !(y is CustomYieldInstruction)) c.nested = StartCoroutine(c.owner, (IEnumerator)y, null);
			else if (y is CustomYieldInstruction) c.custom = (CustomYieldInstruction)y;
		}

		static bool ready(Coroutine c)
		{
			if (c.nested != null) return c.nested.done;
			if (c.frame >= Time.frameCount) return false;
			if (c.custom != null) return !c.custom.keepWaiting;
			return Time.time >= c.resume_at;
		}

		static void ResumeCoroutines()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				bool progressed = false;
				foreach (var c in coroutines.ToList())
				{
					if (c.done || !ready(c)) continue;
					if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
					progressed = true;
					Advance(c);
				}
				coroutines.RemoveAll(c => c.done);
				if (!progressed) break;
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay, frame = Time.frameCount });
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.Where(i => i.at <= Time.time && i.frame < Time.frameCount).ToList())
			{
				invokes.Remove(i);
				if (!i.owner.destroyed && i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method);
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pending_destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				var all = subtree(go).ToList();
				foreach (var g in all) Deactivate(g);
				foreach (var g in all)
					foreach (var c in g.components.ToArray()) destroy_component(c, false);
				foreach (var g in all)
				{
					g.destroyed = true;
					objects.Remove(g);
				}
				if (go.transform_ref.parent_ref != null) go.transform_ref.parent_ref.children.Remove(go.transform_ref);
				return;
			}
			var component = obj as Component;
			if (component != null)
			{
				if (component is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				destroy_component(component, true);
				component.game_object.components.Remove(component);
				return;
			}
			obj.destroyed = true;
		}

		static void destroy_component(Component c, bool disable)
		{
			if (c.destroyed) return;
			var b = c as Behaviour;
			if (disable && b != null && b.enable_called)
			{
				b.enable_called = false;
				Call(b, "OnDisable");
			}
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
			invokes.RemoveAll(i => i.owner == (object)c);
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
		}

		internal static void KeepOnLoad(Object target)
		{
			var go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.keep_on_load = true;
		}

		// ---- scenes ----

		internal static void RequestLoad(string name) { pending_scene = name; }

		internal static void RequestLoad(int index)
		{
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pending_scene = scenes[index].Key;
		}

		static void LoadPendingScene()
		{
			var name = pending_scene;
			pending_scene = null;
			foreach (var go in objects.Where(g => g.transform_ref.parent_ref == null && !g.transform.root.gameObject.keep_on_load).ToList())
				DestroyNow(go);
			// A name that was never registered still unloads the scene here: the world is left
			// empty, scene_index is -1 and scene_name is that name. Unity refuses such a load with
			// an error and keeps the current scene.
			scene_index = scenes.FindIndex(s => s.Key == name);
			scene_name = name;
			Time.level_load_time = Time.time;
			if (scene_index >= 0) scenes[scene_index].Value();
			foreach (var b in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.live_components).OfType<MonoBehaviour>().ToList())
				if (!b.destroyed) Call(b, "OnLevelWasLoaded", scene_index);
		}

		internal static void Clear()
		{
			foreach (var go in objects.Where(g => g.transform_ref.parent_ref == null).ToList()) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pending_destroy.Clear();
			scenes.Clear();
			scene_name = "";
			scene_index = -1;
			pending_scene = null;
			Physics.Clear();
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original as Component)?.gameObject;
			// The stub clones only GameObjects and components and throws for any other Object.
			// Unity also instantiates other Objects, such as ScriptableObjects.
			if (source == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);

			var map = new Dictionary<object, object>();
			GameObject clone;
			suspend_activation = true;
			try
			{
				clone = clone_tree(source, null, map);
				clone.name = source.name + "(Clone)";
				// The clone's root is always made active here, even if the source was inactive. In
				// Unity, a clone keeps the source's activeSelf.
				clone.active_self = true;
				foreach (var pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform)) copy_fields(pair.Key, pair.Value, map);
			}
			finally { suspend_activation = false; }

			clone.transform.position = position ?? source.transform.position;
			clone.transform.rotation = rotation ?? source.transform.rotation;
			Activate(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject clone_tree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(source.name);
			map[source] = g;
			g.tag = source.tag;
			g.layer = source.layer;
			g.active_self = source.active_self;
			var t = ReplaceTransform(g, source.transform_ref.GetType());
			map[source.transform_ref] = t;
			copy_fields(source.transform_ref, t, map);
			if (parent != null) { t.parent_ref = parent; parent.children.Add(t); }
			foreach (var c in source.live_components.Where(c => !(c is Transform)))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.game_object = g;
				g.components.Add(copy);
				map[c] = copy;
				if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
			}
			foreach (var child in source.transform_ref.children.ToArray()) clone_tree(child.game_object, t, map);
			return g;
		}

		static readonly Assembly engine = typeof(World).Assembly;

		/// <summary>
		/// Copies what Unity serializes: for the engine's own components every field that is not
		/// [NonSerialized]; for scripts the public or [SerializeField] fields of serializable types.
		/// References into the cloned hierarchy point at the clones.
		/// </summary>
		static void copy_fields(object from, object to, Dictionary<object, object> map)
		{
			for (var t = from.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					bool engine_field = t.Assembly == engine;
					if (!engine_field && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value;
					if (copy_value(f.GetValue(from), f.FieldType, engine_field, map, out value)) f.SetValue(to, value);
				}
			}
		}

		static bool copy_value(object value, Type type, bool engine_field, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null) return engine_field || !is_serializable(type);
			var obj = value as Object;
			if (obj != null)
			{
				object mapped;
				if (map.TryGetValue(obj, out mapped)) result = mapped;
				return true;
			}
			var vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType) return true;
			if (value is Array)
			{
				var array = (Array)value;
				var copy = Array.CreateInstance(vt.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object item;
					if (copy_value(array.GetValue(i), vt.GetElementType(), engine_field, map, out item)) copy.SetValue(item, i);
				}
				result = copy;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(vt);
				foreach (var item in (IList)value)
				{
					object copy;
					copy_value(item, vt.GetGenericArguments()[0], engine_field, map, out copy);
					list.Add(copy);
				}
				result = list;
				return true;
			}
			if (!is_serializable(vt)) return false;
			if (map.ContainsKey(value)) { result = map[value]; return true; }
			var instance = Activator.CreateInstance(vt, true);
			map[value] = instance;
			copy_fields(value, instance, map);
			result = instance;
			return true;
		}

		/// <summary>
		/// A script's serialized arrays, lists and [Serializable] objects are never null after Unity
		/// deserializes it, also on AddComponent: they start empty.
		/// </summary>
		internal static void InitSerialized(object obj, int depth = 0)
		{
			if (depth > 5 || obj.GetType().Assembly == engine) return;
			for (var t = obj.GetType(); t != null && t != typeof(object) && t.Assembly != engine; t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(obj) != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
					var type = f.FieldType;
					if (!is_serializable(type) || type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) continue;
					var value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type, true);
					f.SetValue(obj, value);
					if (!type.IsArray && !type.IsGenericType) InitSerialized(value, depth + 1);
				}
			}
		}

		static bool is_serializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray) return is_serializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return is_serializable(type.GetGenericArguments()[0]);
			if (type.IsGenericType || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)) return false;
			return type.IsSerializable;
		}
	}
}
