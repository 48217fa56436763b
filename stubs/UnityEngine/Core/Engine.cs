// Stand-in for the Unity engine: the player loop (registry of objects, life-cycle messages, frames, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The script messages a component type answers, found by name on any access level.</summary>
	internal sealed class TypeMessages
	{
		const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly Dictionary<Type, TypeMessages> cache = new Dictionary<Type, TypeMessages>();

		readonly Type type;
		readonly Dictionary<string, MethodInfo[]> named = new Dictionary<string, MethodInfo[]>();
		public readonly MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnGUI, OnDestroy;
		public readonly bool hostFrame;

		TypeMessages(Type t)
		{
			type = t;
			Awake = Find("Awake"); OnEnable = Find("OnEnable"); OnDisable = Find("OnDisable"); Start = Find("Start");
			Update = Find("Update"); LateUpdate = Find("LateUpdate"); OnGUI = Find("OnGUI"); OnDestroy = Find("OnDestroy");
			MethodInfo hf = t.GetMethod("HostFrame", BindingFlags.NonPublic | BindingFlags.Instance);
			hostFrame = hf != null && hf.DeclaringType != typeof(Component);
		}

		public static TypeMessages For(Type t)
		{
			TypeMessages m;
			if (!cache.TryGetValue(t, out m)) cache[t] = m = new TypeMessages(t);
			return m;
		}

		MethodInfo Find(string name) { return Named(name)[0]; }

		/// <summary>[0] the method without parameters, [1] the one with one parameter.</summary>
		public MethodInfo[] Named(string name)
		{
			MethodInfo[] found;
			if (named.TryGetValue(name, out found)) return found;
			found = new MethodInfo[2];
			for (Type k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
			{
				foreach (MethodInfo m in k.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n < 2 && found[n] == null) found[n] = m;
				}
			}
			named[name] = found;
			return found;
		}
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<Type, List<Component>> byType = new Dictionary<Type, List<Component>>();
		static readonly Dictionary<Type, Type[]> assignable = new Dictionary<Type, Type[]>();
		static readonly List<MonoBehaviour> startPending = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> lateUpdaters = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> guiers = new List<MonoBehaviour>();
		static readonly List<Component> hostFramers = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		internal static bool building;
		static int garbage;

		internal static void Reset()
		{
			objects.Clear(); byType.Clear(); assignable.Clear(); startPending.Clear();
			updaters.Clear(); lateUpdaters.Clear(); guiers.Clear(); hostFramers.Clear();
			destroyQueue.Clear();
			building = false; garbage = 0;
			Coroutines.Reset();
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Attach(GameObject go, Component c)
		{
			c.go = go;
			c.msgs = TypeMessages.For(c.GetType());
			go.components.Add(c);
			Type t = c.GetType();
			List<Component> list;
			if (!byType.TryGetValue(t, out list))
			{
				byType[t] = list = new List<Component>();
				assignable.Clear();
			}
			list.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (c.msgs.Update != null) updaters.Add(mb);
				if (c.msgs.LateUpdate != null) lateUpdaters.Add(mb);
				if (c.msgs.OnGUI != null) guiers.Add(mb);
			}
			if (c.msgs.hostFrame) hostFramers.Add(c);
			if (c is Collider2D c2) Physics2D.Register(c2);
			if (c is Collider c3) Physics.Register(c3);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (type == typeof(Transform)) return go.transform;
			if (type == typeof(RectTransform)) return ToRectTransform(go);
			Component c = CreateComponent(go, type);
			if (!building && !go.IsPrefab && go.activeInHierarchy) Wake(c);
			return c;
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			return c;
		}

		static RectTransform ToRectTransform(GameObject go)
		{
			Transform old = go.transform;
			if (old is RectTransform r0) return r0;
			RectTransform r = new RectTransform();
			r.localPos = old.localPos; r.localRot = old.localRot; r.localScl = old.localScl;
			r.parentInternal = old.parentInternal;
			if (old.parentInternal != null)
			{
				List<Transform> siblings = old.parentInternal.children;
				siblings[siblings.IndexOf(old)] = r;
			}
			foreach (Transform child in old.children)
			{
				child.parentInternal = r;
				r.children.Add(child);
			}
			old.destroyed = true;
			go.components.Remove(old);
			Attach(go, r);
			go.components.Remove(r);
			go.components.Insert(0, r);
			go.ReplaceTransform(r);
			r.awoken = old.awoken;
			return r;
		}

		// ---- life cycle ----

		internal static object Call(Component c, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void Message(Component c, MethodInfo m)
		{
			if (m == null) return;
			object result = Call(c, m, null);
			// Here, any message that returns an IEnumerator starts a coroutine, including Awake,
			// OnEnable and Update. Unity lets Start run as a coroutine but not Awake or Update.
			if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.destroyed && mb.go.activeInHierarchy)
			{
				Coroutines.Start(mb, routine);
			}
		}

		static MethodInfo Pick(Component c, string name, object value)
		{
			MethodInfo[] ms = c.msgs.Named(name);
			if (value != null && ms[1] != null && ms[1].GetParameters()[0].ParameterType.IsInstanceOfType(value)) return ms[1];
			return ms[0] ?? ms[1];
		}

		static object[] Args(MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0) return null;
			Type pt = ps[0].ParameterType;
			if (value == null && pt.IsValueType) value = Activator.CreateInstance(pt);
			return new[] { value };
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = Pick(c, name, value);
				if (m == null) continue;
				received = true;
				object result = Call(c, m, Args(m, value));
				if (result is IEnumerator routine && !c.destroyed && go.activeInHierarchy) Coroutines.Start((MonoBehaviour)c, routine);
			}
			return received;
		}

		static void Enable(Behaviour b)
		{
			b.enableCalled = true;
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null && !mb.started) startPending.Add(mb);
			Message(b, b.msgs.OnEnable);
		}

		static void Disable(Behaviour b)
		{
			b.enableCalled = false;
			Message(b, b.msgs.OnDisable);
		}

		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Message(c, c.msgs.Awake);
			if (c.destroyed || !c.go.activeInHierarchy) return;
			if (c is Behaviour b && b.enabledValue && !b.enableCalled) Enable(b);
		}

		/// <summary>Awake/OnEnable for an object and its active descendants.</summary>
		internal static void WakeTree(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !go.activeInHierarchy) continue;
				if (!c.awoken) Wake(c);
				else if (c is Behaviour b && b.enabledValue && !b.enableCalled) Enable(b);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.active) WakeTree(child.gameObject);
			}
		}

		static void DisableTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (c is Behaviour b && b.enableCalled) Disable(b);
				if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.active) DisableTree(child.gameObject);
			}
		}

		internal static void ActivityChanged(GameObject go, bool nowActive)
		{
			if (building || go.destroyed || go.IsPrefab) return;
			if (nowActive) WakeTree(go);
			else DisableTree(go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || !b.awoken || building || b.go == null || b.go.IsPrefab || !b.go.activeInHierarchy) return;
			if (b.enabledValue && !b.enableCalled) Enable(b);
			else if (!b.enabledValue && b.enableCalled) Disable(b);
		}

		/// <summary>Awake and OnEnable for every active scene object not yet awake (after a scene build).</summary>
		internal static void WakeScene()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				GameObject go = objects[i];
				if (go.destroyed || go.IsPrefab || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!c.awoken && go.activeInHierarchy) Wake(c);
				}
			}
		}

		static void RunStarts()
		{
			while (startPending.Count > 0)
			{
				MonoBehaviour[] batch = startPending.ToArray();
				startPending.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.destroyed || mb.started || !mb.enabledValue || !mb.go.activeInHierarchy) continue;
					mb.started = true;
					Message(mb, mb.msgs.Start);
				}
			}
		}

		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.started && mb.enabledValue && mb.go.activeInHierarchy; }

		/// <summary>One frame of the player loop; mouse is the host's pointer step before Update.</summary>
		internal static void Frame(Action mouse)
		{
			// This frame has no FixedUpdate or physics step. Unity's player loop runs FixedUpdate
			// zero or more times before Update.
			Time.BeginFrame();
			RunStarts();
			mouse?.Invoke();
			int n = updaters.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = updaters[i];
				if (Runs(mb)) Message(mb, mb.msgs.Update);
			}
			Coroutines.Resume(false);
			n = lateUpdaters.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = lateUpdaters[i];
				if (Runs(mb)) Message(mb, mb.msgs.LateUpdate);
			}
			n = hostFramers.Count;
			for (int i = 0; i < n; i++)
			{
				Component c = hostFramers[i];
				if (c.destroyed || !c.awoken || (c is Behaviour b && !b.enabledValue) || !c.go.activeInHierarchy) continue;
				try { c.HostFrame(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			GUI.HostLabels.Clear();
			n = guiers.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = guiers[i];
				// OnGUI is called once a frame here. Unity calls it once for each GUI event, so
				// possibly several times a frame.
				if (Runs(mb)) Message(mb, mb.msgs.OnGUI);
			}
			Coroutines.Resume(true);
			ProcessDestroys();
			Compact(false);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj) { destroyQueue.Add(obj); }

		internal static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.children) CollectTree(child.gameObject, into);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c is Behaviour b && b.enableCalled && !c.destroyed) Disable(b);
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c.awoken && !c.destroyed) Message(c, c.msgs.OnDestroy);
					}
				}
				Transform p = go.transform.parentInternal;
				if (p != null) p.children.Remove(go.transform);
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					foreach (Component c in g.components) Dispose(c);
				}
				garbage += tree.Count;
			}
			else if (obj is Component comp)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
					return;
				}
				if (comp is Behaviour b && b.enableCalled) Disable(b);
				if (comp.awoken) Message(comp, comp.msgs.OnDestroy);
				comp.go.components.Remove(comp);
				Dispose(comp);
				garbage++;
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Dispose(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			if (c is Collider2D c2) Physics2D.Unregister(c2);
			if (c is Collider c3) Physics.Unregister(c3);
		}

		static void Compact(bool force)
		{
			if (!force && garbage < 2000) return;
			garbage = 0;
			objects.RemoveAll(o => o.destroyed);
			foreach (List<Component> list in byType.Values) list.RemoveAll(c => c.destroyed);
			updaters.RemoveAll(c => c.destroyed);
			lateUpdaters.RemoveAll(c => c.destroyed);
			guiers.RemoveAll(c => c.destroyed);
			hostFramers.RemoveAll(c => c.destroyed);
			startPending.RemoveAll(c => c.destroyed);
		}

		/// <summary>Destroys every scene object (not prefabs, not DontDestroyOnLoad), builds the next scene and wakes it.</summary>
		internal static void LoadScene(Action build)
		{
			foreach (GameObject root in SceneRoots().ToList())
			{
				if (!root.destroyed) DestroyNow(root);
			}
			ProcessDestroys();
			Compact(true);
			building = true;
			try { build?.Invoke(); }
			finally { building = false; }
			WakeScene();
		}

		// ---- lookups ----

		internal static IEnumerable<GameObject> LiveSceneObjects()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				GameObject go = objects[i];
				if (!go.destroyed && !go.IsPrefab) yield return go;
			}
		}

		internal static IEnumerable<GameObject> SceneRoots()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				GameObject go = objects[i];
				if (!go.destroyed && go.transform.parentInternal == null && !go.isPrefabRoot) yield return go;
			}
		}

		internal static List<Object> FindObjects(Type type, bool first)
		{
			List<Object> result = new List<Object>();
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in LiveSceneObjects())
				{
					if (go.activeInHierarchy) { result.Add(go); if (first) break; }
				}
				return result;
			}
			Type[] types;
			if (!assignable.TryGetValue(type, out types))
			{
				assignable[type] = types = byType.Keys.Where(type.IsAssignableFrom).ToArray();
			}
			foreach (Type t in types)
			{
				foreach (Component c in byType[t])
				{
					if (c.destroyed || c.go.IsPrefab || !c.go.activeInHierarchy) continue;
					result.Add(c);
					if (first && types.Length == 1) return result;
				}
			}
			if (types.Length > 1) result.Sort((a, b) => a.id.CompareTo(b.id));
			if (first && result.Count > 1) result.RemoveRange(1, result.Count - 1);
			return result;
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}
}
