// Stand-in for the engine's player loop: the host's own API (levels, frames, prefabs) and the
// lifecycle the real engine runs (Awake/OnEnable/Start/Update/OnDisable/OnDestroy, coroutines,
// Invoke, deferred destroys, level loads). Messages are found by reflection, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly List<Component> pendingStart = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<GameObject> building;
		static string pendingLevel;

		/// <summary>Errors logged and exceptions thrown by the game's code, as the console would show them.</summary>
		public static readonly List<string> errors = new List<string>();
		public static bool quitRequested;
		public const float frameTime = 1f / 60f;

		public static void RegisterLevel(string name, Action build) { levels[name] = build; }

		/// <summary>Loads a level now, as the real engine does at startup.</summary>
		public static void LoadLevel(string name)
		{
			pendingLevel = null;
			while (true)
			{
				List<GameObject> gone = scene.FindAll(g => g.transform.parent == null && !g.persistent);
				if (gone.Count == 0) break;
				foreach (GameObject go in gone) DestroyNow(go);
			}
			Application.loadedLevelName = name;
			// An unregistered name throws KeyNotFoundException here, whereas Unity only logs that
			// the level couldn't be loaded.
			Build(levels[name]);
		}

		/// <summary>Creates objects as a scene does: Awake and OnEnable only once all of them exist.</summary>
		public static void Build(Action build)
		{
			List<GameObject> outer = building;
			building = new List<GameObject>();
			List<GameObject> made = building;
			try { build(); }
			finally { building = outer; }
			foreach (GameObject go in made)
				if (!go.destroyed && go.activeInHierarchy) Activate(go);
		}

		/// <summary>Takes an object tree out of the scene: it is kept as a prefab and never runs.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (GameObject g in Tree(go)) { g.isPrefab = true; scene.Remove(g); }
			return go;
		}

		public static void Reset()
		{
			foreach (GameObject go in scene.ToArray()) if (!go.destroyed) DestroyNow(go);
			scene.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			levels.Clear(); errors.Clear();
			pendingLevel = null; quitRequested = false;
			Time.time = 0; Time.frameCount = 0;
			Input.Clear();
		}

		public static void Run(float seconds)
		{
			for (int i = 0, n = (int)Math.Round(seconds / frameTime); i < n; i++) Step();
		}

		public static void Step() { Step(frameTime); }

		/// <summary>One frame: time and input, pending Starts, physics, Update, animation, coroutines and invokes, destroys, level load.</summary>
		public static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			Input.NextFrame();

			foreach (Component c in pendingStart.ToArray())
			{
				if (c.destroyed) { pendingStart.Remove(c); continue; }
				if (!c.gameObject.activeInHierarchy || !((Behaviour)c).enabled) continue;
				pendingStart.Remove(c);
				c.started = true;
				object r = Call(c, "Start");
				if (r is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
			}

			Physics.Simulate(dt);

			foreach (MonoBehaviour b in Live<MonoBehaviour>())
				if (b.started && b.enabled) Call(b, "Update");
			foreach (Animator a in Live<Animator>()) if (a.enabled) a.Advance(dt);
			foreach (Animation a in Live<Animation>()) if (a.enabled) a.Advance(dt);

			foreach (Coroutine co in coroutines.ToArray()) if (Ready(co)) Resume(co);
			coroutines.RemoveAll(co => co.done);
			foreach (KeyValuePair<float, Action> inv in invokes.ToArray())
				if (inv.Key <= Time.time + 1e-4f) { invokes.Remove(inv); inv.Value(); }

			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingLevel != null) LoadLevel(pendingLevel);
		}

		internal static void RequestLevel(string name) { pendingLevel = name; }
		internal static List<GameObject> Scene() { return scene; }

		/// <summary>Enabled-or-not components of type T on active scene objects, in creation order.</summary>
		public static List<T> Live<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in scene.ToArray())
				if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) if (c is T && !c.destroyed) found.Add((T)c);
			return found;
		}

		internal static List<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform t in list[i].transform.children) list.Add(t.gameObject);
			return list;
		}

		internal static void Register(GameObject go)
		{
			scene.Add(go);
			if (building != null) building.Add(go);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in req.types)
					if (go.GetComponent(t) == null) AddComponent(go, t == typeof(Collider) ? typeof(BoxCollider) : t);
			Component c = (Component)Activator.CreateInstance(type, true);
			go.Attach(c);
			if (building == null && go.activeInHierarchy) Wake(c);
			return c;
		}

		static void Wake(Component c)
		{
			if (c.awakened) return;
			c.awakened = true;
			Call(c, "Awake");
			if (c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnEnable");
			if (c is MonoBehaviour && !c.started && !c.destroyed) pendingStart.Add(c);
		}

		static void Activate(GameObject root)
		{
			foreach (GameObject go in Tree(root))
				if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) Wake(c);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeFlag == value) return;
			List<GameObject> tree = Tree(go);
			List<GameObject> wasActive = tree.FindAll(g => g.activeInHierarchy);
			go.activeFlag = value;
			foreach (GameObject g in tree)
			{
				bool now = g.activeInHierarchy;
				if (now == wasActive.Contains(g)) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (now && !c.awakened) Wake(c);
					else if (c is Behaviour && ((Behaviour)c).enabled && c.awakened) Call(c, now ? "OnEnable" : "OnDisable");
					if (!now && c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
				}
			}
		}

		internal static void QueueDestroy(Object o)
		{
			if (o && !destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			GameObject go = o as GameObject;
			if (go == null)
			{
				Component c = (Component)o;
				Retire(c);
				c.gameObject.components.Remove(c);
				return;
			}
			List<GameObject> tree = Tree(go);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray()) Retire(c);
			foreach (GameObject g in tree) { g.destroyed = true; scene.Remove(g); }
			go.transform.Detach();
		}

		static void Retire(Component c)
		{
			if (c.destroyed) return;
			if (c.awakened && c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
			if (c.awakened) Call(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation; }
			foreach (Object copy in map.Values)
				if (copy is Component) Remap((Component)copy, map);
			if (building == null && clone.activeInHierarchy) Activate(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			copy.tag = source.tag; copy.layer = source.layer; copy.activeFlag = source.activeFlag;
			map[source] = copy;
			foreach (Component c in source.components)
			{
				if (c.destroyed) continue;
				Component cc = c is Transform ? new Transform() : (Component)c.ShallowCopy();
				cc.awakened = cc.started = false;
				copy.Attach(cc);
				cc.OnCloned();
				map[c] = cc;
			}
			copy.transform.CopyPlacement(source.transform, parent);
			Register(copy);
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>Points the game's own fields that reference objects inside the cloned tree at the clones.</summary>
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					Object mapped;
					if (v is Object && map.TryGetValue((Object)v, out mapped)) f.SetValue(c, mapped);
					else if (v is IList && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						IList copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object item in (IList)v) copy.Add(item is Object && map.ContainsKey((Object)item) ? map[(Object)item] : item);
						f.SetValue(c, copy);
					}
					else if (v is Array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						Array copy = (Array)((Array)v).Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							Object item = copy.GetValue(i) as Object;
							if (item != null && map.ContainsKey(item)) copy.SetValue(map[item], i);
						}
						f.SetValue(c, copy);
					}
				}
		}

		static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == args) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a message method with no arguments, if the component has one.</summary>
		internal static object Call(Component c, string name)
		{
			if (!(c is MonoBehaviour)) return null;
			MethodInfo m = Find(c.GetType(), name, 0);
			return m == null ? null : Invoke(m, c, new object[0]);
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + m.DeclaringType.Name + "." + m.Name + "\n" + e.InnerException.StackTrace);
				return null;
			}
		}

		internal static void Send(IList<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour)) continue;
					MethodInfo m = (value != null ? Find(c.GetType(), name, 1) : null) ?? Find(c.GetType(), name, 0);
					if (m == null) continue;
					received = true;
					Invoke(m, c, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Resume(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}

		static bool Ready(Coroutine co)
		{
			if (co.done) return false;
			if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; return false; }
			if (co.waitingOn is WaitForSeconds) return Time.time + 1e-4f >= co.resumeAt;
			if (co.waitingOn is Coroutine) return ((Coroutine)co.waitingOn).done;
			// Any other yielded value, a WWW included, resumes the coroutine on the next frame;
			// Unity waits until a WWW has finished.
			return true;
		}

		static void Resume(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + " in a coroutine of " + co.owner.GetType().Name + "\n" + e.StackTrace);
				more = false;
			}
			if (!more) { co.done = true; return; }
			co.waitingOn = co.routine.Current;
			if (co.waitingOn is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)co.waitingOn).seconds;
		}

		internal static void Invoke(MonoBehaviour owner, string name, float delay)
		{
			invokes.Add(new KeyValuePair<float, Action>(Time.time + delay, delegate
			{
				MethodInfo m = Find(owner.GetType(), name, 0);
				// A missing method is skipped without a message, whereas Unity logs that the
				// Invoke couldn't be called.
				if (owner && m != null) Invoke(m, owner, new object[0]);
			}));
		}
	}
}
