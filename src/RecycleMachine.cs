/*
 * Turns scrap into random special items. A handler delivers one Scrap unit into the input slot.
 * Once the machine is placed, Update counts time until the current special item's craft time is
 * reached. It then writes that item's CraftQuantity into the output slot, consumes one input unit
 * and rolls a new special item. Handlers take the output one unit at a time through the ask and
 * leave calls, and the timer runs only while the output is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecycleMachine : Machinery {

	StorageSlot InputSlot;
	StorageSlot OutputSlot;

	float progress;
	float timeLapsed;

	int ProductionCounter;

	Animator machAnim;

	ItemData RecycledItem;
	
	protected override void AwakeInit ()
	{
		base.AwakeInit ();
		Speed = 1f;
		OutputSlot = new StorageSlot ();
		InputSlot = new StorageSlot ();
		canAcceptContent = false;
		timeLapsed = 0;
		RecycledItem = GetNewRecycledItem ();

		machAnim = GetComponentInChildren<Animator>();
	}
	
	/// <summary>
	/// Picks uniformly among Special items, since the int overload of Random.Range excludes its
	/// upper bound. At least one Special item must exist or the index is out of range.
	/// </summary>
	private ItemData GetNewRecycledItem()
	{
		List<ItemData> SpecialItems = ItemDB.instance.getItemsOfType (ItemType.Special);
		
		return SpecialItems [Random.Range(0,SpecialItems.Count)];
	}

	private void Update()
	{
		if(MyPlaceable.IsPlaced)
		{
			canAcceptContent = true;

			if(CanProduce() && OutputSlot.ItemQuantity == 0)
			{
				if(machAnim != null)
				{
					machAnim.SetBool("Working",true);
				}
				// With Speed 1 and a CraftTime of 4 the threshold is 4 seconds. The check runs
				// before this frame's time is added.
				if(timeLapsed>((1f/Speed)*RecycledItem.CraftTime))
				{
					OutputSlot.ItemID = RecycledItem.ID;
					OutputSlot.ItemQuantity += RecycledItem.CraftQuantity;
					InputSlot.ItemQuantity--;
					ProductionCounter++;
					RecycledItem = GetNewRecycledItem();
					if(machAnim != null)
					{
						machAnim.SetBool("Working",false);
					}
					ProcessDone();
					progress = 0;
					timeLapsed = 0f;
				}
				// The output was just filled on completion, so this skips adding time until
				// handlers empty it.
				if(OutputSlot.ItemQuantity == 0)
				{
					timeLapsed+= Time.deltaTime;
					progress =(timeLapsed/((1f/Speed)*RecycledItem.CraftTime))*100;
				}
			}
		}
	}

	private bool CanProduce()
	{
		if (InputSlot.ItemQuantity <= 0)
		{
			return false;
		}
		return true;
	}

	private List<string> GetAcceptedItem()
	{
		// Scrap is requested only while both slots are empty.
		AcceptedItems.Clear ();
		if (InputSlot.ItemQuantity <= 0 )
		{
			if(OutputSlot.ItemQuantity <= 0)
			AcceptedItems.Add (ItemDB.instance.getScrapItem ().ID);
		}
		return AcceptedItems;
	}

	public int addContent(string itemID, int quantity)
	{
		int ItemsNotAdded = 0;

		while(quantity > 0)
		{
			int LastQuantity = quantity;
	
			// Each unit overwrites the input slot's ID, so the slot holds a count under whatever
			// ID arrived last.
			InputSlot.ItemID = itemID;
			InputSlot.ItemQuantity ++;
			quantity --;

			if(LastQuantity == quantity)
			{
				quantity--;
				ItemsNotAdded ++;
			}
		}

		return ItemsNotAdded;
	}


	public override ItemData HandlerAskForItem ()
	{
		if (OutputSlot.ItemQuantity > 0) 
		{
			return ItemDB.instance.getItemByID(OutputSlot.ItemID);
		}
		return null;
	}

	public override ItemData HandlerAskForItem (List<string> destinationNeeds)
	{
		// Any is a wildcard need. Otherwise the output is offered only if its ID is among the
		// named needs.
		if (destinationNeeds.Contains ("Any")) {
			
			if (OutputSlot.ItemQuantity > 0)
			{
				return ItemDB.instance.getItemByID(OutputSlot.ItemID);
			}
		}
		else
		{
			foreach (string need in destinationNeeds) {
				
				if (OutputSlot.ItemID == need)
				{
					if (OutputSlot.ItemQuantity > 0){
						return ItemDB.instance.getItemByID(OutputSlot.ItemID);
					}
				}
			}
		}
		return null;
	}

	public override void HandlerWillLeaveWithItem ()
	{
		if (OutputSlot.ItemQuantity >0)
		{

			OutputSlot.ItemQuantity --;
		}
	}

	public override void HandlerDidArriveWithItem (ItemData item, Vector3 deliveryPosition, Machinery hndlr)
	{
		addContent (item.ID.ToString(), 1);
	}

	public override List<string> HandlerWantToKnowMyNeeds ()
	{
		return GetAcceptedItem ();
	}
	
	public override MachineryState SaveState()
	{
		RecycleMachineState s = new RecycleMachineState ();
		s.PositionInGrid = this.GetComponent<Placeable> ().PositionInGrid;
		s.InputSlot = InputSlot;
		s.ProductionCounter = ProductionCounter;

		s.OutputSlot = OutputSlot;
		if (RecycledItem != null) 
		{
			s.RecycledItem = RecycledItem.ID;
		}	
		else
		{
			s.RecycledItem = string.Empty;
		}

		s.progress = progress;
		s.timeLapsed = timeLapsed;

		return s;
	}
	
	public override void LoadState(MachineryState s)
	{
		RecycleMachineState rs = (RecycleMachineState)s;
		InputSlot = rs.InputSlot;
		OutputSlot = rs.OutputSlot;
		
		// An empty string means there is no current recycled item.
		if(rs.RecycledItem != string.Empty)
		{
			RecycledItem = ItemDB.instance.getItemByID(rs.RecycledItem);
		}
		else
		{
			RecycledItem = null;
		}
		
		ProductionCounter = rs.ProductionCounter;
		progress = rs.progress;
		timeLapsed = rs.timeLapsed;
	}
}
