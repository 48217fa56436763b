/*
 * Holds the game's global state as a singleton component: the day clock, money, research points,
 * per-item research values, a slot-based global inventory and camera settings. Awake resets the
 * counters and creates the collections. Start then seeds zero-quantity entity records, item
 * research values and the first inventory slots from the entity and item databases. Every frame,
 * Update advances the in-game day, adds up real play time and applies research upgrades to
 * inventory size and slot capacity. Other code adds and removes items one unit at a time, and the
 * save and load methods copy these fields to and from a GameDataState, including research flags
 * and map block state.
 */
using Gamelogic.Grids;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameDataManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; a later duplicate destroys its own GameObject.
	/// </summary>
	public static GameDataManager instance;
	public Camera MainCamera;
	public Camera ScreenShotCamera; // for capturation of level

	public int craftCount;
	/// <summary>
	/// Day length in scaled game seconds, because TimeElapsed grows by Time.deltaTime; at a time
	/// scale of 3 a day passes three times faster in real time.
	/// </summary>
	public int SecondsPerDay;

	[HideInInspector]
	public int DayCount;

	private bool DayUpdateFlag;
	private bool HourUpdateFlag;

	public int Money;
	public int ResearchPoints;

	/// <summary>
	/// Number of slots the global inventory starts with; research in Update can raise the count to
	/// 4, 8 or 16.
	/// </summary>
	private int GlobalInventorySlots = 2;
	/// <summary>
	/// Maximum quantity per slot; research in Update can raise it to 200, 400 or 800, and nothing
	/// here lowers it.
	/// </summary>
	private int GlobalInventorySlotCapacity = 100;
	[HideInInspector]
	public List<StorageSlot> GlobalInventoryContent;

	public Dictionary<int, List<IDQuantityRecord>> ItemsDayTable; // key: day number, value : list of Sold Items
	/// <summary>
	/// One record per placeable entity, created with quantity 0 in Start so later code can look
	/// records up by ItemID instead of adding them.
	/// </summary>
	public List<IDQuantityRecord> StoredEntities;

	/// <summary>
	/// Current research value per item ID, seeded from each item's base value and lowered by
	/// UpdateResearchPointUsingItem.
	/// </summary>
	public Dictionary<string, int> ItemResearchPoint;
	public List<int> CurrentUnlockedBlocks;

	public float TimeScale = 1f;
	/// <summary>
	/// Grows by 20000 on each UpdateBlockPrice call.
	/// </summary>
	public int CurrentBlockPrice = 20000;

	/// <summary>
	/// Real time at the previous Update; it is used to add up PlayTime independently of
	/// Time.timeScale.
	/// </summary>
	private float StartTime;
	private float PlayTime;
	/// <summary>
	/// Scaled seconds spent in the current day; it is saved so a loaded game resumes partway
	/// through a day.
	/// </summary>
	private float TimeElapsed;

	/// <summary>
	/// Mirrors Time.timeScale so the speed can be written to a save.
	/// </summary>
	private float gameSpeed;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}

		DayCount = 1;
		craftCount = 0;
		DayUpdateFlag = false;
		HourUpdateFlag = false;

		TimeElapsed = 0;
		ItemsDayTable = new Dictionary<int, List<IDQuantityRecord>>();
		StoredEntities = new List<IDQuantityRecord>();

		// Applies the inspector TimeScale at startup; the speed methods below change it later.
		Time.timeScale = TimeScale;
		gameSpeed = TimeScale;
		StartTime = Time.realtimeSinceStartup;

		PlayTime = 0;

		CurrentUnlockedBlocks = new List<int>();
	}

	void Start()
	{
		//Pre-fill list of records (quantity equal to 0) to be used and filled by good sold or supplied
		foreach (Placeable p in EntityDB.instance.getAllEntities())
		{
			IDQuantityRecord newRecord = new IDQuantityRecord();
			newRecord.ItemID = p.ID;
			newRecord.Quantity = 0;

			StoredEntities.Add(newRecord);
		}

		ItemResearchPoint = new Dictionary<string, int>();
		foreach (ItemData d in ItemDB.instance.getAllItems())
		{
			// Dictionary.Add throws if two items share an ID.
			ItemResearchPoint.Add(d.ID, d.BaseResearchValue);
		}

		// initialize our first two slots in global Inventory
		GlobalInventoryContent = new List<StorageSlot>();
		for (int i = 0; i < GlobalInventorySlots; i++)
		{
			StorageSlot slot = new StorageSlot();
			slot.SlotNumber = i;
			GlobalInventoryContent.Add(slot);
		}
	}

	void Update()
	{
		//Elapsed game day counter
		if (TimeElapsed >= SecondsPerDay)
		{
			// Carries the overshoot into the next day: with SecondsPerDay 60, a TimeElapsed of
			// 60.3 becomes 0.3; no frame time is added on this frame. With SecondsPerDay at zero
			// or below, every frame counts as a day.
			TimeElapsed = TimeElapsed - SecondsPerDay;
			UpdateDailyData();
			DayCount++;
		}
		else
		{
			TimeElapsed += Time.deltaTime;
		}

		// Each frame adds the real time since the last one
		PlayTime = PlayTime + (Time.realtimeSinceStartup - StartTime);
		// PlayTime uses realtimeSinceStartup, so pausing or speeding up the game does not change
		// it.
		StartTime = Time.realtimeSinceStartup;

		// The checks run every frame in ascending order, and the count guards make each one a
		// no-op once applied; if only the third area research is done, the list still grows
		// straight to 16.
		if (ResearchDB.instance.GetResearchByID("AreaOptimization1").isResearched && GlobalInventoryContent.Count < 4)
		{
			UpgradeGlobaleInventorySlots(4);
		}
		if (ResearchDB.instance.GetResearchByID("AreaOptimization2").isResearched && GlobalInventoryContent.Count < 8)
		{
			UpgradeGlobaleInventorySlots(8);
		}
		if (ResearchDB.instance.GetResearchByID("AreaOptimization3").isResearched && GlobalInventoryContent.Count < 16)
		{
			UpgradeGlobaleInventorySlots(16);
		}
		if (ResearchDB.instance.GetResearchByID("AdvancedStacking1").isResearched && GlobalInventorySlotCapacity < 200)
		{
			GlobalInventorySlotCapacity = 200;
		}
		if (ResearchDB.instance.GetResearchByID("AdvancedStacking2").isResearched && GlobalInventorySlotCapacity < 400)
		{
			GlobalInventorySlotCapacity = 400;
		}
		if (ResearchDB.instance.GetResearchByID("AdvancedStacking3").isResearched && GlobalInventorySlotCapacity < 800)
		{
			GlobalInventorySlotCapacity = 800;
		}
	}

	private void UpdateDailyData()
	{
		var grid_2d = GameMapManager_2d.instance.Grid;

		var gridData = from RectPoint x in grid_2d
					   where grid_2d[x].GetComponent<GridPointData>().IsOwnedByPlayer == true
					   select x;

		// Loan payments are subtracted once per day with no floor, so Money can go negative.
		Money -= LoanManager.instance.GetDailyLoansPayments();

		UnityEngine.MonoBehaviour.print(ItemsDayTable.ToString());
	}

	public void ChangeSpeed()
	{
		// Toggles between normal and triple speed; from any other speed, such as 0.4 or 2.5, it
		// returns to 1.
		if (Time.timeScale == 1f)
		{
			Time.timeScale = 3f;
		}
		else
		{
			Time.timeScale = 1f;
		}
		gameSpeed = Time.timeScale;
	}
	public void NormalSpeedGame()
	{
		gameSpeed = 1f;
		Time.timeScale = gameSpeed;
	}

	public void SlowGame()
	{
		gameSpeed = 0.4f;
		Time.timeScale = gameSpeed;
	}

	public void FastGame()
	{
		gameSpeed = 2.5f;
		Time.timeScale = gameSpeed;
	}

	#region SaveGameStates

	public GameDataState SaveGameDataState()
	{
		GameDataState state = new GameDataState();

		state.PlayTime = PlayTime;
		state.CamOrthographicSize = MainCamera.orthographicSize;
		state.CamPosition = MainCamera.transform.position;

		state.DayCount = DayCount;
		state.TimeElapsedToNextDay = TimeElapsed;
		state.Money = Money;
		state.ResearchPoints = ResearchPoints;
		// The lists and dictionaries are assigned by reference, so the state shares them with this
		// manager rather than holding copies.
		state.StoredEntities = StoredEntities;
		state.ItemsDayTable = ItemsDayTable;
		state.TimeScaleState = gameSpeed;
		state.ItemResearchPoint = ItemResearchPoint;
		state.GlobalInventoryContent = GlobalInventoryContent;
		state.CurrentBlockPrice = CurrentBlockPrice;
		state.CurrentUnlockedBlocks = CurrentUnlockedBlocks;
		state.BlockPointsSerializable = GameMapManager_2d.instance.GetBlockPointsState();

		// save state of research
		state.allResearchStates = new Dictionary<string, bool>(); // add dictionary of all the research that could possibly be researched
		foreach (ResearchData d in ResearchDB.instance.AllResearches)
		{
			// One entry per research, keyed by ID; Dictionary.Add throws on a duplicate research
			// ID.
			state.allResearchStates.Add(d.ID, d.isResearched); // save the researched data
		}

		return state;
	}

	public void LoadGameDataState(GameDataState s)
	{
		PlayTime = s.PlayTime;

		PlayTime = s.PlayTime;
		MainCamera.orthographicSize = s.CamOrthographicSize;
		ScreenShotCamera.orthographicSize = s.CamOrthographicSize;

		MainCamera.transform.position = s.CamPosition;
		ScreenShotCamera.transform.position = s.CamPosition;

		DayCount = s.DayCount;
		TimeElapsed = s.TimeElapsedToNextDay;
		Money = s.Money;
		ResearchPoints = s.ResearchPoints;
		// After the saved records are adopted, a zero-quantity record is added for each entity the
		// save does not contain, so every entity has a record.
		StoredEntities = s.StoredEntities;
		foreach (Placeable ent in EntityDB.instance.getAllEntities())
		{
			if (StoredEntities.Find(r => r.ItemID == ent.ID) == null)
			{
				IDQuantityRecord newRecord = new IDQuantityRecord();
				newRecord.ItemID = ent.ID;
				newRecord.Quantity = 0;

				StoredEntities.Add(newRecord);
			}
		}
		ItemsDayTable = s.ItemsDayTable;

		gameSpeed = s.TimeScaleState;
		Time.timeScale = s.TimeScaleState;

		// A save without research values keeps the ones seeded in Start.
		if (s.ItemResearchPoint != null) { ItemResearchPoint = s.ItemResearchPoint; }

		UpgradeGlobaleInventorySlots(s.CurrentSlotNumbers);
		GlobalInventoryContent = s.GlobalInventoryContent;
		CurrentBlockPrice = s.CurrentBlockPrice;
		CurrentUnlockedBlocks = s.CurrentUnlockedBlocks;

		GameMapManager_2d.instance.SetBlockPointsFromSavedState(s.BlockPointsSerializable);

		// load researches; one the save does not know stays unresearched
		foreach (ResearchData d in ResearchDB.instance.AllResearches)
		{
			s.allResearchStates.TryGetValue(d.ID, out d.isResearched);
		}
	}

	#endregion

	public void UpdateResearchPointUsingItem(string itemID)
	{
		// The item pays its current value, raised to its minimum research value as the game shows
		// it, before that value drops by its decay rate. The first use yields the full base value,
		// and no use pays less than the minimum.
		ItemData item = ItemDB.instance.getItemByID(itemID);
		int value = item.CalculateResearchValue();
		ResearchPoints += value;
		// The dictionary indexer throws if the item ID was not seeded in Start.
		ItemResearchPoint[itemID] -= item.ResearchDecayRate;

		// Checks the value read before the decay: a value of 1 or below is reset to 1.
		if (value <= 1)
		{
			ItemResearchPoint[itemID] = 1;
		}
	}

	public bool CanGlobalInventoryAcceptItem(string itemID)
	{
		// GetAvailableSlot counts a slot as free once its quantity is 0, even if it still carries
		// an old item ID.
		bool found = GetAvailableSlot() != null;

		if (found) return true;
		else
		{
			foreach (StorageSlot s in GlobalInventoryContent)
			{
				if (s.ItemQuantity < GlobalInventorySlotCapacity && s.ItemID == itemID)
				{
					return true;
				}
			}

			return false;
		}
	}

	private StorageSlot GetAvailableSlot()
	{
		// Returns the first free slot in list order, or null when every slot holds at least one
		// item.
		StorageSlot available = GlobalInventoryContent.Find(item => item.ItemID == null || item.ItemID == string.Empty || item.ItemQuantity == 0);
		return available;
	}

	/// <summary>
	/// Returns how many units did not fit. For example, with capacity 100, one slot of this item at
	/// 99 and no free slot, adding 3 puts one unit in that slot and returns 2. A quantity of 0 or
	/// less returns 0.
	/// </summary>
	public int AddContentToGlobalInventory(string itemID, int quantity)
	{
		int count = 0;

		while (quantity > 0)
		{
			int loopTrack = quantity;
			// Each pass places a single unit, so the matching slots are searched again after every
			// unit.
			List<StorageSlot> matchingSlots = GlobalInventoryContent.FindAll(item => item.ItemID == itemID);
			bool fullySatisfied = false; // flag for when all input has been satisfied

			if (matchingSlots.Count > 0)
			{
				foreach (StorageSlot s in matchingSlots)
				{
					if (s.ItemQuantity < GlobalInventorySlotCapacity)
					{
						s.ItemQuantity++;
						quantity--;
						fullySatisfied = true;
						break; // break after first instance for efficiency
					}
				}
			}

			if (!fullySatisfied || matchingSlots.Count == 0)
			{
				// Without room in a matching slot, the unit claims the first free slot,
				// overwriting any stale item ID there.
				StorageSlot availableSlot = GetAvailableSlot();
				if (availableSlot != null)
				{
					availableSlot.ItemID = itemID;
					availableSlot.ItemQuantity = 1;
					quantity--;
				}
			}

			// When the pass placed nothing, the unit is dropped and counted as rejected, so the
			// loop still ends.
			if (loopTrack == quantity)
			{
				// error, infinite loop track
				quantity--;
				count++;
			}
		}

		return count;
	}

	public ItemData SupplyItemToOutput(string requestedItem)
	{
		ItemData supply = null;
		// Takes one unit from the first matching slot that is not empty; it returns null when none
		// has stock.
		List<StorageSlot> matchingSlots = GlobalInventoryContent.FindAll(item => item.ItemID == requestedItem);
		foreach (StorageSlot s in matchingSlots)
		{
			if (s.ItemQuantity > 0)
			{
				supply = ItemDB.instance.getItemByID(s.ItemID);
				s.ItemQuantity--;
				return supply;
			}
		}
		return supply;
	}

	public void UpgradeGlobaleInventorySlots(int newSlotNumbers)
	{
		// Slots are only ever added: going from 2 to 4 appends slots numbered 2 and 3, and a
		// smaller number does nothing.
		if (newSlotNumbers > GlobalInventoryContent.Count)
		{
			int cycles = newSlotNumbers - GlobalInventoryContent.Count;
			for (int i = 0; i < cycles; i++)
			{
				StorageSlot newSlot = new StorageSlot();
				newSlot.SlotNumber = GlobalInventoryContent.Count;
				GlobalInventoryContent.Add(newSlot);
			}
		}
	}

	public void UpdateBlockPrice()
	{
		// The price rises linearly: 20000, then 40000, then 60000.
		CurrentBlockPrice = CurrentBlockPrice + 20000;
	}

	/// <summary>
	/// Prints the sums of descending sequences so their totals can be compared: step 1 from 150
	/// gives 11325, step 10 gives 1200, step 20 gives 640, and 50 down to 1 gives 1275.
	/// </summary>
	private void calaculateResarchYilds()
	{
		int itemQuantity = 1; // item amount
		float result = 0;

		/* test 1: with step 1 */
		for (int i = 150; i > 0; i--)
		{
			result += i;
		}
		print("step 1: " + result);

		// reset
		result = 0;

		/* test 3: with step 3 */
		for (int i = 150; i > 0; i -= 3)
		{
			result += i;
		}
		print("step 3: " + result);

		// reset
		result = 0;

		/* test 7: with step 7 */
		for (int i = 150; i > 0; i -= 7)
		{
			result += i;
		}
		print("step 7: " + result);
		result = 0;

		/* test 10: with step 10 */
		for (int i = 150; i > 0; i -= 10)
		{
			result += i;
		}
		print("step 10: " + result);
		result = 0;

		/* test 20: with step 20 */
		for (float i = 150; i > 0; i -= 20)
		{
			result += i;
		}
		print("step 20: " + result);
		result = 0;

		/* test 50: with base 50. step 1 */
		for (float i = 50; i > 0; i--)
		{
			result += i;
		}
		print("base 50 step 1: " + result);
	}



}
