/*
 * Builds a 110-by-112 grid of tile objects, carves up to twelve player-owned blocks whose shapes
 * and sizes come from seeded draws, then derives wall and floor sprites from which tiles are
 * owned. Awake creates the cells as children of this object and records them in grid and
 * AllGridPointDataIndexed. Start collects their GridPointData, picks MapKeySeed, lays out the
 * blocks through SetupNewMap and unlocks block 7. Each Create method marks tiles as owned by
 * querying three rectangles with 2D physics, and stores them under a block index in BlocksPoints,
 * which UnlockBlock and the save and load pair also read. UpdateMapWallsAndSprites must run again
 * after ownership changes, since walls and sprites are computed from neighbor ownership.
 */
using UnityEngine;
using Gamelogic.Grids;
using System.Linq;
using System.Collections.Generic;



public class GameMapManager_2d : MonoBehaviour {

	/// <summary>
	/// Set by the first instance to run Awake; a later instance leaves it in place but still builds
	/// its own grid.
	/// </summary>
	public static GameMapManager_2d instance;

	/// <summary>
	/// The prefab root needs a GridPointData, a SpriteRenderer and a 2D collider on the "Tile"
	/// layer. The block builders find tiles through that collider and read GridPointData from the
	/// same GameObject.
	/// </summary>
	public GameObject cellPrefab;

	


	/// <summary>
	/// Wall sprites are chosen in UpdateMapWallsAndSprites from which of a wall tile's eight
	/// neighbors are owned.
	/// </summary>
	public Sprite NorthWallSprite;
	public Sprite SouthWallSprite;
	public Sprite EastWallSprite;
	public Sprite WestWallSprite;
	public Sprite NorthEastCornerWallSprite;
	public Sprite NorthWestCornerWallSprite;
	public Sprite SouthEastCornerWallSprite;
	public Sprite SouthWestCornerWallSprite;
	/// <summary>
	/// The outer-corner wall sprites are named for the side opposite the missing diagonal. For
	/// example, a wall whose north-east neighbor is unowned gets SouthWestOutterCornerWallSprite.
	/// </summary>
	public Sprite SouthWestOutterCornerWallSprite;
	public Sprite SouthEastOutterCornerWallSprite;
	public Sprite NorthWestOutterCornerWallSprite;
	public Sprite NorthEastOutterCornerWallSprite;
	/// <summary>
	/// floor and floorB alternate in a checkerboard on owned tiles. A tile keeps one of them when
	/// no edge or decoration sprite replaces it.
	/// </summary>
	public Sprite floor;
	public Sprite floorB;

	/// <summary>
	/// Floor edge sprites go on owned non-wall tiles that border walls; the pattern is tested on
	/// IsWall, not on ownership.
	/// </summary>
	public Sprite NorthFloorSprite;
	public Sprite SouthFloorSprite;
	public Sprite EastFloorSprite;
	public Sprite WestFloorSprite;
	public Sprite NorthEastCornerFloorSprite;
	public Sprite NorthWestCornerFloorSprite;
	public Sprite SouthEastCornerFloorSprite;
	public Sprite SouthWestCornerFloorSprite;
	public Sprite SouthWestOutterCornerFloorSprite;
	public Sprite SouthEastOutterCornerFloorSprite;
	public Sprite NorthWestOutterCornerFloorSprite;
	public Sprite NorthEastOutterCornerFloorSprite;

	/// <summary>
	/// Decoration pool for plain floor tiles. A draw past the last index falls back to the last
	/// entry.
	/// </summary>
	public Sprite[] FloorStuff;

	/// <summary>
	/// Cell GameObjects by grid point. Its neighbor setting is switched to include diagonals for
	/// one lookup and then restored.
	/// </summary>
	private RectGrid<GameObject> grid;
	/// <summary>
	/// Maps grid points to local positions at one unit per cell; BuildGrid places every cell with
	/// it.
	/// </summary>
	private IMap3D<RectPoint> map;
	private GameObject gridRoot;
	// Three blocks a row fit in 110 tiles; the fourth row reaches row 109, whose walls look one row further up
	public int gridWidth = 110;
	public int gridHeight = 112;

	/// <summary>
	/// Filled in Start from this object's children, so UpdateMapWallsAndSprites only works after
	/// Start has run.
	/// </summary>
	public List<GridPointData> AllGridPointData;
	/// <summary>
	/// Indexed as [x][y]; BuildGrid fills column x with y rows in order.
	/// </summary>
	public List<List<GridPointData>> AllGridPointDataIndexed;


