/*
 * Holds several sample grid components that share one pattern. Each builds a grid shape and a map
 * from grid points to local positions, aligned to a screen-sized window. It then instantiates one
 * cell per point under a root and stores that cell in the grid. Click handlers run the map
 * backwards, from a world point to a grid point, and act only when the grid contains that point.
 * Other samples change cells that already exist: HexWorld scales them by a height map,
 * DiffusionHex spreads a per-cell value each frame, and PrimsAlgorithmHex marks maze walls.
 */
using System;
using System.Linq;

using UnityEngine;

using Gamelogic.Grids;

using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


#region Rect


namespace Gamelogic.Grids.Examples
{
	/// <summary>
	/// Builds a 50 by 50 square grid of plain game objects laid on the XZ plane, one unit per cell.
	/// </summary>
	public class MainGrid : GLMonoBehaviour 
	{

		public GameObject cellPrefab;

		public GameObject road;
		
		public GameObject root;

		RectGrid<GameObject> grid;

		IMap3D<RectPoint> map; 

		public void Start()
		{
			BuildGrid();
		}

		void BuildGrid()
		{
			grid = RectGrid<GameObject>.Rectangle(50, 50);

			map = new RectMap(new Vector2(1, 1))
				.WithWindow(ExampleUtils.ScreenRect)
				.AlignMiddleCenter(grid)
				.To3DXZ();

			foreach (var p in grid)
			{
				var cell = Instantiate(cellPrefab);
				var pos = map[p];
				// The parent is set before the local position, so the position is measured from
				// root and not from the world origin.
				cell.transform.parent = root.transform;
				cell.transform.localScale = Vector3.one;
				cell.transform.localPosition = pos;
				cell.name = p.ToString();
				grid[p] = cell ;
				
			}
		}
		
		public void Update()
		{


		}
	}
}
#endregion

#region Hex

namespace Gamelogic.Grids.Examples
{
	public class HexWorld : GridBehaviour<FlatHexPoint> 
	{
		public UnityEngine.Texture2D heightMap;
		

		public override void InitGrid()
		{
			// The image map takes each grid point into this pixel rectangle, giving the height-map
			// pixel that sits under that cell.
			var heightRect = new UnityEngine.Rect(0, 0, heightMap.width, heightMap.height);
			var mapping = new FlatHexMap(new Vector2(80, 69));
			var heightLocationTable = new ImageMap<FlatHexPoint>(heightRect, Grid, mapping);

			foreach (FlatHexPoint point in Grid)
			{
				int x = Mathf.FloorToInt(heightLocationTable[point].x);
				int y = Mathf.FloorToInt(heightLocationTable[point].y);

				// Height is the red channel times 4, so it runs from 0 for black to 4 for full
				// red.
				float v = heightMap.GetPixel(x, y).r * 4;

				// A zero height would flatten the cell's scale, so the smallest height used is
				// 0.01.
				if (v <= 0)
					v = 0.01f;

				var cell = Grid[point];

				// A point with no cell is logged and skipped rather than stopping the loop.
				if (cell == null)
				{
					Debug.LogWarning("block is null " + point);
					continue;
				}
				cell.transform.localScale = new Vector3(1, v, 1);
			}
		}
	}
}
#endregion




#region Diffusion (Hex)
namespace Gamelogic.Grids.Examples
{
	[AddComponentMenu("Gamelogic/Examples/Diffusion (Editor)")]
	public class DiffusionHex : GridBehaviour<PointyHexPoint>
	{
		Color offColor = ExampleUtils.Colors[4];
		Color onColor = ExampleUtils.Colors[7];

		/// <summary>
		/// Holds one float per cell, in a grid with the same shape as Grid, so every point of Grid
		/// can index it.
		/// </summary>
		IGrid<float, PointyHexPoint> gas;

		public void Start()
		{
			gas = Grid.CloneStructure<float>();

			foreach (var p in gas)
			{
				gas[p] = 0;
			}
		}

