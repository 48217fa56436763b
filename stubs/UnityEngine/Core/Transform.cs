// Stand-in for the Unity engine: Transform hierarchy and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentInternal;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;

		internal void Changed()
		{
			if (Physics2D.colliderCount > 0) MarkColliders(this);
		}

		static void MarkColliders(Transform t)
		{
			List<Component> list = t.go.components;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] is Collider2D c2) Physics2D.MarkDirty(c2);
			}
			for (int i = 0; i < t.children.Count; i++) MarkColliders(t.children[i]);
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; Changed(); }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; Changed(); }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; Changed(); }
		}

		public Vector3 position
		{
			get { return parentInternal == null ? localPos : parentInternal.TransformPoint(localPos); }
			set { localPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentInternal == null ? localRot : parentInternal.rotation * localRot; }
			set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get { return parentInternal == null ? localScl : Vector3.Scale(parentInternal.lossyScale, localScl); }
		}

		internal Vector3 forward { get { return rotation * Vector3.forward; } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentInternal == null ? v : parentInternal.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentInternal != null) p = parentInternal.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Vector3 translation = new Vector3(x, y, z);
			position += relativeTo == Space.World ? translation : rotation * translation;
		}

		public Transform parent
		{
			get { return parentInternal; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool before = go.activeInHierarchy;
			if (parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				localPos = p == null ? pos : p.InverseTransformPoint(pos);
				localRot = p == null ? rot : Quaternion.Inverse(p.rotation) * rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Changed();
			if (before != go.activeInHierarchy) Engine.ActivityChanged(go, !before);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentInternal != null) t = t.parentInternal;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub, unlike
		/// Unity, which throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.children)
				{
					if (!c.destroyed && c.go.name == part) { found = c; break; }
				}
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string n) { return Find(n); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		/// <summary>Anchors and pivot stay at the centre, so this is the local position's x and y.</summary>
		public Vector2 anchoredPosition
		{
			get { return localPos; }
			set { localPosition = new Vector3(value.x, value.y, localPos.z); }
		}

		public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
	}
}
