// Stand-in for the Grids library part: MonoBehaviours (cells, grid behaviours, tile grid builders) and helpers.
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids.GridBuilders;
using UnityEngine;

namespace Gamelogic
{
	public class GLMonoBehaviour : MonoBehaviour { }

	public static class GLExtensions
	{
		public static void DestroyChildren(this Transform transform)
		{
			foreach (Transform child in transform.Cast<Transform>().ToList()) Object.Destroy(child.gameObject);
		}

		public static void DestroyChildrenImmediate(this Transform transform)
		{
			foreach (Transform child in transform.Cast<Transform>().ToList()) Object.DestroyImmediate(child.gameObject);
		}
	}
}

namespace Gamelogic.Grids
{
	public enum MapPlane { XY, XZ }

	public abstract class TileCell : GLMonoBehaviour
	{
		public abstract Color Color { get; set; }
		public abstract bool HighlightOn { get; set; }
		/// <summary>Size of the cell in world units.</summary>
		public abstract Vector2 Dimensions { get; }
	}

	/// <summary>A cell drawn by the SpriteRenderer on it or below it: colour, highlight and sprite frame.</summary>
	public class SpriteCell : TileCell
	{
		public Color color = Color.white;
		public Color highlightColor = Color.yellow;
		public Sprite[] sprites = new Sprite[0];
		[SerializeField] bool highlightOn;
		[SerializeField] int frameIndex;

		SpriteRenderer Renderer { get { return GetComponentInChildren<SpriteRenderer>(); } }

		public override Color Color { get { return color; } set { color = value; Refresh(); } }
		public override bool HighlightOn { get { return highlightOn; } set { highlightOn = value; Refresh(); } }

		/// <summary>Index into sprites of the sprite shown.</summary>
		public int FrameIndex { get { return frameIndex; } set { frameIndex = value; Refresh(); } }

		public override Vector2 Dimensions { get { return Renderer.sprite.bounds.size; } }

		public void SetAngle(float angle) { Renderer.transform.localEulerAngles = new Vector3(0, 0, angle); }

		void Refresh()
		{
			SpriteRenderer r = Renderer;
			r.color = highlightOn ? highlightColor : color;
			if (sprites.Length > 0) r.sprite = sprites[frameIndex];
		}
	}

	/// <summary>Game logic of a grid made by a tile grid builder: gets InitGrid once the cells exist and OnLeftClick/OnRightClick(point) messages.</summary>
	public class GridBehaviour<TPoint> : GLMonoBehaviour
	{
		public TileGridBuilder<TPoint> GridBuilder { get; internal set; }
		public IGrid<TileCell, TPoint> Grid { get { return GridBuilder.Grid; } }
		public IMap3D<TPoint> Map { get { return GridBuilder.Map; } }
		public TPoint MousePosition { get { return GridBuilder.MousePosition; } }

		public virtual void InitGrid() { }
	}

	public static class GridBuilderUtils
	{
		/// <summary>The screen point in the local space of root, on the camera's plane through it.</summary>
		public static Vector3 ScreenToWorld(GameObject root, Vector3 screenPoint)
		{
			return root.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(screenPoint));
		}
	}

	public class RectTileGridBuilder : TileGridBuilder<RectPoint>
	{
		protected override IGrid<TileCell, RectPoint> MakeGrid() { return RectGrid<TileCell>.Rectangle(Dimensions.X, Dimensions.Y); }
		protected override Map<RectPoint> MakeMap(Vector2 cell) { return new RectMap(cell); }
	}

	public class PointyHexTileGridBuilder : TileGridBuilder<PointyHexPoint>
	{
		public enum Shape { Rectangle, Hexagon }
		public Shape shape = Shape.Hexagon;
		public Shape GridShape { get { return shape; } }

		protected override IGrid<TileCell, PointyHexPoint> MakeGrid()
		{
			return shape == Shape.Hexagon ? PointyHexGrid<TileCell>.Hexagon(Size) : PointyHexGrid<TileCell>.Rectangle(Dimensions.X, Dimensions.Y);
		}

		protected override Map<PointyHexPoint> MakeMap(Vector2 cell) { return new PointyHexMap(cell); }
	}

	public class FlatHexTileGridBuilder : TileGridBuilder<FlatHexPoint>
	{
		protected override IGrid<TileCell, FlatHexPoint> MakeGrid() { return FlatHexGrid<TileCell>.Hexagon(Size); }

		protected override Map<FlatHexPoint> MakeMap(Vector2 cell) { return new FlatHexMap(cell); }
	}
}

namespace Gamelogic.Grids.GridBuilders
{
	/// <summary>
	/// Builds the grid's cells from cellPrefab as its children when it wakes (before any Start), hands the grid to the
	/// grid behaviour (the one set here or on the same object) and sends it the clicked points.
	/// </summary>
	public abstract class TileGridBuilder<TPoint> : GLMonoBehaviour
	{
		public TileCell cellPrefab;
		public int size = 4;
		public RectPoint dimensions = new RectPoint(5, 5);
		public MapPlane plane = MapPlane.XY;
		public GridBehaviour<TPoint> gridBehaviour;

		public int Size { get { return size; } }
		public RectPoint Dimensions { get { return dimensions; } }
		public IGrid<TileCell, TPoint> Grid { get; private set; }
		public IMap3D<TPoint> Map { get; private set; }
		public TPoint MousePosition { get { return Map[GridBuilderUtils.ScreenToWorld(gameObject, Input.mousePosition)]; } }

		protected abstract IGrid<TileCell, TPoint> MakeGrid();
		protected abstract Map<TPoint> MakeMap(Vector2 cellDimensions);

		void Awake()
		{
			Grid = MakeGrid();
			Map<TPoint> map = MakeMap(cellPrefab.Dimensions).AlignMiddleCenter(Grid);
			Map = plane == MapPlane.XY ? map.To3DXY() : map.To3DXZ();
			foreach (TPoint p in Grid)
			{
				TileCell cell = Instantiate(cellPrefab);
				cell.transform.SetParent(transform, false);
				cell.transform.localPosition = Map[p];
				cell.name = p.ToString();
				Grid[p] = cell;
			}
			if (gridBehaviour == null) gridBehaviour = GetComponent<GridBehaviour<TPoint>>();
			if (gridBehaviour != null)
			{
				gridBehaviour.GridBuilder = this;
				gridBehaviour.InitGrid();
			}
		}

		void Update()
		{
			if (Input.GetMouseButtonDown(0)) Click("OnLeftClick");
			if (Input.GetMouseButtonDown(1)) Click("OnRightClick");
		}

		void Click(string message)
		{
			TPoint p = MousePosition;
			if (gridBehaviour != null && Grid.Contains(p)) gridBehaviour.SendMessage(message, p, SendMessageOptions.DontRequireReceiver);
		}
	}
}
