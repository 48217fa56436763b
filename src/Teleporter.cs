/*
 * Moves items between teleporters over the map grid. A sender accepts one item from handlers when
 * a receiver is in range. Each frame it passes the head of its queue to the nearest receiver
 * within TeleporterRadius that has an empty queue. A receiver never asks for items but offers its
 * queued item to handlers, which remove it with the leave call. The grid points in range are
 * computed once and cached, and they are tinted while the pointer hovers over a placed sender.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Teleporter : Machinery {

	private Teleporter RecieverTeleporter;

	private Queue<string> TeleporterItemQueue;

	public TeleporterType teleType;

	public int TeleporterRadius = 10;

	List<GridPointData> SearchPoints;

	protected override void AwakeInit ()
	{
		base.AwakeInit ();
		TeleporterItemQueue = new Queue<string>();
		RecieverTeleporter = null;
		canAcceptContent = true;
	}

	private void Update()
	{
		if(MyPlaceable.IsPlaced && teleType == TeleporterType.Sender)
		{
			Teleport();
		}
	}

	private void Teleport()
	{
		// The receiver is searched again every frame, so a receiver placed or emptied later is
		// picked up on the next frame.
		RecieverTeleporter = SearchForReciever ();


		if(RecieverTeleporter == null)
		{
			return;
		}

		if (RecieverTeleporter != null && RecieverTeleporter.CanReceive () && TeleporterItemQueue.Count > 0) 
		{
			RecieverTeleporter.addItemToQueue(TeleporterItemQueue.Dequeue());
		}
	}

	private Teleporter SearchForReciever()
	{			
		List<Teleporter> TeleporterList = new List<Teleporter>();

		foreach(GridPointData point in GetSearchPoints())
		{
			if(point.PlacedEntity is Teleporter)
			{
				Teleporter theTeleporter = (Teleporter)point.PlacedEntity;
				if(theTeleporter.teleType == TeleporterType.Reciever)
				{
					TeleporterList.Add(theTeleporter);
				}
			}
		}
		
		int minDistance = int.MaxValue;
		
		Teleporter closestTeleporter = null;
		
		//find closest reciever
		foreach (Teleporter tel in TeleporterList) 
		{					
			// Distance is measured between the first occupied grid point of each entity. Busy
			// receivers are skipped, and the strict comparison keeps the first receiver found on a
			// tie. So with a busy receiver at distance 3 and a free one at 5, the one at 5 is
			// chosen.
			int distance = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.DistanceFrom(tel.MyPlaceable.pointsOccubiedByEntity[0].GridPoint);
			
			if( minDistance > distance && tel.CanReceive() )
			{
				minDistance = distance;
				closestTeleporter = tel;
			}
		}
		
		return closestTeleporter;
	}

	public bool CanReceive()
	{
		if(teleType == TeleporterType.Sender)
		{
			return false;
		}

		// A receiver holds at most one pending item, which keeps transfers to one item at a time.
		if(TeleporterItemQueue.Count > 0)
		{
			return false;
		}

		return true;
	}

	public void addItemToQueue(string itemID)
	{
		TeleporterItemQueue.Enqueue(itemID);
	}

	private List<string> GetAcceptedItem()
	{
		AcceptedItems.Clear ();

		if(teleType == TeleporterType.Reciever)
		{
			return AcceptedItems;
		}
		
		// A sender takes a new item only when its queue is empty and some receiver in range can
		// take it.
		if (SearchForReciever() != null && TeleporterItemQueue.Count <= 0)
		{
			AcceptedItems.Add("Any");
		}
		
		return AcceptedItems;
	}

	private void OnMouseEnter()
	{
		if (!MyPlaceable.IsPlaced) {
			return;
		}

		if(teleType != TeleporterType.Sender)
		{
			return;
		}

		foreach(GridPointData point in GetSearchPoints())
		{
			point.GetComponent<SpriteRenderer>().color = new Color(0f,255f,0f, 0.5f);
		}

		print("over over");
	}

	private void OnMouseExit()
	{
		if (!MyPlaceable.IsPlaced) {
			return;
		}

		foreach(GridPointData point in GetSearchPoints())
		{
			point.GetComponent<SpriteRenderer>().color = Color.white;
		}

		print("over over");
	}

	private void OnDestroy()
	{
		if(!MyPlaceable.IsPlaced)
			return;
		
		foreach(GridPointData point in GetSearchPoints())
		{
			if(point!= null)
				point.GetComponent<SpriteRenderer>().color = Color.white;
		}
	}

	public override ItemData HandlerAskForItem ()
	{
		if(teleType == TeleporterType.Sender)
			return null;

		if (TeleporterItemQueue.Count > 0)
		{
			// ToList()[0] reads the head of the queue without removing it.
			return ItemDB.instance.getItemByID(TeleporterItemQueue.ToList()[0]);
		}
		
		return null;
	}
	
	public override ItemData HandlerAskForItem (List<string> destinationNeeds)
	{
		if(teleType == TeleporterType.Sender)
			return null;

		if (destinationNeeds.Contains ("Any")) {
			
			if (TeleporterItemQueue.Count > 0)
			{
				return ItemDB.instance.getItemByID(TeleporterItemQueue.ToList()[0]);
			}
		}
		else
		{
			foreach (string need in destinationNeeds) {
				
				// Returns the needed item if it is anywhere in the queue.
				if (TeleporterItemQueue.Contains (need))
				{
					return ItemDB.instance.getItemByID(need);
				}
			}
		}
		return null;
	}
	
	public override void HandlerWillLeaveWithItem ()
	{
		if (TeleporterItemQueue.Count > 0)
		{
			TeleporterItemQueue.Dequeue ();
		}
	}
	
	public override void HandlerDidArriveWithItem (ItemData item, Vector3 deliveryPosition, Machinery hndlr)
	{
		addItemToQueue (item.ID.ToString());
	}
	
	public override List<string> HandlerWantToKnowMyNeeds ()
	{
		return GetAcceptedItem ();
	}

	public override MachineryState SaveState()
	{
		TeleporterState s = new TeleporterState ();

		s.PositionInGrid = GetComponent<Placeable>().PositionInGrid;

		s.teleType = this.teleType;

		s.TeleporterItemQueue = TeleporterItemQueue;

		return s;
	}
	
	public override void LoadState(MachineryState s)
	{
		TeleporterState ts = (TeleporterState)s;
		this.teleType = ts.teleType;
		this.TeleporterItemQueue = ts.TeleporterItemQueue;
	}

	List<GridPointData> GetSearchPoints()
	{
		if(SearchPoints == null)
		{
			// Built on first use from the entity's first occupied point and not recomputed
			// afterwards.
			SearchPoints = GameMapManager_2d.instance.AllGridPointData.FindAll (point => point.GridPoint.DistanceFrom(MyPlaceable.pointsOccubiedByEntity[0].GridPoint)<=TeleporterRadius).ToList();
		}

		return SearchPoints;
	}
}
