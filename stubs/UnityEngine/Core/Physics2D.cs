// Stand-in for the Unity engine: 2D box colliders and Physics2D queries (axis-aligned boxes in a spatial hash).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		Vector2 offsetValue;
		[NonSerialized] internal Rect box;
		[NonSerialized] internal bool dirty, indexed, big, registered;
		[NonSerialized] internal int cx0, cy0, cx1, cy1, stamp;

		public Vector2 offset
		{
			get { return offsetValue; }
			set { offsetValue = value; Physics2D.MarkDirty(this); }
		}

		internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

		/// <summary>World axis-aligned box: size times scale, turned with the transform, at the world position plus offset.</summary>
		internal Rect ComputeBox()
		{
			Transform t = transform;
			Vector3 center = t.TransformPoint(offsetValue);
			Vector3 s = t.lossyScale;
			float hx = Math.Abs(LocalSize.x * s.x) / 2f, hy = Math.Abs(LocalSize.y * s.y) / 2f;
			Quaternion q = t.rotation;
			// A turned box is widened to its enclosing axis-aligned box, and every query in this
			// stub tests that box, where Unity tests the turned shape. For example, a 2 by 2 box
			// turned 45 degrees gets half-extents 0.707 + 0.707 = 1.414, so a box about 2.83 wide.
			if (q != Quaternion.identity)
			{
				Vector3 ax = q * Vector3.right, ay = q * Vector3.up;
				float ex = Snap(ax.x) * hx + Snap(ay.x) * hy, ey = Snap(ax.y) * hx + Snap(ay.y) * hy;
				hx = ex; hy = ey;
			}
			return new Rect(center.x - hx, center.y - hy, hx * 2f, hy * 2f);
		}

		static float Snap(float v)
		{
			v = Math.Abs(v);
			return v < 1e-5f ? 0f : v > 1f - 1e-5f ? 1f : v;
		}

		public Bounds bounds
		{
			get
			{
				Rect r = ComputeBox();
				return new Bounds(new Vector3(r.center.x, r.center.y, transform.position.z), new Vector3(r.width, r.height, 0f));
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 sizeValue = Vector2.one;

		public Vector2 size
		{
			get { return sizeValue; }
			set { sizeValue = value; Physics2D.MarkDirty(this); }
		}

		internal override Vector2 LocalSize { get { return sizeValue; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		const float CellSize = 2f;
		const int MaxCells = 64;

		static readonly Dictionary<long, List<Collider2D>> cells = new Dictionary<long, List<Collider2D>>();
		static readonly List<Collider2D> bigOnes = new List<Collider2D>();
		static readonly List<Collider2D> dirtyList = new List<Collider2D>();
		static readonly List<Collider2D> all = new List<Collider2D>();
		static int stamp;

		internal static int colliderCount { get { return all.Count; } }

		internal static void Reset()
		{
			cells.Clear(); bigOnes.Clear(); dirtyList.Clear(); all.Clear();
		}

		internal static void Register(Collider2D c)
		{
			c.registered = true;
			all.Add(c);
			MarkDirty(c);
		}

		internal static void Unregister(Collider2D c)
		{
			if (!c.registered) return;
			c.registered = false;
			Remove(c);
			all.RemoveAt(all.FindIndex(x => ReferenceEquals(x, c)));
		}

		internal static void MarkDirty(Collider2D c)
		{
			if (c.dirty || !c.registered) return;
			c.dirty = true;
			dirtyList.Add(c);
		}

		static long Key(int x, int y) { return ((long)x << 32) | (uint)y; }
		static int Cell(float v) { return (int)Math.Floor(v / CellSize); }

		static void Remove(Collider2D c)
		{
			if (!c.indexed) return;
			c.indexed = false;
			if (c.big) { bigOnes.Remove(c); return; }
			for (int x = c.cx0; x <= c.cx1; x++)
			{
				for (int y = c.cy0; y <= c.cy1; y++)
				{
					List<Collider2D> list;
					if (cells.TryGetValue(Key(x, y), out list)) list.Remove(c);
				}
			}
		}

		static void Flush()
		{
			if (dirtyList.Count == 0) return;
			foreach (Collider2D c in dirtyList)
			{
				c.dirty = false;
				if (!c.registered || c.destroyed) continue;
				Remove(c);
				if (c.go.IsPrefab) continue;
				Rect r = c.ComputeBox();
				c.box = r;
				c.indexed = true;
				c.cx0 = Cell(r.xMin); c.cy0 = Cell(r.yMin); c.cx1 = Cell(r.xMax); c.cy1 = Cell(r.yMax);
				c.big = ((double)c.cx1 - c.cx0 + 1) * ((double)c.cy1 - c.cy0 + 1) > MaxCells;
				if (c.big) { bigOnes.Add(c); continue; }
				for (int x = c.cx0; x <= c.cx1; x++)
				{
					for (int y = c.cy0; y <= c.cy1; y++)
					{
						List<Collider2D> list;
						if (!cells.TryGetValue(Key(x, y), out list)) cells[Key(x, y)] = list = new List<Collider2D>();
						list.Add(c);
					}
				}
			}
			dirtyList.Clear();
		}

		static bool Eligible(Collider2D c, int layerMask)
		{
			return !c.destroyed && c.enabledValue && ((1 << c.go.layer) & layerMask) != 0 && c.go.activeInHierarchy;
		}

		/// <summary>Active, enabled colliders on the mask whose boxes may touch the area, each once, oldest first.</summary>
		static List<Collider2D> Candidates(float xMin, float yMin, float xMax, float yMax, int layerMask)
		{
			Flush();
			stamp++;
			List<Collider2D> found = new List<Collider2D>();
			int x0 = Cell(xMin), y0 = Cell(yMin), x1 = Cell(xMax), y1 = Cell(yMax);
			if (((double)x1 - x0 + 1) * ((double)y1 - y0 + 1) > cells.Count)
			{
				foreach (Collider2D c in all)
				{
					if (c.indexed && Eligible(c, layerMask)) found.Add(c);
				}
				return found;
			}
			for (int x = x0; x <= x1; x++)
			{
				for (int y = y0; y <= y1; y++)
				{
					List<Collider2D> list;
					if (!cells.TryGetValue(Key(x, y), out list)) continue;
					foreach (Collider2D c in list)
					{
						if (c.stamp == stamp) continue;
						c.stamp = stamp;
						if (Eligible(c, layerMask)) found.Add(c);
					}
				}
			}
			foreach (Collider2D c in bigOnes)
			{
				if (Eligible(c, layerMask)) found.Add(c);
			}
			found.Sort((a, b) => a.id.CompareTo(b.id));
			return found;
		}

		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			float xMin = Math.Min(pointA.x, pointB.x), xMax = Math.Max(pointA.x, pointB.x);
			float yMin = Math.Min(pointA.y, pointB.y), yMax = Math.Max(pointA.y, pointB.y);
			List<Collider2D> result = Candidates(xMin, yMin, xMax, yMax, layerMask);
			result.RemoveAll(c => !(c.box.xMax > xMin && c.box.xMin < xMax && c.box.yMax > yMin && c.box.yMin < yMax));
			return result.ToArray();
		}

		static float DistanceSq(Rect r, Vector2 p)
		{
			float dx = Math.Max(Math.Max(r.xMin - p.x, 0f), p.x - r.xMax);
			float dy = Math.Max(Math.Max(r.yMin - p.y, 0f), p.y - r.yMax);
			return dx * dx + dy * dy;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> result = Candidates(point.x - radius, point.y - radius, point.x + radius, point.y + radius, layerMask);
			result.RemoveAll(c => !(DistanceSq(c.box, point) < radius * radius));
			return result.ToArray();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		static bool Contains(Rect r, Vector2 p) { return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax; }

		/// <summary>
		/// This is private here, while Unity's Physics2D.OverlapPointAll is public.
		/// </summary>
		static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			List<Collider2D> result = Candidates(point.x, point.y, point.x, point.y, layerMask);
			result.RemoveAll(c => !Contains(c.box, point));
			return result.ToArray();
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapPointAll(point, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero) distance = 0f;
			bool unbounded = float.IsInfinity(distance) || distance > 1e6f;
			Vector2 end = origin + dir * (unbounded ? 0f : distance);
			List<Collider2D> candidates = unbounded
				? Candidates(float.MinValue / 4, float.MinValue / 4, float.MaxValue / 4, float.MaxValue / 4, layerMask)
				: Candidates(Math.Min(origin.x, end.x), Math.Min(origin.y, end.y), Math.Max(origin.x, end.x), Math.Max(origin.y, end.y), layerMask);
			foreach (Collider2D c in candidates)
			{
				float t;
				Vector2 normal;
				if (!Segment(c.box, origin, dir, distance, out t, out normal)) continue;
				hits.Add(new RaycastHit2D
				{
					collider = c, point = origin + dir * t, normal = normal, distance = t,
					fraction = unbounded || distance == 0f ? 0f : t / distance
				});
			}
			hits.Sort(Nearest);
			return hits.ToArray();
		}

		/// <summary>Nearest first; at equal distance the newer collider (placed later, on top) first.</summary>
		static int Nearest(RaycastHit2D a, RaycastHit2D b)
		{
			int d = a.distance.CompareTo(b.distance);
			return d != 0 ? d : b.collider.id.CompareTo(a.collider.id);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
			return all.Length > 0 ? all[0] : new RaycastHit2D();
		}

		/// <summary>Entry distance of a ray into a closed box (0 when it starts inside).</summary>
		static bool Segment(Rect r, Vector2 o, Vector2 d, float max, out float t, out Vector2 normal)
		{
			double tmin = 0, tmax = max;
			normal = Vector2.zero;
			t = 0f;
			for (int i = 0; i < 2; i++)
			{
				double oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y;
				double lo = i == 0 ? r.xMin : r.yMin, hi = i == 0 ? r.xMax : r.yMax;
				if (Math.Abs(di) < 1e-12)
				{
					if (oi < lo || oi > hi) return false;
					continue;
				}
				double t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				double sign = -1;
				if (t1 > t2) { double tt = t1; t1 = t2; t2 = tt; sign = 1; }
				if (t1 > tmin)
				{
					tmin = t1;
					normal = i == 0 ? new Vector2((float)sign, 0f) : new Vector2(0f, (float)sign);
				}
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			t = (float)tmin;
			return true;
		}

		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] all = GetRayIntersectionAll(ray, distance, layerMask);
			return all.Length > 0 ? all[0] : new RaycastHit2D();
		}

		/// <summary>A 3D ray against the 2D boxes, each lying in the plane of its transform's z.</summary>
		internal static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector3 o = ray.origin, d = ray.direction;
			List<Collider2D> candidates = Math.Abs(d.x) < 1e-6f && Math.Abs(d.y) < 1e-6f
				? Candidates(o.x, o.y, o.x, o.y, layerMask)
				: Candidates(float.MinValue / 4, float.MinValue / 4, float.MaxValue / 4, float.MaxValue / 4, layerMask);
			foreach (Collider2D c in candidates)
			{
				float z = c.transform.position.z;
				if (Math.Abs(d.z) < 1e-9f) continue;
				float t = (z - o.z) / d.z;
				if (t < 0f || t > distance) continue;
				Vector3 p = o + d * t;
				if (!Contains(c.box, p)) continue;
				hits.Add(new RaycastHit2D { collider = c, point = p, normal = new Vector2(0f, 0f), distance = t, fraction = t });
			}
			hits.Sort(Nearest);
			return hits.ToArray();
		}
	}
}