		float CalculateAverage(PointyHexPoint point, IEnumerable<PointyHexPoint> neighbors)
		{
			// Needs at least one neighbour, because Aggregate without a seed has no starting value
			// on an empty sequence. Example: a cell at 2 with six neighbours at 0 gives 2/7, about
			// 0.29.
			float aggregate = neighbors.Select(x => gas[x]).Aggregate((p, q) => p + q) 
				+ gas[point];

			return aggregate/(neighbors.Count() + 1);
		}

		public void Update()
		{
			ProcessInput();

			gas.AggregateNeighborhood<float, PointyHexPoint>(CalculateAverage);

			foreach (PointyHexPoint p in gas)
			{
				UpdateCell(p);
			}
		}

		void ProcessInput()
		{
			// While the left button is held, the cell under the mouse is set to 2. While the right
			// button is held, it is set to 0. Points outside the grid are ignored.
			if (Input.GetMouseButton(0))
			{
				PointyHexPoint p = MousePosition;

				if (Grid.Contains(p))
				{
					gas[p] = 2;
				}
			}

			if (Input.GetMouseButton(1))
			{
				PointyHexPoint p = MousePosition;

				if (Grid.Contains(p))
				{
					gas[p] = 0;
				}
			}
		}

		void UpdateCell(PointyHexPoint point)
		{
			Color c = ExampleUtils.Blend(gas[point], offColor, onColor);
			Grid[point].Color = c;
		}
	}
}
#endregion


#region Maze Generation Hex

namespace Gamelogic.Grids.Examples
{
	[AddComponentMenu("Gamelogic/Examples/PrimsAlgorithmHex")]
	public class PrimsAlgorithmHex : GridBehaviour<PointyHexPoint>
	{
		public override void InitGrid()
		{
			// Needs a hexagon shape of even size. Otherwise it logs an error and leaves the cells
			// untouched.
			if (((PointyHexTileGridBuilder) GridBuilder).GridShape != PointyHexTileGridBuilder.Shape.Hexagon)
			{
				Debug.LogError("Shape must be Hexagon");
				return;
			}

			if (GridBuilder.Size%2 != 0)
			{
				Debug.LogError("The size must be even!");
				return;
			}

			foreach (var p in Grid)
			{
				// First colours every cell by its GetColor2_4 frame. The cells returned as maze
				// walls are then overwritten with frame 0.
				int c = p.GetColor2_4();

				((SpriteCell) Grid[p]).FrameIndex = c;
			}

			foreach(var p in MazeAlgorithms.GenerateMazeWalls((PointyHexGrid<TileCell>) Grid))
			{
				((SpriteCell) Grid[p]).FrameIndex = 0;
			}
		}
	}
}

#endregion

#region Flat (Brick)

namespace Gamelogic.Grids.Examples
{
	public class FlatBrickTest : GLMonoBehaviour
	{
		public SpriteCell cellPrefab;
		
		public GameObject root;
		
		FlatHexGrid<SpriteCell> grid;
		
		IMap3D<FlatHexPoint> map;
		
		public void Start()
		{
			BuildGrid();
		}
		
		public void Update()
		{
			if(Input.GetMouseButtonDown(0))
			{
				Vector3 screenPoint = Input.mousePosition;
				Vector2 worldPoint = GridBuilderUtils.ScreenToWorld(root, screenPoint);
				
				FlatHexPoint p = map[worldPoint];
				
				if(grid.Contains(p))
				{
					// Each click flips the highlight, so clicking a cell twice restores it.
					grid[p].HighlightOn = !grid[p].HighlightOn;
				}
			}
		}
		
