/*
 * Describes one craftable or raw item. Every live instance joins a shared static list in Awake and
 * leaves it in OnDestroy. Cost, difficulty and time cost recurse through Ingredients via ItemDB.
 * Price combines cost, difficulty and a market saturation drawn from the last 30 days of the day
 * table. SaveState and LoadState store the world position and the grid position of a parent
 * Placeable.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;

public class ItemData : MonoBehaviour {
	public string ID ;
	public string Name ;
	public int Rank ;
	[Space( 10f )]
	public float CraftTime ;
	public int SellPrice ;
	public int BuyPrice ;
	public int CraftQuantity = 1 ;

	public int BaseResearchValue = 10 ;

	public int ResearchDecayRate = 1 ; 

	/// <summary>
	/// The list is recreated by the first Awake and set back to null when the last instance is
	/// destroyed.
	/// </summary>
	private static List<ItemData> allItems ;

	public ItemType itemType ;

	[Space( 10f )]
	public string ItemMakingMachineID ;

	public string[] RequiredResearches ;

	[Header( "Ingredients" )]

	[Space( 10f )]
	public List<IDQuantityRecord> Ingredients ;


	// Use this for initialization
	void Awake () {

		if (allItems == null) {
			allItems = new List<ItemData>();
		}
		allItems.Add(this );
	}

	void Start() {
	}

	protected void OnDestroy() {
		allItems.Remove(this );
		if (allItems.Count == 0) {
			allItems = null;
		}
	}

	public ItemDataState SaveState() {
		ItemDataState state = new ItemDataState();
		state.Position = this.transform.position;
		state.HasParent = false;
		state.ID = this.ID;
		if (this.transform.parent != null) {
			state.HasParent = true;
			// Assumes the Placeable sits three transform levels above this item.
			state.ParentPositionInGrid = this.transform.parent.parent.parent.GetComponent<Placeable>().PositionInGrid;
		}

		return state;
	}

	public static void LoadState(ItemDataState s) {
		ItemData ent = ItemDB.instance.getItemByID(s.ID.ToString());

		GameObject go = (GameObject)Instantiate(ent.gameObject , s.Position, Quaternion.identity);
		if (s.HasParent) {
			Placeable[] placeables = FindObjectsOfType<Placeable>();

			// There is no break, so every placeable at the saved grid position reparents the item,
			// and the last match wins.
			for (int i = 0; i < placeables.Length; i++) {
				if (placeables[i].PositionInGrid.X == s.ParentPositionInGrid.X
				&& placeables[i].PositionInGrid.Y == s.ParentPositionInGrid.Y ) {
					go.layer = LayerMask.NameToLayer("Default");
					go.transform.parent = placeables[i].GetComponentInChildren<Animator>().transform ;
					go.transform.localPosition = Vector3.up * 0.75f ;
				}
			}
		}

	}


	public int CalculateItemPrice () {
		int p = 0;

		float difficulty = CalculateDifficulty();

		float cost = CalculateCost();

		float marketSaturation = CalculateMarketSaturation();

		// Gives 3 to 6 times cost when difficulty is at most the maximum. Example: cost 10 at half
		// the maximum difficulty gives ceil(10 × 4.5) = 45.
		p = Mathf.CeilToInt(cost * (3 + 3 * difficulty / ItemDB.instance.getMaxItemDifficulty()));

		// Saturation above 0.3 replaces that price. Example: cost 10 at saturation 0.5 gives 2·10
		// + 10·0.5 = 25.
		if (marketSaturation > 0.3) {
			p = Mathf.CeilToInt(2f * cost + cost * (1f-marketSaturation));
		}


		return p;
	}

	public float CalculateCost() {
		if (itemType == ItemType.RawResource) {
			return BuyPrice;
		}
		float cost = 0;
		foreach (IDQuantityRecord record in Ingredients) {
			ItemData ing = ItemDB.instance.getItemByID(record.ItemID);
			try {
				// If an ingredient fails, the failure is logged and that ingredient adds nothing
				// to the cost.
				cost += ing.CalculateCost() * record.Quantity;
			} catch {
				Debug.LogError("ent name:" + record.ItemID);
			}
		}
		cost += EntityDB.instance.getEntityByID(ItemMakingMachineID).GetComponent<Machinery>().ProcessCost;

		// Turns the batch cost into a cost per unit crafted.
		cost /= CraftQuantity;
		return cost; 
	}

	public float CalculateDifficulty () {
		if (itemType == ItemType.RawResource) {
			// A raw resource counts as difficulty 1. Other items add each ingredient's difficulty
			// times its quantity, plus their own CraftTime.
			return 1;
		}
		float diff = 0; 
		foreach (IDQuantityRecord record in Ingredients) {
			ItemData ing = ItemDB.instance.getItemByID(record.ItemID);
			try {
				diff += ing.CalculateDifficulty() * record.Quantity;
			} catch {
				Debug.LogError("ent name:" + record.ItemID);
			}
		}

		diff += CraftTime;
		return diff;
	}

	public float CalculateTimeCost() {
		if (itemType == ItemType.RawResource) {
			return 0;
		}
		float tc = 0; 
		foreach (IDQuantityRecord record in Ingredients) {
			ItemData ing = ItemDB.instance.getItemByID(record.ItemID);
			try {
				tc += ing.CalculateTimeCost() * record.Quantity;
			} catch {
				Debug.LogError("ent name:" + record.ItemID);
			}
		}

		tc += CraftTime;
		return tc;
	}

	public float CalculateMarketSaturation() {
		int demand = 0;
		float tc = CalculateCost();
		if (tc <= 100) {
			demand = 200;
		} else if (tc <= 250f) {
			demand = 80;
		} else {
			demand = 50;
		}



		// Keeps only the days from DayCount − 30 up to, but not including, DayCount on which this
		// item appears.
		Dictionary<int, List<IDQuantityRecord>> d =  GameDataManager.instance.ItemsDayTable
		.Where(x => x.Key < GameDataManager.instance.DayCount && x.Key >= GameDataManager.instance.DayCount - 30 
			&& x.Value.FindAll(item=> item.ItemID == ID).Count > 0)
		.ToDictionary(x => x.Key, x => x.Value);

		int stockCount = 0;
		foreach (KeyValuePair<int, List<IDQuantityRecord>> kvp in d) {
			IDQuantityRecord r = kvp.Value.Find(x => x.ItemID == this.ID);
			if (r != null) stockCount += r.Quantity;
		}

		// Example: 100 stocked against a demand of 200 gives 0.5. The value is capped at 1.
		float sat = stockCount*1f / demand * 1f ;
		if (sat >= 1 ) sat = 1;

		return sat;
	}

	public int CalculateResearchValue() {
		int minundvalue = CalculateMinimumResearchValue();
		// Raises the stored point to the minimum and writes it back, so later reads also see the
		// raised value.
		if (GameDataManager.instance.ItemResearchPoint[ID] < minundvalue) {
			GameDataManager.instance.ItemResearchPoint[ID] = minundvalue;
		}
		return GameDataManager.instance.ItemResearchPoint[ID];
	}

	public int CalculateMinimumResearchValue() {
		// Divides integers before rounding: rate 1 gives 24, rate 3 gives 4 + 6 = 10. A rate of
		// zero throws.
		int minundvalue = Mathf.RoundToInt(4 + 20 / ResearchDecayRate );
		return minundvalue;
	}

	public void calculateTotalItemReserachValue() {
		int sum = 0;
		// Adds 0 through 100, which gives 5050, and prints the sum.
		for (int i = 0; i <= 100; i++) {
			sum+= i;
		}
		print("sum 100: "+sum);
	}

	/// <summary>
	/// An item is locked if any ingredient is locked (checked recursively), any required research
	/// is unfinished, or its making machine is locked. The machine check is skipped when
	/// ItemMakingMachineID is empty.
	/// </summary>
	public bool IsLockedByResearch() {
		foreach (IDQuantityRecord r in Ingredients) {
			if (  ItemDB.instance.getItemByID(r.ItemID).IsLockedByResearch()) return true;
		}

		foreach (string id in RequiredResearches) {
			if (!ResearchDB.instance.GetResearchByID(id).isResearched) return true;
		}

		if (ItemMakingMachineID != string.Empty 
		   && EntityDB.instance.getEntityByID(ItemMakingMachineID).GetComponent<Machinery>().IsLockedByResearch() )
		   return true ;

		return false;
	}
}
