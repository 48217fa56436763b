/*
 * Counts how many of one item exist by adding up that item's quantity across every list in the
 * game data's ItemsDayTable. The objective is complete once that total reaches RequiredQuantity.
 */
using UnityEngine;

[System.Serializable]
public class ItemObjective : Objective {
	public string ItemID;
	public int RequiredQuantity;

	public bool isObjectiveDone()
	{
		
		int currentItemCount = 0;
		foreach( var record in GameDataManager.instance.ItemsDayTable.Values)
		{
			// Find returns only the first entry with a matching ItemID, so a list that holds
			// duplicates adds just that first entry's Quantity.
			if(record.Find(item=> item.ItemID == this.ItemID) != null)
			{
				currentItemCount += record.Find(item=> item.ItemID == this.ItemID).Quantity;
			}

		}
		if(currentItemCount >= this.RequiredQuantity)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public int  getCurrentDoneQuantity()
	{
		int currentItemCount = 0;
		foreach( var record in GameDataManager.instance.ItemsDayTable.Values)
		{
			if(record.Find(item=> item.ItemID == this.ItemID) != null)
			{
				currentItemCount += record.Find(item=> item.ItemID == this.ItemID).Quantity;
			}
			
		}
		
		return currentItemCount;
	}
}
