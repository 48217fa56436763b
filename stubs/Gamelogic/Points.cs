// Stand-in for the Grids library part: grid points (rect, diamond, pointy and flat hex, flat rhomb).
using System;

namespace Gamelogic.Grids
{
	[Serializable]
	public struct RectPoint : IEquatable<RectPoint>
	{
		public static readonly RectPoint North = new RectPoint(0, 1), South = new RectPoint(0, -1),
			East = new RectPoint(1, 0), West = new RectPoint(-1, 0),
			NorthEast = new RectPoint(1, 1), NorthWest = new RectPoint(-1, 1),
			SouthEast = new RectPoint(1, -1), SouthWest = new RectPoint(-1, -1);

		readonly int x, y;
		public RectPoint(int x, int y) { this.x = x; this.y = y; }
		public int X { get { return x; } }
		public int Y { get { return y; } }

		public RectPoint MoveBy(RectPoint d) { return new RectPoint(x + d.x, y + d.y); }
		/// <summary>Manhattan distance.</summary>
		public int DistanceFrom(RectPoint p) { return Math.Abs(x - p.x) + Math.Abs(y - p.y); }

		public static RectPoint operator +(RectPoint a, RectPoint b) { return a.MoveBy(b); }
		public static RectPoint operator -(RectPoint a, RectPoint b) { return new RectPoint(a.x - b.x, a.y - b.y); }
		public static bool operator ==(RectPoint a, RectPoint b) { return a.Equals(b); }
		public static bool operator !=(RectPoint a, RectPoint b) { return !a.Equals(b); }
		public bool Equals(RectPoint p) { return x == p.x && y == p.y; }
		public override bool Equals(object o) { return o is RectPoint && Equals((RectPoint) o); }
		public override int GetHashCode() { return x * 7919 + y; }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	/// <summary>A square lattice drawn as diamonds: X runs up-right, Y runs up-left.</summary>
	public struct DiamondPoint : IEquatable<DiamondPoint>
	{
		readonly int x, y;
		public DiamondPoint(int x, int y) { this.x = x; this.y = y; }
		public int X { get { return x; } }
		public int Y { get { return y; } }

		public DiamondPoint MoveBy(DiamondPoint d) { return new DiamondPoint(x + d.x, y + d.y); }
		public int DistanceFrom(DiamondPoint p) { return Math.Abs(x - p.x) + Math.Abs(y - p.y); }

		public static bool operator ==(DiamondPoint a, DiamondPoint b) { return a.Equals(b); }
		public static bool operator !=(DiamondPoint a, DiamondPoint b) { return !a.Equals(b); }
		public bool Equals(DiamondPoint p) { return x == p.x && y == p.y; }
		public override bool Equals(object o) { return o is DiamondPoint && Equals((DiamondPoint) o); }
		public override int GetHashCode() { return x * 7919 + y; }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	/// <summary>Axial hex coordinates (X, Y); neighbours differ by (±1,0), (0,±1), ±(1,-1).</summary>
	public struct PointyHexPoint : IEquatable<PointyHexPoint>
	{
		readonly int x, y;
		public PointyHexPoint(int x, int y) { this.x = x; this.y = y; }
		public int X { get { return x; } }
		public int Y { get { return y; } }

		public PointyHexPoint MoveBy(PointyHexPoint d) { return new PointyHexPoint(x + d.x, y + d.y); }
		public int DistanceFrom(PointyHexPoint p) { return HexMath.Distance(x - p.x, y - p.y); }
		/// <summary>Colours 1..4 by the parity of X and Y; colour 1 (both even) is a sublattice whose cells never touch.</summary>
		public int GetColor2_4() { return 1 + (x & 1) + 2 * (y & 1); }

		public static bool operator ==(PointyHexPoint a, PointyHexPoint b) { return a.Equals(b); }
		public static bool operator !=(PointyHexPoint a, PointyHexPoint b) { return !a.Equals(b); }
		public bool Equals(PointyHexPoint p) { return x == p.x && y == p.y; }
		public override bool Equals(object o) { return o is PointyHexPoint && Equals((PointyHexPoint) o); }
		public override int GetHashCode() { return x * 7919 + y; }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	/// <summary>Axial hex coordinates for flat-topped hexes: X counts columns.</summary>
	public struct FlatHexPoint : IEquatable<FlatHexPoint>
	{
		readonly int x, y;
		public FlatHexPoint(int x, int y) { this.x = x; this.y = y; }
		public int X { get { return x; } }
		public int Y { get { return y; } }

		public FlatHexPoint MoveBy(FlatHexPoint d) { return new FlatHexPoint(x + d.x, y + d.y); }
		public int DistanceFrom(FlatHexPoint p) { return HexMath.Distance(x - p.x, y - p.y); }
		/// <summary>(X + 3Y) mod 7: a cell and its six neighbours get all seven colours.</summary>
		public int GetColor3_7() { return ((x + 3 * y) % 7 + 7) % 7; }

		public static bool operator ==(FlatHexPoint a, FlatHexPoint b) { return a.Equals(b); }
		public static bool operator !=(FlatHexPoint a, FlatHexPoint b) { return !a.Equals(b); }
		public bool Equals(FlatHexPoint p) { return x == p.x && y == p.y; }
		public override bool Equals(object o) { return o is FlatHexPoint && Equals((FlatHexPoint) o); }
		public override int GetHashCode() { return x * 7919 + y; }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	/// <summary>One of the three rhombs (I = 0, 1, 2, each turned -120° from the last) that split the flat hex (X, Y).</summary>
	public struct FlatRhombPoint : IEquatable<FlatRhombPoint>
	{
		readonly int x, y, i;
		public FlatRhombPoint(int x, int y, int i) { this.x = x; this.y = y; this.i = i; }
		public int X { get { return x; } }
		public int Y { get { return y; } }
		public int I { get { return i; } }

		/// <summary>12 colours: the rhomb index and the parity of X and Y.</summary>
		public int GetColor12() { return i + 3 * ((x & 1) + 2 * (y & 1)); }

		public static bool operator ==(FlatRhombPoint a, FlatRhombPoint b) { return a.Equals(b); }
		public static bool operator !=(FlatRhombPoint a, FlatRhombPoint b) { return !a.Equals(b); }
		public bool Equals(FlatRhombPoint p) { return x == p.x && y == p.y && i == p.i; }
		public override bool Equals(object o) { return o is FlatRhombPoint && Equals((FlatRhombPoint) o); }
		public override int GetHashCode() { return (x * 7919 + y) * 3 + i; }
		public override string ToString() { return "(" + x + ", " + y + ", " + i + ")"; }
	}

	static class HexMath
	{
		public static int Distance(int dx, int dy) { return (Math.Abs(dx) + Math.Abs(dy) + Math.Abs(dx + dy)) / 2; }

		/// <summary>Rounds fractional axial coordinates to the hex that contains them.</summary>
		public static void Round(float q, float r, out int x, out int y)
		{
			float s = -q - r;
			int rq = (int) Math.Round(q), rr = (int) Math.Round(r), rs = (int) Math.Round(s);
			float dq = Math.Abs(rq - q), dr = Math.Abs(rr - r), ds = Math.Abs(rs - s);
			if (dq > dr && dq > ds) rq = -rr - rs;
			else if (dr > ds) rr = -rq - rs;
			x = rq;
			y = rr;
		}
	}
}
