// Stand-in for the Grids library part: maps between grid points and world positions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gamelogic.Grids
{
	/// <summary>
	/// Turns a point into the position of its cell (the cell's centre unless anchored elsewhere) and a position into
	/// the point whose cell holds it. The chain methods return changed copies.
	/// </summary>
	public abstract class Map<TPoint>
	{
		protected readonly Vector2 cellDimensions;
		Vector2 anchor, offset;
		Rect window;

		protected Map(Vector2 cellDimensions) { this.cellDimensions = cellDimensions; }

		/// <summary>Cell centre before alignment.</summary>
		protected abstract Vector2 Center(TPoint point);
		/// <summary>The point whose cell holds v, before alignment.</summary>
		protected abstract TPoint Locate(Vector2 v);

		public Vector2 this[TPoint point] { get { return Center(point) + offset + anchor; } }
		public TPoint this[Vector2 position] { get { return Locate(position - offset - anchor); } }

		public Map<TPoint> WithWindow(Rect window) { return With(m => m.window = window); }

		/// <summary>Moves the map so the cells of grid are centred in the window.</summary>
		public Map<TPoint> AlignMiddleCenter(IEnumerable<TPoint> grid)
		{
			Vector2 shift = window.center - GetBounds(grid).center;
			return With(m => m.offset += shift);
		}

		public Map<TPoint> AnchorCellMiddleCenter() { return With(m => m.anchor = Vector2.zero); }
		public Map<TPoint> AnchorCellBottomCenter() { return With(m => m.anchor = new Vector2(0, -cellDimensions.y / 2)); }

		public IMap3D<TPoint> To3DXY() { return new Map3D<TPoint>(this, false); }
		public IMap3D<TPoint> To3DXZ() { return new Map3D<TPoint>(this, true); }

		/// <summary>The rectangle covered by the cells of the points.</summary>
		public Rect GetBounds(IEnumerable<TPoint> points)
		{
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
			foreach (TPoint p in points)
			{
				Vector2 c = Center(p) + offset;
				min = Vector2.Min(min, c - cellDimensions / 2);
				max = Vector2.Max(max, c + cellDimensions / 2);
			}
			return min.x > max.x ? new Rect() : Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}

		Map<TPoint> With(Action<Map<TPoint>> change)
		{
			Map<TPoint> copy = (Map<TPoint>) MemberwiseClone();
			change(copy);
			return copy;
		}

		protected static int Round(float f) { return (int) Math.Floor(f + 0.5f); }
	}

	public class RectMap : Map<RectPoint>
	{
		public RectMap(Vector2 cellDimensions) : base(cellDimensions) { }
		protected override Vector2 Center(RectPoint p) { return new Vector2(p.X * cellDimensions.x, p.Y * cellDimensions.y); }
		protected override RectPoint Locate(Vector2 v) { return new RectPoint(Round(v.x / cellDimensions.x), Round(v.y / cellDimensions.y)); }
	}

	/// <summary>Diamonds of the cell's width and height; X runs up-right, Y up-left.</summary>
	public class DiamondMap : Map<DiamondPoint>
	{
		public DiamondMap(Vector2 cellDimensions) : base(cellDimensions) { }

		protected override Vector2 Center(DiamondPoint p)
		{
			return new Vector2((p.X - p.Y) * cellDimensions.x / 2, (p.X + p.Y) * cellDimensions.y / 2);
		}

		protected override DiamondPoint Locate(Vector2 v)
		{
			float a = v.x / (cellDimensions.x / 2), b = v.y / (cellDimensions.y / 2);
			return new DiamondPoint(Round((a + b) / 2), Round((b - a) / 2));
		}
	}

	/// <summary>Pointy-topped hexes of the cell's width and height in rows.</summary>
	public class PointyHexMap : Map<PointyHexPoint>
	{
		public PointyHexMap(Vector2 cellDimensions) : base(cellDimensions) { }

		protected override Vector2 Center(PointyHexPoint p)
		{
			return new Vector2((p.X + p.Y / 2f) * cellDimensions.x, p.Y * 0.75f * cellDimensions.y);
		}

		protected override PointyHexPoint Locate(Vector2 v)
		{
			float y = v.y / (0.75f * cellDimensions.y);
			int px, py;
			HexMath.Round(v.x / cellDimensions.x - y / 2, y, out px, out py);
			return new PointyHexPoint(px, py);
		}
	}

	/// <summary>Flat-topped hexes of the cell's width and height in columns.</summary>
	public class FlatHexMap : Map<FlatHexPoint>
	{
		public FlatHexMap(Vector2 cellDimensions) : base(cellDimensions) { }

		protected override Vector2 Center(FlatHexPoint p)
		{
			return new Vector2(p.X * 0.75f * cellDimensions.x, (p.Y + p.X / 2f) * cellDimensions.y);
		}

		protected override FlatHexPoint Locate(Vector2 v)
		{
			float x = v.x / (0.75f * cellDimensions.x);
			int px, py;
			HexMath.Round(x, v.y / cellDimensions.y - x / 2, out px, out py);
			return new FlatHexPoint(px, py);
		}
	}

	/// <summary>The flat hex layout drawn as bricks: columns of rectangles, every other column half a brick up.</summary>
	public class FlatBrickMap : Map<FlatHexPoint>
	{
		public FlatBrickMap(Vector2 cellDimensions) : base(cellDimensions) { }

		protected override Vector2 Center(FlatHexPoint p)
		{
			return new Vector2(p.X * cellDimensions.x, (p.Y + p.X / 2f) * cellDimensions.y);
		}

		protected override FlatHexPoint Locate(Vector2 v)
		{
			int x = Round(v.x / cellDimensions.x);
			return new FlatHexPoint(x, Round(v.y / cellDimensions.y - x / 2f));
		}
	}

	/// <summary>
	/// Rhombs of the cell's width and height (as drawn at I = 0) making up flat hexes twice as wide: rhomb 0 lies
	/// right of the hex centre, 1 and 2 follow at -120° steps.
	/// </summary>
	public class FlatRhombMap : Map<FlatRhombPoint>
	{
		static readonly Vector2[] Offsets = { new Vector2(0.5f, 0), new Vector2(-0.25f, -0.25f), new Vector2(-0.25f, 0.25f) };

		public FlatRhombMap(Vector2 cellDimensions) : base(cellDimensions) { }

		protected override Vector2 Center(FlatRhombPoint p)
		{
			return Vector2.Scale(new Vector2(1.5f * p.X, p.Y + p.X / 2f) + Offsets[p.I], cellDimensions);
		}

		protected override FlatRhombPoint Locate(Vector2 v)
		{
			// In hex units: the hex has radius 1 and height √3.
			float u = v.x / cellDimensions.x, w = v.y / cellDimensions.y * Mathf.Sqrt(3);
			int x, y;
			HexMath.Round(u / 1.5f, w / Mathf.Sqrt(3) - u / 3, out x, out y);
			float angle = Mathf.Atan2(w - (y + x / 2f) * Mathf.Sqrt(3), u - 1.5f * x) * Mathf.Rad2Deg;
			return new FlatRhombPoint(x, y, angle >= -60 && angle < 60 ? 0 : angle < -60 ? 1 : 2);
		}
	}

	/// <summary>Positions of the grid's cells scaled into an image rectangle, e.g. to look up a pixel per cell.</summary>
	public class ImageMap<TPoint>
	{
		readonly Rect image, bounds;
		readonly Map<TPoint> map;

		public ImageMap(Rect imageRect, IEnumerable<TPoint> grid, Map<TPoint> map)
		{
			image = imageRect;
			this.map = map;
			bounds = map.GetBounds(grid);
		}

		public Vector2 this[TPoint point]
		{
			get
			{
				Vector2 t = map[point] - new Vector2(bounds.xMin, bounds.yMin);
				return new Vector2(image.xMin + t.x / bounds.width * image.width, image.yMin + t.y / bounds.height * image.height);
			}
		}
	}

	public interface IMap3D<TPoint>
	{
		Vector3 this[TPoint point] { get; }
		TPoint this[Vector3 position] { get; }
		Map<TPoint> To2D();
	}

	/// <summary>A 2D map laid in the XY plane or on the XZ ground plane.</summary>
	public class Map3D<TPoint> : IMap3D<TPoint>
	{
		readonly Map<TPoint> map;
		readonly bool xz;

		public Map3D(Map<TPoint> map, bool xz) { this.map = map; this.xz = xz; }

		public Vector3 this[TPoint point]
		{
			get
			{
				Vector2 v = map[point];
				return xz ? new Vector3(v.x, 0, v.y) : new Vector3(v.x, v.y, 0);
			}
		}

		public TPoint this[Vector3 position] { get { return map[xz ? new Vector2(position.x, position.z) : new Vector2(position.x, position.y)]; } }

		public Map<TPoint> To2D() { return map; }
	}
}
