// Stand-in for the Unity engine: 3D box colliders, Physics.Raycast and LayerMask with the layer table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		/// <summary>World axis-aligned box of the collider (turned and scaled with its transform).</summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Bounds local = LocalBox;
				Vector3 c = t.TransformPoint(local.center);
				Vector3 e = Vector3.Scale(local.extents, t.lossyScale);
				Quaternion q = t.rotation;
				Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
				Vector3 w = new Vector3(
					Snap(ax.x) * Math.Abs(e.x) + Snap(ay.x) * Math.Abs(e.y) + Snap(az.x) * Math.Abs(e.z),
					Snap(ax.y) * Math.Abs(e.x) + Snap(ay.y) * Math.Abs(e.y) + Snap(az.y) * Math.Abs(e.z),
					Snap(ax.z) * Math.Abs(e.x) + Snap(ay.z) * Math.Abs(e.y) + Snap(az.z) * Math.Abs(e.z));
				return new Bounds(c, w * 2f);
			}
		}

		static float Snap(float v)
		{
			v = Math.Abs(v);
			return v < 1e-5f ? 0f : v > 1f - 1e-5f ? 1f : v;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		static readonly List<Collider> all = new List<Collider>();

		internal static int colliderCount { get { return all.Count; } }
		internal static void Reset() { all.Clear(); }
		internal static void Register(Collider c) { all.Add(c); }
		internal static void Unregister(Collider c) { all.Remove(c); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in all)
			{
				if (c.destroyed || !c.enabled || ((1 << c.go.layer) & layerMask) == 0 || c.go.IsPrefab || !c.go.activeInHierarchy) continue;
				float d;
				// Each collider is tested as its world axis-aligned box, so a turned box is hit on
				// its enclosing box, where Unity tests the turned shape itself.
				if (!c.bounds.IntersectRay(ray, out d) || d > maxDistance) continue;
				if (found && d >= hitInfo.distance) continue;
				found = true;
				// The normal is always the reverse of the ray direction here, not the surface
				// normal Unity reports.
				hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(d), normal = -ray.direction, distance = d };
			}
			return found;
		}
	}

	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		static readonly string[] names = new string[32];

		static LayerMask() { ResetLayers(); }

		internal static void ResetLayers()
		{
			Array.Clear(names, 0, names.Length);
			Array.Copy(builtIn, names, builtIn.Length);
		}

		internal static void SetLayer(int index, string name) { names[index] = name; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] != null && names[i] == layerName) return i;
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l != -1) m |= 1 << l;
			}
			return m;
		}
	}
}
