// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, print).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal TypeMessages msgs;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public override string name
		{
			get { return go != null ? go.name : base.name; }
			set { if (go != null) go.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		/// <summary>
		/// Component here has only this three-argument SendMessage. Unity's Component also has the
		/// one-argument, two-argument and options-only forms.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { go.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value); }

		/// <summary>Called by the host once a frame for components of active scene objects (enabled behaviours only).</summary>
		internal virtual void HostFrame() { }

		/// <summary>What the component shows, for the host's "show PATH".</summary>
		internal virtual string HostDescribe() { return null; }

		/// <summary>The text a player reads on it, for the host's "show".</summary>
		internal virtual string HostVisibleText() { return null; }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		internal bool enableCalled;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>
		/// This stub has no StopCoroutine, StopAllCoroutines or string-named StartCoroutine, unlike
		/// Unity's MonoBehaviour.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (destroyed || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
