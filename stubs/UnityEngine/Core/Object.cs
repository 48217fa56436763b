// Stand-in for the Unity engine: UnityEngine.Object (null rule, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;

		public virtual string name { get; set; } = "";

		internal Object CopyAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.id = ++nextId;
			o.destroyed = false;
			return o;
		}

		public override int GetHashCode() { return id; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null) return false;
			return this == o;
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> all = Engine.FindObjects(typeof(T), false);
			T[] result = new T[all.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)all[i];
			return result;
		}
	}
}