	/// <summary>
	/// Any inspector value is replaced in Start just before SetupNewMap. It keys both the shape
	/// draw and the size draw in CreateShape, so one seed always gives the same layout.
	/// </summary>
	public int MapKeySeed = 0;
	/// <summary>
	/// Every block fits a 30-by-20 footprint. With gaps of 5 and 8, block origins step by 35 in x
	/// and 28 in y.
	/// </summary>
	private int blockWidth = 30;
	private int blockHeight = 20;
	private int horizontalBlockSpacing = 5;
	private int verticalBlockSpacing = 8;
	/// <summary>
	/// Plus-shape sizes: the centre bar's width and the arms' height. Every value is even, so the
	/// halves taken in CreatePlusBlock are exact and the arms plus the centre always span 30 wide.
	/// </summary>
	private int[,] PlusShapeXY = new int[25,2]{ //x-blockWidth,y-blockHeight
		{ 12,6 },	{ 10,8 },{ 20, 10 },{ 22, 10 },{ 12, 8 },{ 14, 8 },{ 18, 8 },{ 20, 8 },{ 22, 8 },{ 8, 10 },{ 8, 8 },{ 10, 10 },{ 12, 10 },{ 12, 12 },{ 14, 10 },{ 16, 10 },{ 18, 10 },{ 16, 8 },{ 8, 12 },{ 10, 12 },{ 14, 12 },{ 16, 12 },{ 18, 12 },{ 20,12 },{ 22, 12 }
		};
	/// <summary>
	/// Wing sizes for the T, inverted T, Z and custom shapes. Widths of 6, 8 or 10 leave a stem of
	/// 18, 14 or 10 tiles.
	/// </summary>
	private int[,] OtherShapeXY = new int[15,2]{ //x-blockWidth,y-blockHeight
		{ 6, 6 },	{ 6, 8 },{ 6, 10 },{ 6, 12 },{ 6, 14 },{ 8, 6 },{ 8, 8 },{ 8, 10 },{ 8, 12 },{ 8, 14 },{ 10, 6 },{ 10, 8 },{ 10, 10 }, { 10, 12 }, { 10, 14 }
	};
	/// <summary>
	/// Block index to the tiles that block claimed. Create methods add to it and throw if the index
	/// is already present, so it has to be cleared before blocks are created again.
	/// </summary>
	public Dictionary<int, List<GridPointData>> BlocksPoints;

	public RectGrid<GameObject> Grid
	{
		get
		{
			return grid;
		}
	}

	/// <summary>
	/// Converts a grid point to the position BuildGrid gave that cell.
	/// </summary>
	public IMap3D<RectPoint> Map
	{
		get
		{
			return map;
		}
	}

	public void Awake ()
	{
		if (instance == null) {
			instance = this;
		}
		// Cells are parented to this object so that Start can gather their GridPointData with
		// GetComponentsInChildren.
		this.gridRoot = this.gameObject;
		BuildGrid ();
		// Created here so it exists before Start's SetupNewMap adds blocks to it.
		BlocksPoints = new Dictionary<int, List<GridPointData>> ();
	}

	public void Start(){
		// Runs after every Awake, so all 12,320 cells from BuildGrid are already children and get
		// collected here.
		AllGridPointData = this.GetComponentsInChildren<GridPointData> ().ToList ();
		// Unity's integer Random.Range excludes the upper bound, so the seed falls in 0 to 599.
		MapKeySeed = Random.Range (0, 600);
		SetupNewMap ();
		// Block 7 is the middle block of the third row, with its origin at (40, 61). UnlockBlock
		// indexes BlocksPoints directly, so this needs block 7 to have been created.
		UnlockBlock (7);
	

	}
	private void BuildGrid()
	{
		// 110 columns by 112 rows, so the nested loop below makes 12,320 cells.
		this.grid = RectGrid<GameObject>.Rectangle (gridWidth,gridHeight);
		// Main neighbors only, the four orthogonal ones. That is the setting UpdatEdges and the
		// code in general expect.
		this.grid.SetNeighborsMain ();
		// The window is a screen-sized rect centred on the origin, and the map aligns the grid's
		// middle to that window's middle.
		this.map = new RectMap(new Vector2(1,1)).WithWindow(ScreenRect).AlignMiddleCenter(grid).To3DXY();
		AllGridPointDataIndexed = new List<List<GridPointData>> ();

		for(int x = 0; x < gridWidth; x++ ) {
			// At step x the list holds x entries, so inserting at x appends. The same holds for
			// the Insert at y below, which keeps the [x][y] indexing exact.
			AllGridPointDataIndexed.Insert (x, new List<GridPointData> ());
			var Yrows = this.AllGridPointDataIndexed[x];

			for( int y = 0; y < gridHeight; y++) {
				var _cell = Instantiate(cellPrefab);
				var _point = new RectPoint(x, y);
				var _pos = this.map[_point];

				_cell.transform.parent = gridRoot.transform;
				_cell.transform.localScale = Vector3.one;
				// Local rather than world position, so the grid moves with this object.
				_cell.transform.localPosition = _pos;
				_cell.name = _point.ToString ();
				_cell.GetComponent<GridPointData> ().GridPoint = _point;
				grid [_point] = _cell;

				Yrows.Insert (y, _cell.GetComponent<GridPointData> ());
				// Every tile starts locked. UnlockBlock and a land purchase clear this flag.
				_cell.GetComponent<GridPointData> ().IsLocked = true;
				
			
			}
		}
	}

	void Update ()
	{
	
	}


	/// <summary>
	/// Colors an L shape: width tiles along x and length tiles along y from p. It then recurses one
	/// step diagonally with both sizes reduced by one, clamped at zero. Example with width = length
	/// = 2: the first call colors (0,0), (1,0) and (0,1); the call at (1,1) with 1,1 colors (1,1);
	/// the call at (2,2) with 0,0 colors nothing and returns, leaving the full 2-by-2 square.
	/// </summary>
	private void SelectGridArea( int width,int length,RectPoint p)
	{
		for( int x = 0; x < width; x++) {
			grid[p.MoveBy(new RectPoint(x,0))].GetComponentInChildren<SpriteRenderer> ().color = Color.green;
		}

		for( int y = 0; y < length; y++) {
			this.grid[p.MoveBy(new RectPoint(0, y))].GetComponentInChildren<SpriteRenderer>().color = Color.green;
		}
		var nextP = p.MoveBy (new RectPoint(1, 1));
		// The stop test comes after the loops, so the last call, with both sizes zero, colors
		// nothing and ends the recursion.
		if (width == 0 && length == 0)
			return;

		SelectGridArea ( Mathf.Max(0,width - 1), Mathf.Max(0,length - 1) ,nextP);
	}