		void BuildGrid()
		{
			// The brick map is built from the prefab's own dimensions, so cell spacing follows the
			// sprite size.
			grid = FlatHexGrid<SpriteCell>.FatRectangle(7, 9);

			map = new FlatBrickMap(cellPrefab.Dimensions)
				.AnchorCellMiddleCenter()
				.WithWindow(ExampleUtils.ScreenRect)
				.AlignMiddleCenter(grid)
				.To3DXY();
			
			foreach (FlatHexPoint point in grid)
			{
				SpriteCell cell = Instantiate(cellPrefab);
				Vector2 pos = map[point];
				
				cell.transform.parent = root.transform;
				cell.transform.localScale = Vector3.one;
				cell.transform.localPosition = pos;
				cell.Color = ExampleUtils.Colors[(int) point.GetColor3_7()];
				cell.name = point.ToString();
				
				grid[point] = cell;
			}
		}
	}
}
#endregion

#region Flat (Hex)

namespace Gamelogic.Grids.Examples
{
	public class FlatHexTest : GLMonoBehaviour
	{
		public SpriteCell cellPrefab;

		public GameObject root;

		FlatHexGrid<SpriteCell> grid;

		IMap3D<FlatHexPoint> map;

		readonly Vector2 HexDimensions = new Vector2(239, 206);

		public void Start()
		{
			BuildGrid();
		}

		public void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				Vector3 point = GridBuilderUtils.ScreenToWorld(root, Input.mousePosition);

				FlatHexPoint p = map[point];

				if (grid.Contains(p))
				{
					grid[p].HighlightOn = !grid[p].HighlightOn;
				}
			}
		}

		void BuildGrid()
		{
			// Clears any cells left under root before building, so a rebuild does not stack
			// duplicates.
			root.transform.DestroyChildren();

			grid = FlatHexGrid<SpriteCell>.Hexagon(4);

			map = new FlatHexMap(HexDimensions)
				.AnchorCellMiddleCenter()
				.WithWindow(ExampleUtils.ScreenRect)
				.AlignMiddleCenter(grid)
				.To3DXY();

			foreach (FlatHexPoint point in grid)
			{
				SpriteCell cell = Instantiate(cellPrefab);
				Vector3 pos = map[point];

				cell.transform.parent = root.transform;
				cell.transform.localScale = Vector3.one;
				cell.transform.localPosition = pos;
				cell.Color = ExampleUtils.Colors[(int) point.GetColor3_7()];
				cell.name = point.ToString();

				grid[point] = cell;
			}
		}
	}
}
#endregion

#region Flat (Rhomb)

namespace Gamelogic.Grids.Examples
{
	public class FlatRhombTest : GLMonoBehaviour
	{
		public SpriteCell cellPrefab;
		
		public GameObject root;
		
		FlatRhombGrid<SpriteCell> grid;
		
		IMap3D<FlatRhombPoint> map;

		readonly Vector2 CellDimensions = new Vector2(350, 400);

		public void Start()
		{
			BuildGrid();
		}
		
		public void Update()
		{
			if(Input.GetMouseButtonDown(0))
			{
				Vector2 worldPoint = 
					(Vector2) GridBuilderUtils.ScreenToWorld(root, Input.mousePosition);

				FlatRhombPoint p = map[worldPoint];
				
				if(grid.Contains(p))
				{
					grid[p].HighlightOn = !grid[p].HighlightOn;
				}
			}
		}
		
		void BuildGrid()
		{
			grid = FlatRhombGrid<SpriteCell>.BeginShape()
				.Rectangle(4, 3)
				.EndShape();
			
			map = new FlatRhombMap(CellDimensions)
				.AnchorCellMiddleCenter()
				.WithWindow(ExampleUtils.ScreenRect)
				.AlignMiddleCenter(grid)
				.To3DXY();
			
			foreach (FlatRhombPoint point in grid)
			{
				SpriteCell cell = Instantiate(cellPrefab);
				Vector3 pos = map[point];
				cell.transform.parent = root.transform;
				cell.transform.localPosition = pos;
				cell.transform.localScale = Vector3.one;
				cell.Color = ExampleUtils.Colors[(int) point.GetColor12()];
				cell.name = point.ToString();
				// Turns each cell by -120 for every unit of point.I. For example, I = 1 gives -120
				// and I = 2 gives -240.
				cell.SetAngle(-120 * point.I);
				
				grid[point] = cell;
			}
		}
	}
}
#endregion
