/*
 * Holds the scene's item catalog as a shared singleton and answers lookups by ID, by type and by
 * making machine. Awake sorts the list by Rank. Start then walks the list once to cache the
 * largest and mean CalculateDifficulty values, and logs each item's difficulty, cost and price.
 * Other components reach the catalog through the static instance, so their lookups should run only
 * after Awake has set it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ItemDB : MonoBehaviour {
 
  public const string IronOreID = "IronOre";
  public const string CopperOreID = "CopperOre";

  public const string WoodLogID = "WoodLog";
  public const string WoodSheetID = "WoodSheet";

  public const string CopperIngotID = "CopperIngot";
  public const string IronIngotID = "IronIngot";

  public static ItemDB instance;
	public List<ItemData> AllItems;

  float MaxItemDifficulty;
  float AverageItemDifficulty;

  void Awake()
  {
  	// Only the first ItemDB to wake becomes the shared instance; later ones are not reachable
  	// through it.
  	if(instance == null)
  	{
  		instance = this;
  	}

    // Sorting here, before Start, means every later scan sees the items in ascending Rank.
    AllItems = AllItems.OrderBy (i => i.Rank).ToList();
  }

  void Start()
  {
    MaxItemDifficulty = 0;
    AverageItemDifficulty =0;

      foreach (ItemData item in AllItems) 
      {
        float diff = item.CalculateDifficulty();

        // With difficulties 2, 5 and 3 the max ends at 5 and the average at 10/3, about 3.33.
        // Because the max starts at 0, it stays 0 if every difficulty is negative.
        if (MaxItemDifficulty <= diff)
        {
          MaxItemDifficulty = diff;
        }

        AverageItemDifficulty += diff;
      }

      // With an empty list this is 0/0, which gives NaN for a float.
      AverageItemDifficulty = AverageItemDifficulty / AllItems.Count;

      printSomeInfo();
  }
	
  public ItemData getItemByID(string ID)
	{
		// List.Find returns null when no item matches, so callers such as getNewItemInstance and
		// getSpriteOfItem need a valid ID.
		ItemData data = AllItems.Find (item => item.ID.ToString () == ID);
		return data;
	}
  public List<ItemData> getAllItems()
  {
    return AllItems;
  }

  public GameObject getNewItemInstance(string ID)
  {
    return (GameObject) Instantiate (getItemByID (ID).gameObject);
  }
  
  public List<ItemData> getItemsOfType(ItemType theType)
  {
    return AllItems.FindAll (item => item.itemType == theType);
  }
  
  public List<ItemData> getItemsMadeInMachine(string machineID)
  {
    return AllItems.FindAll (item => item.ItemMakingMachineID == machineID);
  }

  public List<Sprite> getSpritesOfitemsOfType(ItemType theType)
  {
    List<Sprite> SpriteList = new List<Sprite> ();
    
    foreach (ItemData data in getItemsOfType(theType)) 
    {
      SpriteList.Add (data.GetComponentInChildren<SpriteRenderer> ().sprite);
    }
    
    return SpriteList;
  }

  public Sprite getSpriteOfItem(string ID)
  {
    ItemData data = getItemByID (ID);
    return data.GetComponentInChildren<SpriteRenderer> ().sprite;
  }


  public ItemData getScrapItem()
  {
    return getItemByID ("Scrap");
  }

  public float getMaxItemDifficulty()
  {
    return MaxItemDifficulty;
  }

  public float getAverageItemDifficulty()
  {
    return AverageItemDifficulty;
  }

  public void printSomeInfo()
  {
      List<ItemData> l = instance.getAllItems().OrderBy(t => t.CalculateDifficulty()).ToList();

      foreach (ItemData item in l) 
      {
        print("ID: " + item.ID + " Diff: " + item.CalculateDifficulty() + " cost: " + item.CalculateCost() + " price: " + item.CalculateItemPrice());
      }

      print("avg diff: " + instance.getAverageItemDifficulty());
  }
}
