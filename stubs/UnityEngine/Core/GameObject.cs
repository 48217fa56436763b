// Stand-in for the Unity engine: GameObject (components, activity, tags, layers, messages, lookups).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool isPrefabRoot;
		Transform trans;

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			base.name = name ?? "";
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			trans = rect ? new RectTransform() : new Transform();
			Engine.Attach(this, trans);
			Engine.Register(this);
			foreach (Type t in components)
			{
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
			}
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		internal void ReplaceTransform(Transform t) { trans = t; }

		/// <summary>
		/// Any string is accepted as a tag here. Unity logs an error when the tag is not defined in
		/// the tag settings.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is stored here. Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = trans; t != null; t = t.parentInternal)
				{
					if (!t.gameObject.active) return false;
				}
				return true;
			}
		}

		internal bool IsPrefab { get { return trans.root.gameObject.isPrefabRoot; } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy) Engine.ActivityChanged(this, !before);
		}

		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			CollectOwn(list);
			return list.ToArray();
		}

		void CollectOwn<T>(List<T> list)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T tc) list.Add(tc);
			}
		}

		Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component own = GetComponent(type);
			if (own != null) return own;
			return InChildren(type, includeInactive);
		}

		Component InChildren(Type type, bool includeInactive)
		{
			foreach (Transform child in trans.children)
			{
				GameObject g = child.gameObject;
				if (child.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
				Component c = g.GetComponent(type) ?? g.InChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		/// <summary>This object's components (always searched), then those of its (active) descendants.</summary>
		internal void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			CollectOwn(list);
			foreach (Transform child in trans.children)
			{
				if (child.destroyed || (!includeInactive && !child.gameObject.activeInHierarchy)) continue;
				child.gameObject.CollectInChildren(list, includeInactive);
			}
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null); }

		public void SendMessageUpwards(string methodName, object value)
		{
			bool received = false;
			for (Transform t = trans; t != null; t = t.parentInternal)
			{
				received |= Engine.Send(t.gameObject, methodName, value);
			}
			if (!received && activeInHierarchy) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// A tag that no object has gives an empty array here, whether it is defined or not. Unity
		/// throws a UnityException for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.LiveSceneObjects())
			{
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			}
			return list.ToArray();
		}
	}
}