	public  Rect ScreenRect
	{
		get
		{
			// Centered on (0,0) and measured in pixels. BuildGrid uses it only as the window for
			// aligning the map.
			return new Rect (-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
		}
	}

	/// <summary>
	/// Marks every visible tile red, then reveals and blackens their hidden main neighbors, which
	/// grows the visible area by a one-tile ring.
	/// </summary>
	public void UpdatEdges()
	{

		var TmpGridEdges = new List<RectPoint> ();
		// Neighbors are collected first and only enabled in the second loop. If a tile were
		// enabled inside this loop, tiles visited later would count it as visible and the ring
		// would keep spreading in a single pass.
		foreach (RectPoint p in this.grid) {

			if(this.grid [p].GetComponent<SpriteRenderer> ().enabled) {
				this.grid [p].GetComponent<SpriteRenderer> ().color = Color.red;
				foreach(RectPoint n in this.grid.GetAllNeighbors(p)) {
					if(!this.grid[n].GetComponent<SpriteRenderer>().enabled)
						TmpGridEdges.Add(n);
				}

			}
			
		
		}
		// The same neighbor can be listed more than once; setting it twice has the same result.
		foreach(var p in TmpGridEdges)
		{
			this.grid[p].GetComponent<SpriteRenderer>().enabled = true;
			this.grid[p].GetComponent<SpriteRenderer>().color =Color.black;
		}



	}

	public  void UpdateMapWallsAndSprites() {
		float startTime = 0.0f;
		startTime = Time.realtimeSinceStartup;
		var _allGridPointData = this.AllGridPointData;
		// The owned set is taken once at the start, so ownership changes during this call are not
		// picked up.
		var pGridPointData = _allGridPointData.FindAll (p => p.IsOwnedByPlayer == true);

	
			// Reset pass: every tile is hidden and tinted grey if locked, white if not. Only owned
			// tiles are shown again below, and owned tiles that are still locked keep the grey
			// tint until UnlockBlock whitens them.
			foreach (var p in _allGridPointData) {
			if(p.IsLocked)
				p.GetComponent<SpriteRenderer>().color = Color.grey;
			else
				p.GetComponent<SpriteRenderer>().color = Color.white;
			p.GetComponent<SpriteRenderer>().enabled = false;

		}


		foreach (var p in pGridPointData) {
			p.GetComponent<SpriteRenderer>().enabled  = true;
			// Checkerboard by coordinate parity. For example, (3,4) sums to 7, which is odd, so it
			// gets floorB.
			if((p.GridPoint.X + p.GridPoint.Y)%2 == 0)
				p.GetComponent<SpriteRenderer>().sprite = floor;
			else
				p.GetComponent<SpriteRenderer>().sprite = floorB;
			
			//foreach tile in player owned tiles
		

			p.IsWall = false;
			// Diagonals are switched on for this lookup only and switched off straight after, so
			// the rest of the code still sees four main neighbors.
			Grid.SetNeighborsMainAndDiagonals ();
			var p_neighbors = Grid.GetAllNeighbors (p.GridPoint).ToList ();
			Grid.SetNeighborsMain ();
			var tmpBoolVar = false;
			// A tile is a wall if any of its eight neighbors is unowned, so walls are the owned
			// border ring and not tiles outside the region.
			foreach(var n in p_neighbors) {
				if(!this.Grid[n].GetComponent<GridPointData>().IsOwnedByPlayer)
					tmpBoolVar = true;

			}
			if (tmpBoolVar) {
				p.IsWall = true;
			}

		}


		// Taken from all tiles, so it also includes any tile that still has IsWall set from an
		// earlier call.
		var wallGridPointData = _allGridPointData.FindAll (p => p.IsWall==true);
		foreach (var w in wallGridPointData) {
			// Reads the eight neighbors by offset. Block tiles stay at least four tiles from the
			// grid's left, right and bottom edges, and the top row of the fourth block row looks
			// up to row 110, which the grid still has.
			var isNorthOfPOwned = this.Grid[w.GridPoint.MoveBy(RectPoint.North)].GetComponent<GridPointData>().IsOwnedByPlayer;
			var isNorthEastOfPOwned = this.Grid[w.GridPoint.MoveBy(RectPoint.NorthEast)].GetComponent<GridPointData>().IsOwnedByPlayer;
			var isNorthWestOfPOwned = this.Grid[w.GridPoint.MoveBy(RectPoint.NorthWest)].GetComponent<GridPointData>().IsOwnedByPlayer;
			var isEastOfPOwned = this.Grid[w.GridPoint.MoveBy(RectPoint.East)].GetComponent<GridPointData>().IsOwnedByPlayer;
			var isWestOfPOwned = this.Grid[w.GridPoint.MoveBy(RectPoint.West)].GetComponent<GridPointData>().IsOwnedByPlayer;
			var isSouthEastOfPOwned = this.Grid[w.GridPoint.MoveBy(RectPoint.SouthEast)].GetComponent<GridPointData>().IsOwnedByPlayer;
			var isSouthWestOfPOwned = this.Grid[w.GridPoint.MoveBy(RectPoint.SouthWest)].GetComponent<GridPointData>().IsOwnedByPlayer;
			var isSouthOfPOwned = this.Grid[w.GridPoint.MoveBy(RectPoint.South)].GetComponent<GridPointData>().IsOwnedByPlayer;

			// The four inner corners are tested first. Each needs two adjacent sides and the
			// diagonal between them unowned, and the opposite three owned.
			if(!isNorthOfPOwned && !isNorthEastOfPOwned && !isEastOfPOwned && isSouthOfPOwned && isWestOfPOwned && isSouthWestOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = NorthEastCornerWallSprite;
					w.WallPositionInGrid = WallPosition.NorthEastCorner ;

			}
			else if(!isNorthOfPOwned && !isNorthWestOfPOwned && !isWestOfPOwned && isSouthOfPOwned && isEastOfPOwned && isSouthEastOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = NorthWestCornerWallSprite;
					w.WallPositionInGrid = WallPosition.NorthWestCorner ;

			}
			else if(!isSouthOfPOwned && !isSouthEastOfPOwned && !isEastOfPOwned && isNorthOfPOwned && isWestOfPOwned && isNorthWestOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = SouthEastCornerWallSprite;
					w.WallPositionInGrid = WallPosition.SouthEastCorner ;

			}
			else if(!isSouthOfPOwned && !isSouthWestOfPOwned && !isWestOfPOwned && isNorthOfPOwned && isEastOfPOwned && isNorthEastOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = SouthWestCornerWallSprite;
					w.WallPositionInGrid = WallPosition.SouthWestCorner ;

			}
			else if(!isNorthOfPOwned && isEastOfPOwned && isWestOfPOwned)
			{
				// Straight edges. When several match, the earlier test wins: a tile with north and
				// south both unowned but east and west owned gets the North sprite, never South.
				w.GetComponent<SpriteRenderer>().sprite = NorthWallSprite;
					w.WallPositionInGrid = WallPosition.North ;

			}
			else if(!isSouthOfPOwned && isEastOfPOwned && isWestOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = SouthWallSprite;
					w.WallPositionInGrid = WallPosition.South ;

			}
			else if(!isWestOfPOwned && isNorthOfPOwned && isSouthOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = WestWallSprite;
					w.WallPositionInGrid = WallPosition.West ;

			}
			else if(!isEastOfPOwned && isNorthOfPOwned && isSouthOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = EastWallSprite;
					w.WallPositionInGrid = WallPosition.East ;

			}
			else if(!isNorthEastOfPOwned && isNorthOfPOwned && isEastOfPOwned)
			{
				// The outer-corner cases, where the main sides are owned and a diagonal is
				// missing, set only the sprite. WallPositionInGrid keeps whatever value the tile
				// already had.
				w.GetComponent<SpriteRenderer>().sprite = SouthWestOutterCornerWallSprite;

			}
			else if(!isNorthWestOfPOwned && isNorthOfPOwned && isWestOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = SouthEastOutterCornerWallSprite;

			}
			else if(!isSouthEastOfPOwned && isSouthOfPOwned && isEastOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite = NorthWestOutterCornerWallSprite;

			}
			else if(!isSouthWestOfPOwned && isSouthOfPOwned && isWestOfPOwned)
			{
				w.GetComponent<SpriteRenderer>().sprite =NorthEastOutterCornerWallSprite;

			}
			else
			{
				// Fallback for patterns no test above matched, such as a wall with every neighbor
				// unowned. It uses the North sprite and logs the flags.
				w.GetComponent<SpriteRenderer>().sprite = NorthWallSprite;
				print ("No Suitable Wall Found Default Used");
				print("NorthEastOfPOwned,NorthOfPOwned,EastOfPOwned"+isNorthEastOfPOwned+isNorthOfPOwned+isEastOfPOwned
				       );
			}


		}

		// Floor pass: walls were all decided above, so these tests read the final IsWall of each
		// neighbor.
		foreach( var f in pGridPointData)
		{
			if(f.IsWall)
				continue;
			var isNorthOfFWall = this.Grid[f.GridPoint.MoveBy(RectPoint.North)].GetComponent<GridPointData>().IsWall;
			var isNorthEastOfFWall = this.Grid[f.GridPoint.MoveBy(RectPoint.NorthEast)].GetComponent<GridPointData>().IsWall;
			var isNorthWestOfFWall = this.Grid[f.GridPoint.MoveBy(RectPoint.NorthWest)].GetComponent<GridPointData>().IsWall;
			var isEastOfFWall = this.Grid[f.GridPoint.MoveBy(RectPoint.East)].GetComponent<GridPointData>().IsWall;
			var isWestOfFWall = this.Grid[f.GridPoint.MoveBy(RectPoint.West)].GetComponent<GridPointData>().IsWall;
			var isSouthEastOfFWall = this.Grid[f.GridPoint.MoveBy(RectPoint.SouthEast)].GetComponent<GridPointData>().IsWall;
			var isSouthWestOfFWall = this.Grid[f.GridPoint.MoveBy(RectPoint.SouthWest)].GetComponent<GridPointData>().IsWall;
			var isSouthOfFWall = this.Grid[f.GridPoint.MoveBy(RectPoint.South)].GetComponent<GridPointData>().IsWall;


			// The order decides overlaps: a tile with walls to its north, east and west matches
			// this first test and gets the north-east corner.
			if(isNorthOfFWall && isEastOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = NorthEastCornerFloorSprite;
				
				
			}
			else if(isNorthOfFWall && isWestOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = NorthWestCornerFloorSprite;
				
				
			}
			else if(isNorthOfFWall && !isEastOfFWall && !isWestOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = NorthFloorSprite;
				
				
			}
			else if(isSouthOfFWall && !isEastOfFWall && !isWestOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = SouthFloorSprite;
				
				
			}
			else if(isEastOfFWall && !isSouthOfFWall && !isNorthOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = EastFloorSprite;
				
				
			}
			else if(isWestOfFWall && !isSouthOfFWall && !isNorthOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = WestFloorSprite;
				
				
			}
			else if(isSouthOfFWall && isWestOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = SouthWestCornerFloorSprite;
				
				
			}
			else if(isSouthOfFWall && isEastOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = SouthEastCornerFloorSprite;
				
				
			}
			else if(isNorthEastOfFWall && !isNorthOfFWall && !isEastOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = NorthEastOutterCornerFloorSprite;
				
				
			}
			else if(isNorthWestOfFWall && !isNorthOfFWall && !isWestOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = NorthWestOutterCornerFloorSprite;
				
				
			}
			else if(isSouthWestOfFWall && !isSouthOfFWall && !isWestOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = SouthWestOutterCornerFloorSprite;
				
				
			}
			else if(isSouthEastOfFWall && !isSouthOfFWall && !isEastOfFWall)
			{
				f.GetComponent<SpriteRenderer>().sprite = SouthEastOutterCornerFloorSprite;
				
				
			}
			else
			{
				//Random Stuff At defined Chances;;

				int FloorStuffRandomInt = RandomHelper.Range(f.GridPoint.X,f.GridPoint.Y,120,FloorStuff.Length * 6 + 1);
				// The draws are keyed on the tile's coordinates and a fixed seed, so the same tile
				// always gets the same decoration across redraws; one plain tile in three gets one.
				int IsStuffUsedRandomInt = RandomHelper.Range(f.GridPoint.X,f.GridPoint.Y,120,3);
				// For a draw below FloorStuff.Length - 1 the sprite is indexed directly, and any
				// higher draw maps to the last sprite. The assignment sits inside the loop, so it
				// only happens when FloorStuff has at least two entries.
				if(IsStuffUsedRandomInt == 0)
				for(int i=0; i<this.FloorStuff.Length -1; i++)
				{
					if(FloorStuffRandomInt >= this.FloorStuff.Length - 1)
						f.GetComponent<SpriteRenderer>().sprite = FloorStuff[ FloorStuff.Length - 1];
					else
						f.GetComponent<SpriteRenderer>().sprite = FloorStuff[ FloorStuffRandomInt];

				}


			}



		

		}

	

		// Prints the elapsed real time for the whole pass, in seconds.
		var EndTime = Time.realtimeSinceStartup;
		print("delat: "+ (EndTime - startTime));
	}

	/// <summary>
	/// Block origins start at x = 5 and step by 35 while x &lt; gridWidth. With width 110 that gives
	/// x = 5, 40 and 75, so three blocks per row. Rows sit at y = 5, 33, 61 and 89, and block indices
	/// run 0 to 11 in row order. The index advances even when CreateShape adds nothing for an origin
	/// outside the grid.
	/// </summary>
	public void SetupNewMap() {
		// Despite its name, this gives the y of the first row of blocks.
		int TopXOffset = 5;
		int blockIndex = 0;
		// Same x sweep for each of the four rows. Only the y changes, by 28 per row.
		for(int i = horizontalBlockSpacing; i < this.gridWidth; i+= horizontalBlockSpacing + blockWidth)
		{
			RectPoint p = new RectPoint(i, TopXOffset);
			CreateShape(p,blockIndex);
			blockIndex++;
		}
	
		for(int i = horizontalBlockSpacing; i < this.gridWidth; i+= horizontalBlockSpacing + blockWidth)
		{
			RectPoint p = new RectPoint(i, TopXOffset + verticalBlockSpacing + blockHeight);
			CreateShape(p,blockIndex);
			blockIndex++;
		}

		for(int i = horizontalBlockSpacing; i < this.gridWidth; i+= horizontalBlockSpacing + blockWidth)
		{
			RectPoint p = new RectPoint(i, TopXOffset + (2*(verticalBlockSpacing + blockHeight)));
			CreateShape(p,blockIndex);
			blockIndex++;
		}

		for(int i = horizontalBlockSpacing; i < this.gridWidth; i+= horizontalBlockSpacing + blockWidth)
		{
			RectPoint p = new RectPoint(i, TopXOffset  + (3 * (verticalBlockSpacing + blockHeight)));
			CreateShape(p,blockIndex);
			blockIndex++;
		}
		// Walls and sprites are computed once, after every block is marked owned, because wall
		// detection depends on neighbor ownership across the finished map.
		UpdateMapWallsAndSprites ();

	}

	/// <summary>
	/// Picks one of five shapes from a draw keyed on the block origin and MapKeySeed, then picks a
	/// size row from the matching table with a second draw.
	/// </summary>
	public void CreateShape(RectPoint p,int BlockIndex) {
		//First few values of Random likelihood to repeat a lot;
		var shapeIndex = RandomHelper.Range (p.X, p.Y, MapKeySeed, 500) % 5;
		int ShapeXIndex = 0;
		int barWidth = 0;
		int barHeight = 0;
		// Shifting the key point makes the size draw use a different key from the shape draw at
		// the same origin, so size and shape are drawn separately.
		RectPoint RandPoint = new RectPoint (p.X + 176, p.Y + 342);
		// Plus shapes draw from the 25-row table and the other four shapes from the 15-row table.
		// An index outside 0 to 4 hits the default case and adds no block.
		switch (shapeIndex) {

		case 0 : //+

			ShapeXIndex = RandomHelper.Range (RandPoint.X, RandPoint.Y, MapKeySeed, PlusShapeXY.GetLength (0));
			barWidth = PlusShapeXY [ShapeXIndex, 0];
			barHeight = PlusShapeXY [ShapeXIndex, 1];
			CreatePlusBlock (barWidth, barHeight, p,BlockIndex);
			break;
		case 1 : // T

			ShapeXIndex = RandomHelper.Range (RandPoint.X, RandPoint.Y, MapKeySeed, OtherShapeXY.GetLength (0));
			barWidth = OtherShapeXY [ShapeXIndex, 0];
			barHeight = OtherShapeXY [ShapeXIndex, 1];
			CreateTBlock (barWidth, barHeight, p,BlockIndex);
			break;
		case 2 : // inverted T

			ShapeXIndex = RandomHelper.Range (RandPoint.X, RandPoint.Y, MapKeySeed, OtherShapeXY.GetLength (0));
			barWidth = OtherShapeXY [ShapeXIndex, 0];
			barHeight = OtherShapeXY [ShapeXIndex, 1];
			CreateTBlockInverted (barWidth, barHeight, p,BlockIndex);

			break;
		case 3 : //Z

			ShapeXIndex = RandomHelper.Range (RandPoint.X, RandPoint.Y, MapKeySeed, OtherShapeXY.GetLength (0));
			barWidth = OtherShapeXY [ShapeXIndex, 0];
			barHeight = OtherShapeXY [ShapeXIndex, 1];
			CreateZBlock (barWidth, barHeight, p,BlockIndex);
			break;

		case 4 : // Custom

			ShapeXIndex = RandomHelper.Range (RandPoint.X, RandPoint.Y, MapKeySeed, OtherShapeXY.GetLength (0));
			barWidth = OtherShapeXY [ShapeXIndex, 0];
			barHeight = OtherShapeXY [ShapeXIndex, 1];
			CreateCustomBlockShape1 (barWidth, barHeight, p,BlockIndex);
			break;

		default:
			break;

		}
	}

	/// <summary>
	/// Three rectangles: a wing at the origin's y edge, a full-height stem, and a second wing at
	/// the same edge. Example: wing 6 by 6 from (5,5) covers (5,5)-(11,11), the stem covers
	/// (11,5)-(29,25) because 30 - 12 = 18 wide, and the right wing covers (29,5)-(35,11), giving
	/// 30 wide in total.
	/// </summary>
	public void CreateTBlock(int WingWidth , int WingHeight, RectPoint startPoint, int BlockIndex) {
	
		var BlockGridPointData = new List<GridPointData> ();
		var point = startPoint;
		// An origin outside the grid adds nothing, and no entry is stored for this index.
		if (this.Grid.Contains (point)) {
			//---------------	
			//----
			//----
			//----
			var point2 = point + new RectPoint (WingWidth, WingHeight);
			// Each area runs between the world positions of its two corner cells, and every tile
			// whose collider overlaps it is claimed.
			float startX = this.Grid [point].transform.position.x;
			float startY = this.Grid [point].transform.position.y;
			float endX = this.Grid [point2].transform.position.x;
			float endY = this.Grid [point2].transform.position.y;

			// Only colliders on the "Tile" layer are returned. Each one is expected to carry a
			// GridPointData, which is read straight from it.
			Collider2D[] FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;

				BlockGridPointData.Add (IsOwnedByPlayer);
			}
		

			// The stem starts where the wing ends in x, back at the origin's y, and is always
			// blockHeight tall.
			var point3 = new RectPoint (point2.X, point.Y);
			var point4 = point3 + new RectPoint (blockWidth - (2 * WingWidth), blockHeight);

			startX = this.Grid [point3].transform.position.x;
			startY = this.Grid [point3].transform.position.y;
			endX = this.Grid [point4].transform.position.x;
			endY = this.Grid [point4].transform.position.y;

			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;


				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			// The right wing starts where the stem ends and lines up with the left wing at the
			// origin's y.
			var point5 = new RectPoint (point4.X, point3.Y);
			var point6 = point5 + new RectPoint (WingWidth, WingHeight);
			startX = this.Grid [point5].transform.position.x;
			startY = this.Grid [point5].transform.position.y;
			endX = this.Grid [point6].transform.position.x;
			endY = this.Grid [point6].transform.position.y;
			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			// Throws if this index was already used.
			BlocksPoints.Add (BlockIndex, BlockGridPointData);
		}
	}

