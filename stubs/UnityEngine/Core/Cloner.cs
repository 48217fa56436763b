// Stand-in for the Unity engine: Instantiate's copy of an object hierarchy (serialized fields, remapped references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.CopyAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneStructure(source, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			clone.name = source.name + "(Clone)";
			Transform t = clone.transform;
			if (position.HasValue)
			{
				t.localPos = position.Value;
				t.localRot = rotation.Value;
			}
			t.Changed();
			if (!Engine.building && !clone.IsPrefab && clone.activeInHierarchy) Engine.WakeTree(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CloneStructure(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			Transform st = src.transform;
			GameObject go = st is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			go.active = src.active;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			Transform t = go.transform;
			map[st] = t;
			t.localPos = st.localPos;
			t.localRot = st.localRot;
			t.localScl = st.localScl;
			if (st is RectTransform) pairs.Add(new KeyValuePair<Component, Component>(st, t));
			foreach (Component c in src.components)
			{
				if (c == (object)st || c.destroyed) continue;
				Component d = Engine.CreateComponent(go, c.GetType());
				if (c is Behaviour b) ((Behaviour)d).enabledValue = b.enabledValue;
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform child in st.children)
			{
				if (child.destroyed) continue;
				GameObject cc = CloneStructure(child.gameObject, map, pairs);
				cc.transform.parentInternal = t;
				t.children.Add(cc.transform);
			}
			return go;
		}

		static bool IsBase(Type k)
		{
			return k == null || k == typeof(MonoBehaviour) || k == typeof(Behaviour) || k == typeof(Component) || k == typeof(Object) || k == typeof(object) || k == typeof(Transform);
		}

		/// <summary>Fields Instantiate copies: all of an engine type's own fields, the serialized ones of a script's.</summary>
		static FieldInfo[] CopiedFields(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type k = type; !IsBase(k); k = k.BaseType)
			{
				foreach (FieldInfo f in k.GetFields(Flags))
				{
					if (f.IsLiteral || f.IsNotSerialized) continue;
					if (k.Assembly == engine || IsSerialized(f)) list.Add(f);
				}
			}
			fieldCache[type] = result = list.ToArray();
			return result;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return IsSerializableType(f.FieldType, true);
		}

		static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			if (t.Assembly == engine) return true;
			if (t.Assembly == typeof(object).Assembly) return false;
			return t.IsSerializable;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in CopiedFields(src.GetType()))
			{
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			object mapped;
			if (v is Object o) return map.TryGetValue(o, out mapped) ? mapped : o;
			if (v is Delegate d) return CopyDelegate(d, map);
			if (t.IsValueType)
			{
				if (t.Assembly == engine || t.Assembly == typeof(object).Assembly) return v;
				object boxed = RuntimeHelpers.GetObjectValue(v);
				CopyDataFields(v, boxed, map);
				return boxed;
			}
			// Unlike Unity, whose serializer gives each field its own copy of a plain serializable
			// object and stops nesting at a depth limit, this stub reuses one copy for every
			// reference to the same object, so shared references and cycles survive Instantiate.
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Array a)
			{
				if (a.Rank != 1) return a.Clone();
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(t);
				map[v] = nd;
				foreach (DictionaryEntry e in (IDictionary)v) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
				return nd;
			}
			if (t.Assembly == typeof(object).Assembly) return v;
			object copy = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			CopyDataFields(v, copy, map);
			return copy;
		}

		static void CopyDataFields(object src, object dst, Dictionary<object, object> map)
		{
			Type type = src.GetType();
			bool engineType = type.Assembly == engine;
			for (Type k = type; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
			{
				foreach (FieldInfo f in k.GetFields(Flags))
				{
					if (f.IsLiteral || f.IsNotSerialized) continue;
					if (!engineType && !IsSerialized(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate single in d.GetInvocationList())
			{
				object target;
				Delegate copy = single;
				if (single.Target is Object o && map.TryGetValue(o, out target))
				{
					copy = Delegate.CreateDelegate(single.GetType(), target, single.Method);
				}
				result = Delegate.Combine(result, copy);
			}
			return result;
		}
	}
}
