// Stand-in for the Unity engine: Mathf, Color, Color32, Rect, Bounds and Ray.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		/// <summary>Rounds halves to the even neighbour, as Unity does.</summary>
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		static readonly int[] perm = BuildPermutation();

		static int[] BuildPermutation()
		{
			int[] p = new int[512];
			// The table is shuffled from a fixed seed, so the noise is the same from run to run,
			// but it need not give the values Unity's PerlinNoise gives for the same inputs.
			System.Random r = new System.Random(1337);
			int[] b = new int[256];
			for (int i = 0; i < 256; i++) b[i] = i;
			for (int i = 255; i > 0; i--) { int j = r.Next(i + 1); int t = b[i]; b[i] = b[j]; b[j] = t; }
			for (int i = 0; i < 512; i++) p[i] = b[i & 255];
			return p;
		}

		static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }

		static double Grad(int hash, double x, double y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		/// <summary>2D gradient noise in about 0..1, smooth, repeating every 256 units.</summary>
		public static float PerlinNoise(float x, float y)
		{
			double fx = Math.Floor(x), fy = Math.Floor(y);
			int xi = (int)fx & 255, yi = (int)fy & 255;
			double dx = x - fx, dy = y - fy;
			double u = Fade(dx), v = Fade(dy);
			int aa = perm[perm[xi] + yi], ab = perm[perm[xi] + yi + 1], ba = perm[perm[xi + 1] + yi], bb = perm[perm[xi + 1] + yi + 1];
			double x1 = Grad(aa, dx, dy) + u * (Grad(ba, dx - 1, dy) - Grad(aa, dx, dy));
			double x2 = Grad(ab, dx, dy - 1) + u * (Grad(bb, dx - 1, dy - 1) - Grad(ab, dx, dy - 1));
			double n = x1 + v * (x2 - x1);
			return (float)((n + 1.0) * 0.5);
		}
	}

	public struct Color : IEquatable<Color>
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f, 1); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static bool operator ==(Color a, Color b)
		{
			float dr = a.r - b.r, dg = a.g - b.g, db = a.b - b.b, da = a.a - b.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}

		public static bool operator !=(Color a, Color b) { return !(a == b); }

		public bool Equals(Color o) { return r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a); }
		public override bool Equals(object o) { return o is Color c && Equals(c); }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

		static string F(float f) { return f.ToString("F3", CultureInfo.InvariantCulture); }
		public override string ToString() { return "RGBA(" + F(r) + ", " + F(g) + ", " + F(b) + ", " + F(a) + ")"; }
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		static byte B(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		public static implicit operator Color32(Color c) { return new Color32(B(c.r), B(c.g), B(c.b), B(c.a)); }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Rect : IEquatable<Rect>
	{
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
		/// <summary>
		/// These four are get-only here and keep min below max even for a negative width or height.
		/// In Unity they can be set, xMin and yMin return x and y as stored, and xMax and yMax are
		/// x plus width and y plus height.
		/// </summary>
		public float xMin { get { return Math.Min(x, x + width); } }
		public float yMin { get { return Math.Min(y, y + height); } }
		public float xMax { get { return Math.Max(x, x + width); } }
		public float yMax { get { return Math.Max(y, y + height); } }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }
		public bool Equals(Rect o) { return x.Equals(o.x) && y.Equals(o.y) && width.Equals(o.width) && height.Equals(o.height); }
		public override bool Equals(object o) { return o is Rect r && Equals(r); }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return "(x:" + Vector3.F(x) + ", y:" + Vector3.F(y) + ", width:" + Vector3.F(width) + ", height:" + Vector3.F(height) + ")"; }
	}

	public struct Bounds
	{
		Vector3 centerV, extentsV;

		public Bounds(Vector3 center, Vector3 size) { centerV = center; extentsV = size * 0.5f; }

		public Vector3 center { get { return centerV; } }
		public Vector3 size { get { return extentsV * 2f; } }
		public Vector3 extents { get { return extentsV; } }
		public Vector3 min { get { return centerV - extentsV; } }
		public Vector3 max { get { return centerV + extentsV; } }

		/// <summary>
		/// This is internal here, while Unity's Bounds.IntersectRay is public; this stub's Bounds
		/// also lacks Unity's setters for center, size, extents, min and max.
		/// </summary>
		internal bool IntersectRay(Ray ray, out float distance)
		{
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			Vector3 mn = min, mx = max;
			for (int i = 0; i < 3; i++)
			{
				double o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-12)
				{
					if (o < mn[i] || o > mx[i]) { distance = 0f; return false; }
					continue;
				}
				double t1 = (mn[i] - o) / d, t2 = (mx[i] - o) / d;
				if (t1 > t2) { double t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
			}
			if (tmax < Math.Max(tmin, 0.0)) { distance = 0f; return false; }
			distance = (float)Math.Max(tmin, 0.0);
			return true;
		}

		public override string ToString() { return "Center: " + centerV + ", Extents: " + extentsV; }
	}

	public struct Ray
	{
		Vector3 originV, directionV;

		public Ray(Vector3 origin, Vector3 direction) { originV = origin; directionV = direction.normalized; }

		public Vector3 origin { get { return originV; } }
		public Vector3 direction { get { return directionV; } }
		public Vector3 GetPoint(float distance) { return originV + directionV * distance; }
		public override string ToString() { return "Origin: " + originV + ", Dir: " + directionV; }
	}
}
