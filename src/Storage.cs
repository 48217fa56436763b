/*
 * Holds items in a fixed set of slots, each capped at SlotCapacity units, and trades them with
 * handlers one unit at a time. A handler's ask picks an item and records it as the last handled
 * item. The following leave call removes one unit of that item, so the two calls must come in that
 * order. In selector mode the storage has one slot and accepts only the chosen item, and changing
 * the choice empties it. Hovering over a placed storage shows its slots in the storage panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class Storage : Machinery {

	public int NumberOfSlots = 4;

	private int SlotCapacity = 100;
	
	public bool IsSelector;

	ItemData lastHandledItem;

	ItemData SelectedItem;

	[HideInInspector]
	public List<StorageSlot> storageContent;

	protected override void AwakeInit ()
	{
		base.AwakeInit ();

		// A selector always has exactly one slot, whatever NumberOfSlots was set to.
		if(IsSelector)
		{
			NumberOfSlots = 1;
		}

		this.storageContent = new List<StorageSlot> ();

		for (int counter = 0; counter< NumberOfSlots; counter++)
		{
			StorageSlot newSlot = new StorageSlot ();
			newSlot.SlotNumber = counter;
			this.storageContent.Add(newSlot);
		}
		
		canAcceptContent = false;
		SelectedItem = null;

	}

	private void Update()
	{
		if(MyPlaceable.IsPlaced)
		{
			canAcceptContent = true;
		}
	}

	private List<string> GetAcceptedItem()
	{
		AcceptedItems.Clear ();

		if(IsSelector)
		{
			if(SelectedItem != null)
			{
				foreach(StorageSlot slt in storageContent)
				{
					// Adds the selected ID once per slot with room; with a single slot that is at
					// most once.
					if(slt.ItemQuantity < SlotCapacity)
					{
						AcceptedItems.Add(SelectedItem.ID);
					}
				}
			}
			else
			{
				AcceptedItems.Clear();
			}

			return AcceptedItems;
		}

		StorageSlot AvailableSlot = GetAvailableSlot ();
		
		if (AvailableSlot != null)
		{
			AcceptedItems.Add("Any");
		}
		else
		{
			// With no empty slot, each slot below capacity names its own ID, so the needs list
			// only items that can still stack.
			foreach(StorageSlot slt in storageContent)
			{
				if(slt.ItemQuantity < SlotCapacity)
				{
					AcceptedItems.Add(slt.ItemID);
				}
			}
		}

		return AcceptedItems;
	}

	public int addContent(string itemID, int quantity)
	{
		int quantityNotAdded = 0;
		
		while(quantity > 0)
		{
			int quantityBeforeAdding = quantity;

			// Each unit first stacks on a same-ID slot below capacity, then falls back to an empty
			// slot. For example, with slot 0 holding 99 iron, adding 3 iron fills slot 0 to 100
			// and then puts 2 in the next empty slot.
			List<StorageSlot> slotsForSameItem = storageContent.FindAll (item => item.ItemID == itemID);
			bool slotFoundForSameItem = false;

			if(slotsForSameItem.Count > 0)
			{
				foreach(StorageSlot slt in slotsForSameItem)
				{						
					if(slt.ItemQuantity < SlotCapacity)
					{
						slt.ItemQuantity ++;
						quantity --;
						slotFoundForSameItem = true;
						break;
					}
				}
			}

			if(!slotFoundForSameItem || slotsForSameItem.Count == 0)
			{	
				StorageSlot AvailableSlot = GetAvailableSlot();
				if(AvailableSlot != null)
				{
					AvailableSlot.ItemID = itemID;
					AvailableSlot.ItemQuantity = 1;
					quantity --;
				}
			}

			// Neither route placed the unit, so it is counted as not added and the loop moves on.
			if(quantityBeforeAdding == quantity)
			{
				quantity--;
				quantityNotAdded ++;
			}
		}
		
		return quantityNotAdded;
	}
	
	public void RemoveContent(string itemID, int quantity)
	{
		while(quantity>0)
		{
			List<StorageSlot> slotsForSameItem = storageContent.FindAll (item => item.ItemID == itemID);
			
			foreach(StorageSlot slt in slotsForSameItem)
			{
				if(slt.ItemQuantity > 0)
				{
					slt.ItemQuantity--;
					break;
				}
			}
			
			// The count drops even when no slot held the item, so units that are not stored are
			// skipped silently. An emptied slot keeps its ID but counts as available.
			quantity--;
		}
	}
	
	public override ItemData HandlerAskForItem ()
	{		
		foreach (StorageSlot slt in storageContent)
		{
			if(slt.ItemQuantity>0)
			{
				lastHandledItem = ItemDB.instance.getItemByID(slt.ItemID);
				return lastHandledItem;
			}
		}
		
		
		return null;
	}
	
	public override ItemData HandlerAskForItem (List<string> destinationNeeds)
	{
		if (destinationNeeds.Contains ("Any")) {
			foreach (StorageSlot slt in storageContent) {
				if (slt.ItemQuantity > 0) {
					lastHandledItem = ItemDB.instance.getItemByID (slt.ItemID);
					return lastHandledItem;
				}
			}
		} 
		else
		{
			foreach (string need in destinationNeeds) {
				// The lambda captures this per-iteration copy of the loop variable.
				string need_1 = need;
				List<StorageSlot> slotsForSameItem = storageContent.FindAll (item => item.ItemID == need_1);
				
				foreach(StorageSlot slt in slotsForSameItem)
				{
					if (slt.ItemQuantity > 0)
					{
						lastHandledItem = ItemDB.instance.getItemByID (slt.ItemID);
						return lastHandledItem;
					}
				}
			}
		}
		
		return null;
	}
	
	public override void HandlerWillLeaveWithItem ()
	{
		// Relies on a preceding ask having set lastHandledItem, which is cleared afterwards.
		RemoveContent (lastHandledItem.ID.ToString (),1);
		lastHandledItem = null;
	}
	
	public override void HandlerDidArriveWithItem (ItemData item, Vector3 deliveryPosition, Machinery hndlr)
	{
		addContent (item.ID.ToString(), 1);
	}
	
	public override List<string> HandlerWantToKnowMyNeeds ()
	{
		return GetAcceptedItem ();
	}
		
	private void OnMouseEnter()
	{		
		if (!MyPlaceable.IsPlaced) {
			return;
		}

		// No panel is shown while the pointer is over a UI element.
		if (EventSystem.current.IsPointerOverGameObject()) {
			return;
		}

		StoragePanelManager.instance.ShowStorageContent (this.storageContent);
	}

	private void OnMouseExit()
	{
		if (!MyPlaceable.IsPlaced) {
			return;
		}

		StoragePanelManager.instance.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		if (!MyPlaceable.IsPlaced) {
			return;
		}

		// The panel's instance may already be gone when this object is destroyed.
		if(StoragePanelManager.instance!=null)
			StoragePanelManager.instance.gameObject.SetActive(false);
	}


	public override MachineryState SaveState()
	{
		StorageState s = new StorageState ();
		
		s.PositionInGrid = GetComponent<Placeable> ().PositionInGrid;
		s.storageContent = storageContent;
		s.SelectedItem = GetCurrentSelectedItem ();

		if (lastHandledItem != null) 
		{
			s.lastHandledItem = lastHandledItem.ID;
		}	
		else
		{
			s.lastHandledItem = string.Empty;
		}

		return s;
	}
	
	public override void LoadState(MachineryState s)
	{
		StorageState ts = (StorageState)s;
		
		this.storageContent = ts.storageContent;

		if(ts.SelectedItem != string.Empty)
		{
			SelectedItem = ItemDB.instance.getItemByID(ts.SelectedItem);	
		}		
		
		if(ts.lastHandledItem == string.Empty)
		{
			lastHandledItem = null;
		}
		else
		{
			lastHandledItem = ItemDB.instance.getItemByID(ts.lastHandledItem);
		}


	}

	private StorageSlot GetAvailableSlot()
	{
		// A slot counts as free when it has no ID or a zero quantity, so emptied slots are reused.
		StorageSlot availableSlot = this.storageContent.Find (item => (item.ItemID == null ||item.ItemID == string.Empty || item.ItemQuantity == 0));
		
		
		return availableSlot;
	}

	public string GetCurrentSelectedItem()
	{
		if(SelectedItem == null)
		{
			return string.Empty;
		}
		
		return SelectedItem.ID;
	}
	
	public void SetCurrentSelectedItem(string itemID)
	{
		//delete all stored items
		foreach(StorageSlot slt in storageContent)
		{
			slt.ClearSlot();
		}
		
		if(itemID == string.Empty)
		{
			SelectedItem = null;
		}

		// getItemByID returns null when no item has this ID, which leaves nothing selected.
		SelectedItem = ItemDB.instance.getItemByID (itemID);
	}

	public bool HasContent()
	{
		foreach (StorageSlot slt in storageContent)
		{
			if(slt.ItemQuantity>0)
			{
				return true;
			}
		}

		return false;
	}
}

/// <summary>
/// Save data for one storage: its slots plus the last handled and selected item IDs, with an empty
/// string meaning none.
/// </summary>
[Serializable]
public class StorageState:MachineryState
{
	public List<StorageSlot> storageContent;

	public string lastHandledItem;

	public string SelectedItem;
}
