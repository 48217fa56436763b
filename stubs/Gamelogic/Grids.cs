// Stand-in for the Grids library part: grids of cells over point shapes, neighbours, A* and maze generation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Grids
{
	public interface IGrid<TPoint> : IEnumerable<TPoint>
	{
		bool Contains(TPoint point);
		object this[TPoint point] { get; }
		/// <summary>The neighbours of point that lie in the grid.</summary>
		IEnumerable<TPoint> GetAllNeighbors(TPoint point);
		IGrid<TNew, TPoint> CloneStructure<TNew>();
	}

	public interface IGrid<TCell, TPoint> : IGrid<TPoint>
	{
		new TCell this[TPoint point] { get; set; }
		IEnumerable<TCell> Values { get; }
	}

	/// <summary>Cells stored per point of a fixed shape; enumerates the points in shape order.</summary>
	public abstract class Grid<TCell, TPoint> : IGrid<TCell, TPoint>
	{
		readonly List<TPoint> points;
		readonly Dictionary<TPoint, TCell> cells = new Dictionary<TPoint, TCell>();

		protected Grid(IEnumerable<TPoint> shape)
		{
			points = shape.Distinct().ToList();
			foreach (TPoint p in points) cells[p] = default(TCell);
		}

		public TCell this[TPoint point]
		{
			get { return cells[point]; }
			set
			{
				if (!cells.ContainsKey(point)) throw new ArgumentOutOfRangeException("point", point + " is not in the grid");
				cells[point] = value;
			}
		}

		object IGrid<TPoint>.this[TPoint point] { get { return this[point]; } }

		public bool Contains(TPoint point) { return cells.ContainsKey(point); }
		public IEnumerable<TCell> Values { get { return points.Select(p => cells[p]); } }
		public IEnumerable<TPoint> GetAllNeighbors(TPoint point) { return Adjacent(point).Where(Contains); }
		public IGrid<TNew, TPoint> CloneStructure<TNew>() { return Make<TNew>(points); }

		protected abstract IEnumerable<TPoint> Adjacent(TPoint point);
		protected abstract Grid<TNew, TPoint> Make<TNew>(IEnumerable<TPoint> shape);

		public IEnumerator<TPoint> GetEnumerator() { return points.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class RectGrid<TCell> : Grid<TCell, RectPoint>
	{
		static readonly RectPoint[] Main = { RectPoint.East, RectPoint.North, RectPoint.West, RectPoint.South };
		static readonly RectPoint[] Diagonals = { RectPoint.NorthEast, RectPoint.NorthWest, RectPoint.SouthWest, RectPoint.SouthEast };
		bool diagonals;

		public RectGrid(IEnumerable<RectPoint> shape) : base(shape) { }

		public static RectGrid<TCell> Rectangle(int width, int height)
		{
			return new RectGrid<TCell>(from y in Enumerable.Range(0, height) from x in Enumerable.Range(0, width) select new RectPoint(x, y));
		}

		public void SetNeighborsMain() { diagonals = false; }
		public void SetNeighborsMainAndDiagonals() { diagonals = true; }

		protected override IEnumerable<RectPoint> Adjacent(RectPoint p) { return (diagonals ? Main.Concat(Diagonals) : Main).Select(p.MoveBy); }
		protected override Grid<TNew, RectPoint> Make<TNew>(IEnumerable<RectPoint> shape) { return new RectGrid<TNew>(shape) { diagonals = diagonals }; }
	}

	public class DiamondGrid<TCell> : Grid<TCell, DiamondPoint>
	{
		static readonly DiamondPoint[] Main = { new DiamondPoint(1, 0), new DiamondPoint(0, 1), new DiamondPoint(-1, 0), new DiamondPoint(0, -1) };
		static readonly DiamondPoint[] Diagonals = { new DiamondPoint(1, 1), new DiamondPoint(-1, 1), new DiamondPoint(-1, -1), new DiamondPoint(1, -1) };
		bool diagonals;

		public DiamondGrid(IEnumerable<DiamondPoint> shape) : base(shape) { }

		/// <summary>Points with 0 &lt;= X, Y &lt; side: a diamond on screen.</summary>
		public static DiamondGrid<TCell> Diamond(int side)
		{
			return new DiamondGrid<TCell>(from y in Enumerable.Range(0, side) from x in Enumerable.Range(0, side) select new DiamondPoint(x, y));
		}

		public void SetNeighborsMain() { diagonals = false; }
		public void SetNeighborsMainAndDiagonals() { diagonals = true; }

		protected override IEnumerable<DiamondPoint> Adjacent(DiamondPoint p) { return (diagonals ? Main.Concat(Diagonals) : Main).Select(p.MoveBy); }
		protected override Grid<TNew, DiamondPoint> Make<TNew>(IEnumerable<DiamondPoint> shape) { return new DiamondGrid<TNew>(shape) { diagonals = diagonals }; }
	}

	public class PointyHexGrid<TCell> : Grid<TCell, PointyHexPoint>
	{
		internal static readonly PointyHexPoint[] Directions =
			{ new PointyHexPoint(1, 0), new PointyHexPoint(0, 1), new PointyHexPoint(-1, 1), new PointyHexPoint(-1, 0), new PointyHexPoint(0, -1), new PointyHexPoint(1, -1) };

		public PointyHexGrid(IEnumerable<PointyHexPoint> shape) : base(shape) { }

		/// <summary>All points less than side steps from the origin.</summary>
		public static PointyHexGrid<TCell> Hexagon(int side)
		{
			return new PointyHexGrid<TCell>(from y in Enumerable.Range(1 - side, 2 * side - 1) from x in Enumerable.Range(1 - side, 2 * side - 1)
				where new PointyHexPoint(x, y).DistanceFrom(new PointyHexPoint(0, 0)) < side select new PointyHexPoint(x, y));
		}

		/// <summary>width x height cells in rows, every other row shifted by half a cell.</summary>
		public static PointyHexGrid<TCell> Rectangle(int width, int height)
		{
			return new PointyHexGrid<TCell>(from y in Enumerable.Range(0, height) from x in Enumerable.Range(0, width) select new PointyHexPoint(x - (y >> 1), y));
		}

		protected override IEnumerable<PointyHexPoint> Adjacent(PointyHexPoint p) { return Directions.Select(p.MoveBy); }
		protected override Grid<TNew, PointyHexPoint> Make<TNew>(IEnumerable<PointyHexPoint> shape) { return new PointyHexGrid<TNew>(shape); }
	}

	public class FlatHexGrid<TCell> : Grid<TCell, FlatHexPoint>
	{
		static readonly FlatHexPoint[] Directions =
			{ new FlatHexPoint(1, 0), new FlatHexPoint(0, 1), new FlatHexPoint(-1, 1), new FlatHexPoint(-1, 0), new FlatHexPoint(0, -1), new FlatHexPoint(1, -1) };

		public FlatHexGrid(IEnumerable<FlatHexPoint> shape) : base(shape) { }

		/// <summary>All points less than side steps from the origin.</summary>
		public static FlatHexGrid<TCell> Hexagon(int side)
		{
			return new FlatHexGrid<TCell>(from y in Enumerable.Range(1 - side, 2 * side - 1) from x in Enumerable.Range(1 - side, 2 * side - 1)
				where new FlatHexPoint(x, y).DistanceFrom(new FlatHexPoint(0, 0)) < side select new FlatHexPoint(x, y));
		}

		/// <summary>width columns of height cells each, every other column shifted up by half a cell.</summary>
		public static FlatHexGrid<TCell> FatRectangle(int width, int height)
		{
			return new FlatHexGrid<TCell>(from x in Enumerable.Range(0, width) from y in Enumerable.Range(0, height) select new FlatHexPoint(x, y - (x >> 1)));
		}

		protected override IEnumerable<FlatHexPoint> Adjacent(FlatHexPoint p) { return Directions.Select(p.MoveBy); }
		protected override Grid<TNew, FlatHexPoint> Make<TNew>(IEnumerable<FlatHexPoint> shape) { return new FlatHexGrid<TNew>(shape); }
	}

	public class FlatRhombGrid<TCell> : Grid<TCell, FlatRhombPoint>
	{
		public FlatRhombGrid(IEnumerable<FlatRhombPoint> shape) : base(shape) { }

		public static ShapeBuilder BeginShape() { return new ShapeBuilder(); }

		public class ShapeBuilder
		{
			readonly List<FlatRhombPoint> points = new List<FlatRhombPoint>();

			/// <summary>The three rhombs of each hex in width columns of height hexes.</summary>
			public ShapeBuilder Rectangle(int width, int height)
			{
				points.AddRange(from x in Enumerable.Range(0, width) from y in Enumerable.Range(0, height) from i in Enumerable.Range(0, 3)
					select new FlatRhombPoint(x, y - (x >> 1), i));
				return this;
			}

			public FlatRhombGrid<TCell> EndShape() { return new FlatRhombGrid<TCell>(points); }
		}

		/// <summary>The two other rhombs of the same hex and the two across its outer edges.</summary>
		protected override IEnumerable<FlatRhombPoint> Adjacent(FlatRhombPoint p)
		{
			int x = p.X, y = p.Y;
			yield return new FlatRhombPoint(x, y, (p.I + 1) % 3);
			yield return new FlatRhombPoint(x, y, (p.I + 2) % 3);
			switch (p.I)
			{
				case 0: yield return new FlatRhombPoint(x + 1, y, 1); yield return new FlatRhombPoint(x + 1, y - 1, 2); break;
				case 1: yield return new FlatRhombPoint(x - 1, y, 0); yield return new FlatRhombPoint(x, y - 1, 2); break;
				default: yield return new FlatRhombPoint(x, y + 1, 1); yield return new FlatRhombPoint(x - 1, y + 1, 0); break;
			}
		}

		protected override Grid<TNew, FlatRhombPoint> Make<TNew>(IEnumerable<FlatRhombPoint> shape) { return new FlatRhombGrid<TNew>(shape); }
	}

	public static class GridExtensions
	{
		/// <summary>A grid of the same shape holding the same cells seen as TNew.</summary>
		public static IGrid<TNew, TPoint> CastValues<TNew, TPoint>(this IGrid<TPoint> grid)
		{
			IGrid<TNew, TPoint> result = grid.CloneStructure<TNew>();
			foreach (TPoint p in grid) result[p] = (TNew) grid[p];
			return result;
		}

		/// <summary>Sets every cell at once to aggregate(point, its neighbours in the grid), from the old values.</summary>
		public static void AggregateNeighborhood<TCell, TPoint>(this IGrid<TCell, TPoint> grid, Func<TPoint, IEnumerable<TPoint>, TCell> aggregate)
		{
			List<KeyValuePair<TPoint, TCell>> next = grid.Select(p => new KeyValuePair<TPoint, TCell>(p, aggregate(p, grid.GetAllNeighbors(p)))).ToList();
			foreach (KeyValuePair<TPoint, TCell> pair in next) grid[pair.Key] = pair.Value;
		}
	}

	public static class Algorithms
	{
		/// <summary>
		/// Cheapest path from start to goal, both included, through cells that are accessible; null when there is none.
		/// </summary>
		public static IEnumerable<TPoint> AStar<TCell, TPoint>(this IGrid<TCell, TPoint> grid, TPoint start, TPoint goal,
			Func<TPoint, TPoint, float> heuristicCostEstimate, Func<TCell, bool> isAccessible, Func<TPoint, TPoint, float> neighborToNeighborCost)
		{
			Dictionary<TPoint, float> cost = new Dictionary<TPoint, float> { { start, 0 } };
			Dictionary<TPoint, TPoint> cameFrom = new Dictionary<TPoint, TPoint>();
			HashSet<TPoint> closed = new HashSet<TPoint>();
			PriorityQueue<TPoint, float> open = new PriorityQueue<TPoint, float>();
			open.Enqueue(start, heuristicCostEstimate(start, goal));

			TPoint current;
			while (open.TryDequeue(out current, out _))
			{
				if (current.Equals(goal))
				{
					List<TPoint> path = new List<TPoint> { current };
					while (cameFrom.TryGetValue(current, out current)) path.Add(current);
					path.Reverse();
					return path;
				}
				if (!closed.Add(current)) continue;

				foreach (TPoint n in grid.GetAllNeighbors(current))
				{
					if (closed.Contains(n) || !isAccessible(grid[n])) continue;
					float c = cost[current] + neighborToNeighborCost(current, n);
					float old;
					if (cost.TryGetValue(n, out old) && old <= c) continue;
					cost[n] = c;
					cameFrom[n] = current;
					open.Enqueue(n, c + heuristicCostEstimate(n, goal));
				}
			}
			return null;
		}
	}

	public static class MazeAlgorithms
	{
		/// <summary>
		/// Prim's algorithm on a hex grid: cells with even X and Y are rooms, every other cell lies between two rooms
		/// and is a passage or a wall. Returns the walls.
		/// </summary>
		public static IEnumerable<PointyHexPoint> GenerateMazeWalls<TCell>(PointyHexGrid<TCell> grid)
		{
			List<PointyHexPoint> rooms = grid.Where(IsRoom).ToList();
			HashSet<PointyHexPoint> passages = new HashSet<PointyHexPoint>();
			if (rooms.Count > 0)
			{
				PointyHexPoint first = rooms[UnityEngine.Random.Range(0, rooms.Count)];
				HashSet<PointyHexPoint> inMaze = new HashSet<PointyHexPoint> { first };
				List<PointyHexPoint> frontier = grid.GetAllNeighbors(first).ToList();

				while (frontier.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, frontier.Count);
					PointyHexPoint wall = frontier[index];
					frontier[index] = frontier[frontier.Count - 1];
					frontier.RemoveAt(frontier.Count - 1);

					foreach (PointyHexPoint room in RoomsBeside(wall))
					{
						if (grid.Contains(room) && inMaze.Add(room))
						{
							passages.Add(wall);
							frontier.AddRange(grid.GetAllNeighbors(room).Where(p => !passages.Contains(p)));
						}
					}
				}
			}
			return grid.Where(p => !IsRoom(p) && !passages.Contains(p)).ToList();
		}

		static bool IsRoom(PointyHexPoint p) { return ((p.X | p.Y) & 1) == 0; }

		static IEnumerable<PointyHexPoint> RoomsBeside(PointyHexPoint p)
		{
			PointyHexPoint d = (p.X & 1) == 0 ? new PointyHexPoint(0, 1) : (p.Y & 1) == 0 ? new PointyHexPoint(1, 0) : new PointyHexPoint(1, -1);
			yield return p.MoveBy(d);
			yield return p.MoveBy(new PointyHexPoint(-d.X, -d.Y));
		}
	}
}
