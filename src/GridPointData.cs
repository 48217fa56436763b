/*
 * Unity component that holds one grid cell's state: whether it is occupied, the machinery placed
 * on it, and its connection, wall, ownership and lock flags. It also tints the cell's sprite for
 * highlighting and converts the cell to and from the serializable GridState. Awake resets the
 * flags, the placed entity and the wall position to their empty defaults. SaveState exports only
 * cells the player owns, and LoadState copies the saved flags back onto a cell.
 */
using UnityEngine;
using Gamelogic.Grids;
using System;

[System.Serializable]
public class GridState{
	public String Name;
	public int XIndex;
	public int YIndex;

	public bool isConnection;
	public bool ownedByPlayer;
	public bool isWall;
	public bool IsLocked;
	public WallPosition WallPositionInGrid;
}
public class GridPointData : MonoBehaviour {
	private bool isOccupied;
	private Machinery placedEntity;
	private bool isConnection;
	private RectPoint gridPoint;
	private bool isOwnedByPlayer;
	private bool isWall;
	[HideInInspector]
	public WallPosition WallPositionInGrid;
	public bool IsLocked;

	public Sprite floor;
	public Sprite floorB;

	// Use this for initialization
	void Start () 
	{
	}
	void Awake()
	{
		isOccupied = false;
		placedEntity = null;
		isOwnedByPlayer = false;
		isWall = false;
		WallPositionInGrid = WallPosition.None;
	}
	public RectPoint GridPoint {
		get { return gridPoint; }
		set { gridPoint = value; }
	}
	public Machinery PlacedEntity {
		get {return placedEntity;}
		set {placedEntity = value;}
	}
	public bool IsOccupied {
		get { return isOccupied; }
		set { isOccupied = value; }
	}

	public bool IsWall {
		get { return isWall; }
		set { isWall = value; }
	}

	public bool IsConnection {
		get{return isConnection;}
		set{isConnection = value;}
	}
	public bool IsOwnedByPlayer {
		get {return isOwnedByPlayer;}
		set {
			isOwnedByPlayer = value;
			if(value)
			{
			}
		}
	}

	public void Highlight()
	{
		// Cells the player owns are skipped, so highlighting never changes their sprite's
		// visibility or tint.
		if(IsOwnedByPlayer)return;
		GetComponent<SpriteRenderer>().enabled = true;
		GetComponent<SpriteRenderer>().color = new Color(0,255,0,0.5f);
	}

	public void UnHighLight()
	{
		if(IsOwnedByPlayer)return;
		GetComponent<SpriteRenderer>().enabled = false;
		GetComponent<SpriteRenderer>().color = Color.white;
	}

	public GridState SaveState()
	{
		// Returning null for cells the player does not own means callers must skip null entries
		// when they collect saved states.
		if(!isOwnedByPlayer)
			return null;
		GridState g = new GridState();

		g.isConnection = this.isConnection;
		g.ownedByPlayer = isOwnedByPlayer;
		g.isWall = this.isWall;
		g.IsLocked = this.IsLocked;
		g.WallPositionInGrid = this.WallPositionInGrid;
		g.Name = this.name;
		g.XIndex = this.GridPoint.X;
		g.YIndex = this.GridPoint.Y;

		return g;
	}
	/// <summary>
	/// Only the flags are restored. Name, XIndex and YIndex are not read back, so the GridPoint has
	/// to be set elsewhere.
	/// </summary>
	public void LoadState(GridState s)
	{
		IsConnection = s.isConnection;
		IsOwnedByPlayer = s.ownedByPlayer;
		isWall = s.isWall;
		IsLocked = s.IsLocked;
		// The wall position is copied only for walls. Other cells keep their current value, which
		// is None after Awake.
		if(s.isWall)
			WallPositionInGrid = s.WallPositionInGrid;
	}
}
