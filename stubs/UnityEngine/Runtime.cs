// Stand-in for Unity's player loop: the host side that the real engine keeps native.
// The player program (player/) drives it: Frame() runs one frame (scene loads, Awake/Start/Update/LateUpdate,
// the contact pass, coroutines, Invoke, Destroy at the end of the frame, a fixed time step); SceneLoader builds a scene's roots.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Runtime
	{
		/// <summary>
		/// Every frame counts as exactly this long, scaled by Time.timeScale, whatever wall time
		/// passes. In Unity, by contrast, the frame time follows the real frame rate. At a
		/// timeScale of 1, thirty frames make one second of time.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		internal static readonly List<GameObject> roots = new List<GameObject>();

		/// <summary>Builds the named scene's roots (set by the player); false when the scene is unknown.</summary>
		public static Func<string, bool> SceneLoader;
		/// <summary>Where Debug.Log and the engine's own messages go.</summary>
		public static Action<string> Log = Console.WriteLine;

		class Life { public bool awoken, started, enabledCalled; }
		class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float until;
			public int frame;	// the frame of its last step: a routine goes on at the earliest on the next frame
			public Coroutine handle;
		}
		class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }
		class PendingLoad { public string name; public bool additive; public AsyncOperation op; }

		static readonly Dictionary<Component, Life> lives = new Dictionary<Component, Life>(ReferenceEqualityComparer.Instance);
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<PendingLoad> loads = new List<PendingLoad>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static List<Component> building;

		internal static float time, unscaledTime, levelLoadTime;
		internal static int frameCount;
		public static string loadedLevelName = "";
		internal static int loadedLevel = -1;
		internal static readonly List<string> levelNames = new List<string>();

		public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

		public static IEnumerable<GameObject> AllObjects()
		{
			foreach (GameObject r in roots.ToArray())
				foreach (GameObject go in r.transform.SelfAndDescendants())
					yield return go;
		}

		public static bool IsLoading { get { return loads.Count > 0; } }

		// ---- what the host feeds ----

		/// <summary>The touch (mouse button 0) is down or up at a screen point from the next frame on.</summary>
		public static void Pointer(Vector3 screenPos, bool pressed) { Input.Feed(screenPos, pressed); }

		/// <summary>The key is down for the next frame.</summary>
		public static void Key(KeyCode key) { Input.FeedKey(key); }

		/// <summary>A prefab: a GameObject outside the scene that only Instantiate copies into it.</summary>
		public static GameObject CreateAsset(string name)
		{
			GameObject go = new GameObject(name, false);
			go.asset = true;
			return go;
		}

		// ---- scenes ----

		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			PendingLoad p = new PendingLoad { name = name, additive = additive, op = new AsyncOperation() };
			loads.Add(p);
			return p.op;
		}

		static void DoLoad(PendingLoad p)
		{
			if (!p.additive)
			{
				foreach (GameObject r in roots.ToArray())
					if (!r.keepOnLoad) DestroyNow(r);
				foreach (Routine r in routines.ToArray())
					if (r.owner.destroyed) routines.Remove(r);
			}
			Log("[scene] loading \"" + p.name + "\"" + (p.additive ? " (additive)" : ""));
			BeginBuild();
			bool known = SceneLoader != null && SceneLoader(p.name);
			EndBuild();
			if (!known) Log("[scene] \"" + p.name + "\" is not in the scene table");
			if (!p.additive)
			{
				loadedLevelName = p.name;
				if (!levelNames.Contains(p.name)) levelNames.Add(p.name);
				// The level index is the order in which scene names were first loaded here: the
				// first scene gets 0 and the next new one gets 1. In Unity, by contrast,
				// loadedLevel is the scene's index in the build settings.
				loadedLevel = levelNames.IndexOf(p.name);
				levelLoadTime = time;
				foreach (GameObject go in AllObjects())
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour && go.activeInHierarchy) Call(c, "OnLevelWasLoaded", loadedLevel);
			}
			p.op.done = true;
		}

		/// <summary>Components created between BeginBuild and EndBuild get Awake only at EndBuild (fields are filled first).</summary>
		public static void BeginBuild() { if (building == null) building = new List<Component>(); }

		public static void EndBuild()
		{
			List<Component> list = building;
			building = null;
			if (list == null) return;
			foreach (Component c in list)
				if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
		}

		// ---- the frame ----

		public static void Frame()
		{
			WWW.WaitPending();
			while (loads.Count > 0)
			{
				PendingLoad p = loads[0];
				loads.RemoveAt(0);
				DoLoad(p);
			}

			Input.BeginFrame();

			foreach (Component c in Behaviours())
			{
				Life l = LifeOf(c);
				if (l.awoken && !l.started && Runs(c))
				{
					l.started = true;
					Call(c, "Start", null);
				}
			}

			// No FixedUpdate message is sent anywhere in this frame loop. Unity, by contrast,
			// calls FixedUpdate on its fixed time step.
			foreach (Component c in Behaviours())
				if (Runs(c) && LifeOf(c).started) Call(c, "Update", null);

			foreach (GameObject go in AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is NavMeshAgent && !c.destroyed && ((Behaviour)c).enabled) ((NavMeshAgent)c).Step(FrameTime * Time.timeScale);
			Physics.Contacts();

			StepRoutines(false);
			StepInvokes();

			foreach (Component c in Behaviours())
				if (Runs(c) && LifeOf(c).started) Call(c, "LateUpdate", null);

			StepRoutines(true);

			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= time)
				{
					destroyQueue.Remove(d);
					DestroyNow(d.Key);
				}

			Input.EndFrame();
			frameCount++;
			time += FrameTime * Time.timeScale;
			unscaledTime += FrameTime;
		}

		static List<Component> Behaviours()
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour) list.Add(c);
			return list;
		}

		static bool Runs(Component c)
		{
			return !c.destroyed && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy;
		}

		static Life LifeOf(Component c)
		{
			Life l;
			if (!lives.TryGetValue(c, out l)) lives[c] = l = new Life();
			return l;
		}

		// ---- lifecycle ----

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour)) return;
			if (building != null) { building.Add(c); return; }
			if (c.gameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			Life l = LifeOf(c);
			if (!l.awoken)
			{
				l.awoken = true;
				Call(c, "Awake", null);
			}
			if (!c.destroyed && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy && !l.enabledCalled)
			{
				l.enabledCalled = true;
				Call(c, "OnEnable", null);
			}
		}

		static void Sleep(Component c)
		{
			Life l = LifeOf(c);
			if (l.enabledCalled)
			{
				l.enabledCalled = false;
				Call(c, "OnDisable", null);
			}
			StopCoroutines((MonoBehaviour)c, null);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || building != null) return;
			foreach (GameObject g in go.transform.SelfAndDescendants())
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is MonoBehaviour)) continue;
					if (now && g.activeInHierarchy) Wake(c);
					else if (!now) Sleep(c);
				}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour) || !b.gameObject.activeInHierarchy || building != null) return;
			if (b.enabled) Wake(b);
			else if (LifeOf(b).enabledCalled) { LifeOf(b).enabledCalled = false; Call(b, "OnDisable", null); }
		}

		// ---- messages ----

		public static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			methodCache[key] = m;
			return m;
		}

		/// <summary>Calls a message on a component as Unity does; an exception is logged and the frame goes on.</summary>
		internal static bool Call(Component c, string name, object arg)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			try
			{
				object r = m.Invoke(c, ps.Length == 0 ? null : new object[] { Coerce(arg, ps[0].ParameterType) });
				if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, name);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
			return true;
		}

		static object Coerce(object arg, Type t)
		{
			if (arg == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(arg)) return arg;
			try { return Convert.ChangeType(arg, t); } catch { return arg; }
		}

		public static void LogException(Exception e)
		{
			Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e, string name)
		{
			Coroutine handle = new Coroutine { routine = e };
			if (e == null) { handle.done = true; return handle; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Log("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive!");
				handle.done = true;
				return handle;
			}
			Routine r = new Routine { owner = owner, name = name, handle = handle };
			r.stack.Push(e);
			routines.Add(r);
			Advance(r);
			return handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Routine r in routines.ToArray())
				if (r.owner == (object)owner && (name == null || r.name == name)) Finish(r);
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e)
		{
			foreach (Routine r in routines.ToArray())
				if (r.owner == (object)owner && r.handle.routine == e) Finish(r);
		}

		static void Finish(Routine r)
		{
			routines.Remove(r);
			r.handle.done = true;
		}

		static bool Ready(Routine r, bool endOfFrame)
		{
			object w = r.wait;
			if (endOfFrame) return w is WaitForEndOfFrame;
			if (w is WaitForEndOfFrame) return false;
			if (w is WaitForSeconds) return time >= r.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		static void StepRoutines(bool endOfFrame)
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!routines.Contains(r)) continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { Finish(r); continue; }
				if ((endOfFrame || r.frame != frameCount) && Ready(r, endOfFrame)) Advance(r);
			}
		}

		static void Advance(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator e = r.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { LogException(ex); Finish(r); return; }
				if (!routines.Contains(r)) return;
				if (!more) { r.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
				r.wait = y;
				r.frame = frameCount;
				if (y is WaitForSeconds) r.until = time + ((WaitForSeconds)y).seconds;
				return;
			}
			Finish(r);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(i => i.owner == (object)owner && i.method == method);
		}

		static void StepInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.at > time || !Runs(i.owner)) continue;
				if (i.repeat > 0) i.at += i.repeat;
				else invokes.Remove(i);
				Call(i.owner, i.method, null);
			}
		}

		// ---- Destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>(go.transform.SelfAndDescendants());
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour)
						{
							if (g.activeInHierarchy) Sleep(c);
							if (LifeOf(c).awoken) Call(c, "OnDestroy", null);
						}
				go.transform.DetachForDestroy();
				foreach (GameObject g in all)
				{
					g.destroyed = true;
					foreach (Component c in g.components) { c.destroyed = true; lives.Remove(c); }
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is MonoBehaviour)
				{
					if (comp.gameObject.activeInHierarchy) Sleep(comp);
					if (LifeOf(comp).awoken) Call(comp, "OnDestroy", null);
				}
				comp.gameObject.components.Remove(comp);
				lives.Remove(comp);
			}
			obj.destroyed = true;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool outer = building == null;
			BeginBuild();
			GameObject copy = CopyTree(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in map)
				if (kv.Key is Component) CopyFields((Component)kv.Key, (Component)kv.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (outer) EndBuild();
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, parent == null);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.owner = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children.ToArray())
				CopyTree(child.gameObject, go.transform, map);
			foreach (Component c in go.components) ComponentAdded(c);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Transform) return;
			bool engine = from.GetType().Assembly == typeof(Runtime).Assembly;
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Runtime).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!engine && !engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			AnimationState state = v as AnimationState;
			if (state != null) return state.Copy();
			Array a = v as Array;
			if (a != null)
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in (IList)v) n.Add(Remap(o, map));
				return n;
			}
			// Any other value keeps its reference. A plain class instance or a Dictionary in a
			// copied field is therefore shared by the original and the clone. Unity, by contrast,
			// gives the clone its own copy of a serializable class and does not copy a Dictionary
			// at all.
			return v;
		}
	}
}
