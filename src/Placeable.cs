/*
 * Positions a building entity on the tile grid, tracks which tiles it covers, and handles its
 * selection, removal, saving and loading. PlaceEntity snaps the object to a grid tile, finds the
 * covered tiles with a 2D physics overlap on the Tile layer, marks them occupied and records them
 * in pointsOccubiedByEntity; OnDestroy later frees them. The EntityDirection setter switches
 * sprites or rotation and swaps the collider's width and height for east and west. Direction must
 * therefore be set before PlaceEntity, or the overlap covers the wrong tiles. A left-click selects
 * a placed entity through the shared EntityUIManager, and a right-click removes it and adds one to
 * the stored quantity for its ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Gamelogic;
using Gamelogic.Grids;

public class Placeable : MonoBehaviour {

	public string ID;
	public string Name;
	/// <summary>
	/// Backing field for EntityDirection. It keeps its default when RotationMode is NoRotation or
	/// AutoRotate, because the setter returns early for those modes.
	/// </summary>
	private Direction entityDirection;
	public EntityUIManager EntityUI;
	[HideInInspector]
	public bool IsPlaced;

	/// <summary>
	/// Tiles this entity covers. PlaceEntity fills the list and OnDestroy releases it. Entry 0
	/// drives the AutoRotate sprite choice and is the start tile in findPath.
	/// </summary>
	public List<GridPointData> pointsOccubiedByEntity ;

	public GameMapManager_2d MapGridRoot;
	public int Price;
	public MachineSpriteRotationMode RotationMode;
	public RectPoint PositionInGrid;

	public Sprite Icon;
	public string Description;
	public bool isWallPlacebale;
	/// <summary>
	/// Collider size read in Awake. It is used as the north/south size, with the two values swapped
	/// for east and west.
	/// </summary>
	private float DefaultColliderWidth;
	private float DefaultColliderHeight;
	public Direction EntityDirection {
		get {
			return entityDirection;
		}
		set {
			// These two modes ignore direction. AutoRotate picks its sprite from the wall position
			// in PlaceEntity instead.
			if(RotationMode == MachineSpriteRotationMode.NoRotation || RotationMode == MachineSpriteRotationMode.AutoRotate)
				return;
			
			this.entityDirection = value ;
			BoxCollider2D collider = GetComponent<BoxCollider2D> ();

			if(entityDirection == Direction.North)
			{

				if(RotationMode == MachineSpriteRotationMode.SimpleRotation)
				{
					this.GetComponentInChildren<SpriteRenderer> ().transform.rotation = Quaternion.Euler (new Vector3(0,0,0));
				}
				if(RotationMode == MachineSpriteRotationMode.SpriteSelection)
				{
					transform.Find("Sprite_North").gameObject.SetActive(true);
					transform.Find("Sprite_South").gameObject.SetActive(false);
					transform.Find("Sprite_East").gameObject.SetActive(false);
					transform.Find("Sprite_West").gameObject.SetActive(false);
				}
				if(RotationMode == MachineSpriteRotationMode.HorizontalVerticalMode)
				{
					transform.Find("Sprite_Horizontal").gameObject.SetActive(true);
					transform.Find("Sprite_Vertical").gameObject.SetActive(false);
				}
				// A square collider needs no resizing, so only a non-square one is set back to its
				// unrotated size here. Example: a 2 by 1 collider stays 2 wide for North and
				// South, and becomes 1 wide and 2 tall for East or West.
				if(DefaultColliderWidth != DefaultColliderHeight)
				{
					collider.size = new Vector2(DefaultColliderWidth , DefaultColliderHeight );
				}
			}
			else if(entityDirection == Direction.South)
			{
				if(RotationMode == MachineSpriteRotationMode.SimpleRotation)
				{
					this.GetComponentInChildren<SpriteRenderer> ().transform.rotation = Quaternion.Euler (new Vector3(0,0,180));
				}
				if(RotationMode == MachineSpriteRotationMode.SpriteSelection)
				{
					transform.Find("Sprite_North").gameObject.SetActive(false);
					transform.Find("Sprite_South").gameObject.SetActive(true);
					transform.Find("Sprite_East").gameObject.SetActive(false);
					transform.Find("Sprite_West").gameObject.SetActive(false);
				}
				if(RotationMode == MachineSpriteRotationMode.HorizontalVerticalMode)
				{
					transform.Find("Sprite_Horizontal").gameObject.SetActive(true);
					transform.Find("Sprite_Vertical").gameObject.SetActive(false);
				}
				if(DefaultColliderWidth != DefaultColliderHeight)
				{
					collider.size = new Vector2(DefaultColliderWidth , DefaultColliderHeight );
				}
			}
			else if(entityDirection == Direction.East)
			{
				if(RotationMode == MachineSpriteRotationMode.SimpleRotation)
				{
					// East turns the sprite 90 degrees clockwise, West turns it 90 degrees
					// counter-clockwise, and South turns it 180.
					this.GetComponentInChildren<SpriteRenderer> ().transform.rotation = Quaternion.Euler (new Vector3(0,0,-90));
				}
				if(RotationMode == MachineSpriteRotationMode.SpriteSelection)
				{
					transform.Find("Sprite_North").gameObject.SetActive(false);
					transform.Find("Sprite_South").gameObject.SetActive(false);
					transform.Find("Sprite_East").gameObject.SetActive(true);
					transform.Find("Sprite_West").gameObject.SetActive(false);
				}
				if(RotationMode == MachineSpriteRotationMode.HorizontalVerticalMode)
				{
					// HorizontalVerticalMode treats north and south as horizontal and east and
					// west as vertical. ProductionMachine picks its animator by the same rule.
					transform.Find("Sprite_Horizontal").gameObject.SetActive(false);
					transform.Find("Sprite_Vertical").gameObject.SetActive(true);
				}
				if(DefaultColliderWidth != DefaultColliderHeight)
				{
					collider.size = new Vector2(DefaultColliderHeight , DefaultColliderWidth );
				}
			}
			else if(entityDirection == Direction.West)
			{
				if(RotationMode == MachineSpriteRotationMode.SimpleRotation)
				{
					this.GetComponentInChildren<SpriteRenderer> ().transform.rotation = Quaternion.Euler (new Vector3(0,0,90));
				}
				if(RotationMode == MachineSpriteRotationMode.SpriteSelection)
				{
					transform.Find("Sprite_North").gameObject.SetActive(false);
					transform.Find("Sprite_South").gameObject.SetActive(false);
					transform.Find("Sprite_East").gameObject.SetActive(false);
					transform.Find("Sprite_West").gameObject.SetActive(true);
				}
				if(RotationMode == MachineSpriteRotationMode.HorizontalVerticalMode)
				{
					transform.Find("Sprite_Horizontal").gameObject.SetActive(false);
					transform.Find("Sprite_Vertical").gameObject.SetActive(true);
				}
				if(DefaultColliderWidth != DefaultColliderHeight)
				{
					collider.size = new Vector2(DefaultColliderHeight , DefaultColliderWidth );
				}



			}
		}
	}

	void Awake()
	{
		MapGridRoot = GameMapManager_2d.instance;
		// This runs before the default collider size is read. Both defaults are still zero at this
		// point, so they compare equal and the setter leaves the collider untouched.
		EntityDirection = Direction.North;
		BoxCollider2D collider = GetComponent<BoxCollider2D> ();
		DefaultColliderWidth = collider.size.x;
		DefaultColliderHeight = collider.size.y;
		IsPlaced = false;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnMouseUpAsButton() {
		// Clicks are ignored before placement, while the pointer is over a UI element, and while
		// build mode is on.
		if(!IsPlaced || EventSystem.current.IsPointerOverGameObject() || GUIManager2d.instance.EntityBuildingMode)
			return ;


		// Only one entity is highlighted at a time: the previous selection is reset to white
		// before this one becomes current.
		if(EntityUIManager.instance.currentEntity != null )
		{
			EntityUIManager.instance.currentEntity.Unhighlight ();
		}

		EntityUIManager.instance.showPanel ( this);
		Highlight ();
		print("selected" + name);
	}
	public void Highlight()
	{
		this.GetComponentInChildren<SpriteRenderer> ().color = Color.grey;
	}
	public void Unhighlight()
	{
		this.GetComponentInChildren<SpriteRenderer> ().color = Color.white;
	}





	public void PlaceEntity( RectPoint positionInGrid)
	{
		// Positions outside the grid are ignored, and the entity stays unplaced.
		if(MapGridRoot.Grid.Contains(positionInGrid))
		{

			PositionInGrid = positionInGrid;
			float x ;
			// An even-sized footprint has its centre on a tile edge, so it is shifted by half a
			// tile. Example: a 2-wide collider on the tile at x = 3 lands at x = 3.5 and spans two
			// tiles, while a 3-wide one stays at x = 3.
			if(GetComponent<BoxCollider2D>().size.x % 2 ==0)
			{
				x = MapGridRoot.Grid[positionInGrid].transform.position.x +.5f;
			}
			else
			{
				x = MapGridRoot.Grid[positionInGrid].transform.position.x;
			}


			float y ;
			if(GetComponent<BoxCollider2D>().size.y % 2 ==0)
			{
				y= MapGridRoot.Grid[positionInGrid].transform.position.y + 0.5f;		
			}
			else
			{
					y= MapGridRoot.Grid[positionInGrid].transform.position.y ;		

			}
			transform.position = new Vector3 (x,y, -0.1f);



			//find all the points this entity is occupying

			Collider2D[] pointsCollisions = Physics2D.OverlapAreaAll(GetComponent<BoxCollider2D>().bounds.min,
				GetComponent<BoxCollider2D>().bounds.max, 
				LayerMask.GetMask("Tile"));
			// Every Tile-layer collider that overlaps the entity's bounds becomes an occupied
			// point owned by its Machinery component. The list is appended to, not reset first.
			foreach(Collider2D hit in pointsCollisions)
			{
				hit.gameObject.GetComponentInChildren<GridPointData>().IsOccupied = true;
				hit.gameObject.GetComponentInChildren<GridPointData>().PlacedEntity = GetComponent<Machinery>();
				pointsOccubiedByEntity.Add( hit.gameObject.GetComponentInChildren<GridPointData> ());
			}


			if(RotationMode == MachineSpriteRotationMode.AutoRotate)
			{
				// AutoRotate picks the sprite from the wall position of the first covered tile.
				// Any other wall value leaves the sprites as they were.
				if(pointsOccubiedByEntity[0].WallPositionInGrid == WallPosition.North)
				{
					transform.Find("Sprite_North").gameObject.SetActive(true);
					transform.Find("Sprite_South").gameObject.SetActive(false);
					transform.Find("Sprite_East").gameObject.SetActive(false);
					transform.Find("Sprite_West").gameObject.SetActive(false);
				}
				else if(pointsOccubiedByEntity[0].WallPositionInGrid == WallPosition.South)
				{
					transform.Find("Sprite_North").gameObject.SetActive(false);
					transform.Find("Sprite_South").gameObject.SetActive(true);
					transform.Find("Sprite_East").gameObject.SetActive(false);
					transform.Find("Sprite_West").gameObject.SetActive(false);
				}
				else if(pointsOccubiedByEntity[0].WallPositionInGrid == WallPosition.East)
				{
					transform.Find("Sprite_North").gameObject.SetActive(false);
					transform.Find("Sprite_South").gameObject.SetActive(false);
					transform.Find("Sprite_East").gameObject.SetActive(true);
					transform.Find("Sprite_West").gameObject.SetActive(false);
				}
				else if(pointsOccubiedByEntity[0].WallPositionInGrid == WallPosition.West)
				{
					transform.Find("Sprite_North").gameObject.SetActive(false);
					transform.Find("Sprite_South").gameObject.SetActive(false);
					transform.Find("Sprite_East").gameObject.SetActive(false);
					transform.Find("Sprite_West").gameObject.SetActive(true);
				}
			}

			SpriteRenderer[] renderer = GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer rend in renderer)
			{
				// Active conveyor sprites get order -1000, so they draw beneath other entities.
				// Other active sprites sort by row: y = 3.5 gives -3 and y = -2 gives 2, so
				// entities lower on screen draw over those above them.
				if(rend.gameObject.activeSelf && GetComponent<Machinery>() is Conveyor )
				{
					rend.sortingOrder = -1000;
				}
				else if(rend.gameObject.activeSelf )
				{
					rend.sortingOrder = -Mathf.FloorToInt(transform.position.y);
				}

			}


			//Synch conveyor
			if(GetComponent<Machinery>() is Conveyor)
			{
				Animator beltAnimator = null;
				Animator myAnimator = GetComponentInChildren<Animator>();
				Conveyor[] otherConveyors = FindObjectsOfType<Conveyor>();

				// The array includes this conveyor, so at least one other belt is needed. The
				// current state and normalized time of each different belt is played on this
				// animator in turn, so the last belt visited sets the phase.
				if(otherConveyors.Length > 1 )
				{
					foreach(Conveyor belt in otherConveyors)
					{
						beltAnimator = belt.GetComponentInChildren<Animator>();
						if(myAnimator != beltAnimator )
						{
							myAnimator.Play(beltAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash , 0 , beltAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
						}
					}
				}
			}


			// Set only after the tiles, sprites and sorting are done. Click handling and
			// MachineUpdate both check this flag.
			IsPlaced=true;
			UIAudioManager.instance.PlayEntityPlacementClip();

			GetNeighborsPoints();
		}
	}
	public Direction getOppositeDirection()
	{
		switch(EntityDirection)
		{
		case Direction.North:
			return Direction.South ;
		case Direction.South:
			return Direction.North ;
		case Direction.East:
			return Direction.West;
		case Direction.West:
			return Direction.East ;
		// Any other value is treated like North and returns South.
		default:
			return Direction.South;
		}
	}

	public List<RectPoint> GetNeighborsPoints()
	{
		// Collects the grid neighbours of each covered tile, filtered by comparing the neighbour
		// tile's PlacedEntity with this component. A tile that borders two covered tiles is added
		// once for each.
		List<RectPoint> neighborsnPoints = new List<RectPoint>();

		foreach(GridPointData point in pointsOccubiedByEntity)
		{
			foreach(RectPoint neighbor in MapGridRoot.Grid.GetAllNeighbors (point.GridPoint) )
			{
				if(MapGridRoot.Grid[neighbor].GetComponent<GridPointData>().PlacedEntity != this)
				{
					neighborsnPoints.Add(neighbor);
				}
			}

		}


		return neighborsnPoints;
	}




	public void OnMouseOver() {


		if(!IsPlaced || EventSystem.current.IsPointerOverGameObject() || GUIManager2d.instance.EntityBuildingMode)
			return;


		// A right-click removes the entity. A storage that still holds items asks for confirmation
		// first; anything else is removed at once.
		if(Input.GetMouseButtonDown(1) )
		{

			if(GetComponent<Machinery>() is Storage)
			{
				Storage st = (Storage)GetComponent<Machinery>();
				if(st.HasContent()){
					ConfirmationManager.instance.txtTitle.text = "Storage Content Warning";
					ConfirmationManager.instance.txtMSG.text = "Are you sure to discard the content of this storage?" ;
					// Old listeners are cleared before adding the new one, so repeated
					// right-clicks leave a single Yes handler. That handler also clears itself and
					// hides the dialog after removal.
					ConfirmationManager.instance.btnYES.onClick.RemoveAllListeners();
					ConfirmationManager.instance.gameObject.SetActive(true );
					
					ConfirmationManager.instance.btnYES.onClick.AddListener(delegate{

						DestroyAndStore();
						
						
						ConfirmationManager.instance.btnYES.onClick.RemoveAllListeners();
						ConfirmationManager.instance.gameObject.SetActive(false );
						
						
						
					});
				}else {
					DestroyAndStore();
				}
			}
			else{

				DestroyAndStore();

			}


		}
	}

	void DestroyAndStore(){
		// One unit goes back to the stored stock entry that matches this ID. Unity defers Destroy
		// to the end of the frame, so the sound call after it still runs, and OnDestroy then frees
		// the tiles.
		GameDataManager.instance.StoredEntities.Find(r=> r.ItemID == ID ).Quantity ++ ;
		Destroy(gameObject);
		UIAudioManager.instance.PlayEntityRemovedClip();

	}
	
	void OnDestroy()
	{
		// Frees every covered tile so that other entities can be placed there.
		foreach(GridPointData point in pointsOccubiedByEntity)
		{
			point.IsOccupied = false;
			point.PlacedEntity = null ;
		}
		
		// If this entity is the one shown in the selection panel, the panel is cleared and hidden
		// so it does not keep the destroyed object.
		if(EntityUIManager.instance!=null && EntityUIManager.instance.currentEntity == this)
		{
			EntityUIManager.instance.currentEntity = null ;
			EntityUIManager.instance.gameObject.SetActive (false);
		}
		
	}


	
	/// <summary>
	/// Only identity, name, direction and grid position are stored. LoadPlaceable rebuilds the
	/// covered tiles and sprites from them.
	/// </summary>
	public PlaceableEntityState SaveState()
	{
		PlaceableEntityState state = new PlaceableEntityState();
		state.ID = this.ID;
		state.Name = this.Name;
		state.EntityDirection = this.EntityDirection;
		state.PositionInGrid = this.PositionInGrid;

		return state;
		
	}

	
	public static void LoadPlaceable(PlaceableEntityState s)
	{
		// Spawn new instance
		var entityInstance = EntityDB.instance.getNewEntityInstance(s.ID);
		var placeable = entityInstance.GetComponent<Placeable>();

		// Direction is set before placement because it resizes the collider, and the overlap in
		// PlaceEntity uses those bounds to choose the covered tiles.
		placeable.EntityDirection = s.EntityDirection;

		placeable.PlaceEntity(s.PositionInGrid);
	} 

	/// <summary>
	/// Finds the path from the first occupied point to a fixed point of the map
	/// </summary>
	protected void findPath()
	{
		// Runs an A* search from the first covered tile to the tile at a fixed world position. The
		// search passes only through tiles marked IsConnection, uses grid distance as the
		// heuristic, and costs 1 per step.
		RectPoint gridBelt = MapGridRoot.Map[pointsOccubiedByEntity[0].transform.position];
		RectPoint gridStorage = MapGridRoot.Map[new Vector3(-7,-7,0) ];
		
		var path = Algorithms.AStar(MapGridRoot.Grid, gridBelt, gridStorage,
		                         (p, q) => p.DistanceFrom(q), c => c.GetComponentInChildren<GridPointData>().IsConnection, (p, q) => 1);
		
	}
	
}