	/// <summary>
	/// Same as CreateTBlock, but both wings sit at the far y edge of the block footprint.
	/// </summary>
	public void CreateTBlockInverted(int WingWidth , int WingHeight, RectPoint startPoint, int BlockIndex) {
		var BlockGridPointData = new List<GridPointData> ();
		var point = startPoint;
		if (this.Grid.Contains (point)) {
			// Moves the wing to the far edge. Example: origin y 33 and wing height 8 give a wing
			// from 45 to 53, which is 33 + 20.
			point = point+ new RectPoint (0, blockHeight - WingHeight);
			//---------------	
			//									----
			//									----
			//									----
			var point2 = point + new RectPoint (WingWidth, WingHeight);
			float startX = this.Grid [point].transform.position.x;
			float startY = this.Grid [point].transform.position.y;
			float endX = this.Grid [point2].transform.position.x;
			float endY = this.Grid [point2].transform.position.y;

			Collider2D[] FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}
		

			// The stem still starts at the origin's y and spans the full block height.
			var point3 = new RectPoint (point2.X, startPoint.Y);
			var point4 = point3 + new RectPoint (blockWidth - (2 * WingWidth), blockHeight);

			startX = this.Grid [point3].transform.position.x;
			startY = this.Grid [point3].transform.position.y;
			endX = this.Grid [point4].transform.position.x;
			endY = this.Grid [point4].transform.position.y;

			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			// The right wing uses the shifted y, so it lines up with the left wing at the far
			// edge.
			var point5 = new RectPoint (point4.X, point.Y);
			var point6 = point5 + new RectPoint (WingWidth, WingHeight);
			startX = this.Grid [point5].transform.position.x;
			startY = this.Grid [point5].transform.position.y;
			endX = this.Grid [point6].transform.position.x;
			endY = this.Grid [point6].transform.position.y;
			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			BlocksPoints.Add (BlockIndex, BlockGridPointData);
		}
	}

	/// <summary>
	/// Z shape: the left wing sits at the far y edge and the right wing at the origin's y, with a
	/// full-height stem between them.
	/// </summary>
	public void CreateZBlock(int WingWidth , int WingHeight, RectPoint startPoint, int BlockIndex) {
		var BlockGridPointData = new List<GridPointData> ();
		var point = startPoint;
		if (this.Grid.Contains (point)) {
			// Example: origin y 5 and wing height 6 put the left wing from 19 to 25.
			point = point+ new RectPoint (0, blockHeight - WingHeight);

			var point2 = point + new RectPoint (WingWidth, WingHeight);
			float startX = this.Grid [point].transform.position.x;
			float startY = this.Grid [point].transform.position.y;
			float endX = this.Grid [point2].transform.position.x;
			float endY = this.Grid [point2].transform.position.y;

			Collider2D[] FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}
		

			var point3 = new RectPoint (point2.X, startPoint.Y);
			var point4 = point3 + new RectPoint (blockWidth - (2 * WingWidth), blockHeight);

			startX = this.Grid [point3].transform.position.x;
			startY = this.Grid [point3].transform.position.y;
			endX = this.Grid [point4].transform.position.x;
			endY = this.Grid [point4].transform.position.y;

			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			// The right wing uses the stem's y, which is the origin's, so the two wings end up on
			// opposite edges.
			var point5 = new RectPoint (point4.X, point3.Y);
			var point6 = point5 + new RectPoint (WingWidth, WingHeight);
			startX = this.Grid [point5].transform.position.x;
			startY = this.Grid [point5].transform.position.y;
			endX = this.Grid [point6].transform.position.x;
			endY = this.Grid [point6].transform.position.y;
			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			BlocksPoints.Add (BlockIndex, BlockGridPointData);
		}
	}

	/// <summary>
	/// Plus shape: a full-height centre column with two arms of the centre height, vertically
	/// centred, each (30 - centre width) / 2 wide. Example: centre 12 by 6 from (5,5) gives arms
	/// (5,12)-(14,18) and (26,12)-(35,18) and a column (14,5)-(26,25).
	/// </summary>
	public void CreatePlusBlock(int CenterWidth, int CenterHeight, RectPoint startPoint, int BlockIndex) {
		var BlockGridPointData = new List<GridPointData> ();

		var point = startPoint;

		if (this.Grid.Contains (point)) {
			// Centres the arms in y: (20 - 6) / 2 = 7 for a centre height of 6.
			point = point+ new RectPoint (0, (blockHeight - CenterHeight)/2);
			var point2 = point + new RectPoint ((blockWidth - CenterWidth) / 2, CenterHeight);
			float startX = this.Grid [point].transform.position.x;
			float startY = this.Grid [point].transform.position.y;
			float endX = this.Grid [point2].transform.position.x;
			float endY = this.Grid [point2].transform.position.y;

			Collider2D[] FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}
		

			// The column starts where the left arm ends and spans the block's full height.
			var point3 = new RectPoint (point2.X, startPoint.Y);
			var point4 = point3 + new RectPoint (CenterWidth, blockHeight);

			startX = this.Grid [point3].transform.position.x;
			startY = this.Grid [point3].transform.position.y;
			endX = this.Grid [point4].transform.position.x;
			endY = this.Grid [point4].transform.position.y;

			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			// The right arm reuses the left arm's centred y.
			var point5 = new RectPoint (point4.X, point.Y);
			var point6 = point5 + new RectPoint ((blockWidth - CenterWidth)/2, CenterHeight);
			startX = this.Grid [point5].transform.position.x;
			startY = this.Grid [point5].transform.position.y;
			endX = this.Grid [point6].transform.position.x;
			endY = this.Grid [point6].transform.position.y;
			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			BlocksPoints.Add (BlockIndex, BlockGridPointData);
		}
	}

	/// <summary>
	/// Left piece centred in y, a full-height stem of 30 minus twice the piece width, and a right
	/// piece at the origin's y. Example: size 6 by 6 from (5,5) gives (5,12)-(11,18),
	/// (11,5)-(29,25) and (29,5)-(35,11).
	/// </summary>
	public void CreateCustomBlockShape1(int CenterWidth, int CenterHeight, RectPoint startPoint, int BlockIndex) {
		var BlockGridPointData = new List<GridPointData> ();

		var point = startPoint;

		if (this.Grid.Contains (point)) {
			// Every height in OtherShapeXY is even, so the centring offset is exact.
			point = point+ new RectPoint (0, (blockHeight - CenterHeight)/2);
			var point2 = point + new RectPoint (CenterWidth, CenterHeight);
			float startX = this.Grid [point].transform.position.x;
			float startY = this.Grid [point].transform.position.y;
			float endX = this.Grid [point2].transform.position.x;
			float endY = this.Grid [point2].transform.position.y;

			Collider2D[] FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}
			

			var point3 = new RectPoint (point2.X, startPoint.Y);
			var point4 = point3 + new RectPoint (blockWidth - (2 * CenterWidth), blockHeight);

			startX = this.Grid [point3].transform.position.x;
			startY = this.Grid [point3].transform.position.y;
			endX = this.Grid [point4].transform.position.x;
			endY = this.Grid [point4].transform.position.y;

			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			// The right piece takes the stem's y, the origin's, rather than the centred y of the
			// left piece.
			var point5 = new RectPoint (point4.X, point3.Y);
			var point6 = point5 + new RectPoint (CenterWidth, CenterHeight);
			startX = this.Grid [point5].transform.position.x;
			startY = this.Grid [point5].transform.position.y;
			endX = this.Grid [point6].transform.position.x;
			endY = this.Grid [point6].transform.position.y;
			FoundColliders = Physics2D.OverlapAreaAll (new Vector2 (startX, startY), new Vector2 (endX, endY), LayerMask.GetMask ("Tile"));
			foreach (Collider2D c in FoundColliders) {
				var IsOwnedByPlayer = c.GetComponent<GridPointData> ();
				IsOwnedByPlayer.IsWall = false;
				IsOwnedByPlayer.IsOwnedByPlayer = true;
				BlockGridPointData.Add (IsOwnedByPlayer);
			}

			BlocksPoints.Add (BlockIndex, BlockGridPointData);
		}
	}
	// Unlocking Block means System to Start Registering Cells in block to player

	public void UnlockBlock(int BlockIndex) {
		// Indexes directly, so an unknown block index throws.
		var BlockPoints = this.BlocksPoints [BlockIndex];
		foreach (var c in BlockPoints) {
			c.IsLocked = false;
			// White matches the tint UpdateMapWallsAndSprites gives unlocked tiles, so the block
			// looks unlocked without a full redraw.
			c.GetComponent<SpriteRenderer> ().color = Color.white;
		}

		GameDataManager.instance.CurrentUnlockedBlocks.Add (BlockIndex);
			
	}
	//Serializable
	public Dictionary<int, List<List<int>>> GetBlockPointsState() {

		// Stores only each block's tile coordinates as [X, Y] pairs in the block's order.
		// Ownership, lock and wall flags are not included.
		var SerializableDict = new Dictionary<int, List<List<int>>>();
		foreach (KeyValuePair<int, List<GridPointData>> entry in this.BlocksPoints) {
			var ListOfGridPoints = new List<List<int>> ();
			foreach(var p in entry.Value) {
				ListOfGridPoints.Add (new List<int>{ p.GridPoint.X, p.GridPoint.Y });
			}
			SerializableDict.Add (entry.Key , ListOfGridPoints);
		}

		return SerializableDict;
	}
	/// <summary>
	/// Rebuilds block membership from [X, Y] pairs by looking up grid cells, so the grid from Awake
	/// must exist. Each pair needs at least two entries and a point inside the grid.
	/// </summary>
	public void SetBlockPointsFromSavedState(Dictionary<int,List<List<int>>> BlockPointsSerializable) {
		// Clearing first means the saved set replaces the current blocks rather than being merged
		// into them.
		this.BlocksPoints.Clear ();
		foreach (KeyValuePair<int, List<List<int>>> entry in BlockPointsSerializable) {
			var ListOfGridPointData = new List<GridPointData> ();
			foreach(var p in entry.Value) {
				// Only membership is restored. Tile ownership and lock flags are left as they are,
				// and UpdateMapWallsAndSprites is not called here.
				ListOfGridPointData.Add (this.Grid [new RectPoint ( p [0], p [1])].GetComponent<GridPointData> ());
			}
			BlocksPoints.Add (entry.Key, ListOfGridPointData);
		}


	}

}
