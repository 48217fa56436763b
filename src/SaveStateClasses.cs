using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gamelogic.Grids;
using System;
/// <summary>
/// Every state class must be [Serializable] and defined in this assembly, or SaveFileBinder rejects
/// it on load.
/// </summary>
[Serializable]
public class PlaceableEntityState
{
	/// <summary>
	/// Only the two ints are serialized. Each get builds a new RectPoint, so changing the returned
	/// value does not change the state.
	/// </summary>
	public RectPoint PositionInGrid
	{
		get
		{
			return (new RectPoint(XRectPoint,YRectPoint));
		}
		set
		{
			XRectPoint = value.X;
			YRectPoint = value.Y;
		}
	}
	int XRectPoint,YRectPoint;//These are representing position as a rect point assosiated with the grid

	public Direction EntityDirection;//To Orient the sprite on loading.
	public string ID;//ID of the placeable for creating new instance of it
	public string Name;//Name is not a real value that must be stored.

	public PlaceableEntityState()
	{
	}
}
[Serializable]
public class GameDataState
{
	public float PlayTime;
	//Just For Info, not used when load
	public int Money,ResearchPoints;
	public float CamOrthographicSize;//Zoom Level.Camera.main

	/// <summary>
	/// Only the three floats are serialized. Assign a whole Vector3 to change it, since each get
	/// returns a new copy.
	/// </summary>
	public Vector3 CamPosition
	{
		
		get
		{
			return (new Vector3(XCamPos,YCamPos,ZCamPos));
		}
		set
		{
			XCamPos = value.x;
			YCamPos = value.y;
			ZCamPos = value.z;
		}
	}
	float XCamPos,YCamPos,ZCamPos;//Camera Transform.Position



	public float TimeElapsedToNextDay;
	public int DayCount;

	//Depot
	public List<IDQuantityRecord> StoredEntities;//patricular trasfered items in the day for generating more random items and their fluctuations in depot

	public Dictionary<int,List<IDQuantityRecord>> ItemsDayTable;//lists of items and their quantities per day for the whole items in game
	public Dictionary<string,int> ItemResearchPoint;//items and there research points in game (if not already researched) after researching values will be 0
	//End of Depot

	public int CurrentSlotNumbers;
	public List<StorageSlot> GlobalInventoryContent;//global inventory content and quantities

	public int CurrentBlockPrice;//current grid block price
	//First index of the list is the index of the block, then is the x and y point saved.

	public List<int> CurrentUnlockedBlocks;

	public Dictionary<int,List<List<int>>> BlockPointsSerializable;//List of Block ponts to calim a new defined grid block, unlock more grids

	public Dictionary<string,bool> allResearchStates;

	//Data
	public float TimeScaleState;
}
/// <summary>
/// It adds no fields. On load it is caught by the PlaceableEntityState branch and handed to
/// Placeable.LoadPlaceable.
/// </summary>
[Serializable]
public class ConveyorState: PlaceableEntityState
{}
[Serializable]
public class ItemDataState
{
	public Vector3 Position
	{
		get
		{
			return (new Vector3(X,Y,Z));
		}
		set
		{
			X = value.x;
			Y = value.y;
			Z = value.z;
		}
	}
	float X,Y,Z;//Position

	public string ID;//Scripable Object ID

	public bool HasParent;//either orphan or not
	public RectPoint ParentPositionInGrid//if it is true then we move the item to the placeable on the start
	{
		get
		{
			return (new RectPoint(XRectPoint,YRectPoint));
		}
		set
		{
			XRectPoint = value.X;
			YRectPoint = value.Y;
		}
	}
	int XRectPoint,YRectPoint;
}
/// <summary>
/// Every MachineryState subclass goes through one load branch. It is handed to whichever machine
/// stands at the same grid position.
/// </summary>
[Serializable]
public class HandlerState : MachineryState
{
	public HandlerCoroutineState handlerState;
	public bool armFinishedRotating;//if arm has finished rotating to input or output after picking or throwing item
	public int handStateHash;//get and compare with left and right layer(0 or 1) of state machine on animator controlelr of arm
	public float handPlayTime;//The normalized time
	public bool AnimatorBool;//get animator bool of hand animation and set it back
}
[Serializable]
public class ImporterState: MachineryState
{
	public string supplyItem;
	public float timeLapsed;
}
[Serializable]
public class ExporterState: MachineryState
{
	public ExporterType type;
	public float timeLapsed;
}
/// <summary>
/// The position is the only key that ties a saved state to its machine, so two machines on one grid
/// point cannot be told apart.
/// </summary>
[Serializable]
public class MachineryState
{
	public RectPoint PositionInGrid
	{
		get
		{
			return (new RectPoint(XRectPoint,YRectPoint));
		}
		set
		{
			XRectPoint = value.X;
			YRectPoint = value.Y;
		}
	}
	int XRectPoint,YRectPoint;
}

[Serializable]
public class TeleporterState : MachineryState
{
	public TeleporterType teleType;

	public Queue<string> TeleporterItemQueue;
}
[Serializable]
public class ProductionMachineState: MachineryState
{

	public List<StorageSlot> InputSlots;//Item and number in stack
	public StorageSlot OutputSlot;
	public string ProductionItem;
	public int ProductionCounter;


	//Production Machine
	public float progress;
	public float timeLapsed;
}

[Serializable]
public class LoansState
{
	public List<Loan> loans;
}

[Serializable]
public class RecycleMachineState: MachineryState
{

	public StorageSlot InputSlot,OutputSlot;
	public float progress;
	public float timeLapsed;
	public int ProductionCounter;

	public string RecycledItem;
}

[Serializable]
public class ResearchLabState: MachineryState
{
	public string CurrentResearchItem;

	public float timeLapsed;//Considering Research Time Game time, not total time
	public float progress;//How much is it researched?
}
[Serializable]
public class ObjectiveState
{
	public ItemObjective[] itemsObjectives;

	public ItemObjective activeItemObjective;

	public int currentActiveItemObjectiveIndex;
}
