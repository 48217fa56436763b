/*
 * Drives the Game scene through typed input commands ("press", "mouse", "click", "frames") to
 * check machine production, the item database, the tech tree and the numeric rules for research
 * value, market saturation and global inventory. At turns a tile into a mouse command at that
 * tile's world position, and Place, Line and Choose build on it to lay out machines along tile
 * column 55 and pick items from an entity's action list. The tests share the singletons
 * GameDataManager.instance, ItemDB.instance and ResearchDB.instance, so research flags, points and
 * day counts set in one step are read by the next. RunUntil advances in steps of 10 frames under a
 * frame cap, so a wait ends when its condition holds.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs F1–F7 (production and research), typed into the Game scene, and the rules they rest on.</summary>
public class ProductionResearchTests : GameTest
{
	const string Bar = "Canvas/ControlBar/";
	const string Sub = Bar + "SubButtonsPanel/";
	const string Entity = "Canvas/EntityPanel/";
	/// <summary>
	/// Item rows are addressed by appending a 1-based index such as "[1]"; Tree is completed with a
	/// research ID such as "Logistics".
	/// </summary>
	const string Item = "Canvas/OverlayPanel/ScrollView/ItemsPanel/ItemUI(Clone)";
	const string ItemInfo = "Canvas/OverlayPanel/InfoAreaItems/";
	const string Tree = "Canvas/OverlayPanel/ScrollView/TechTree/Content/Research_";
	const string TechInfo = "Canvas/OverlayPanel/InfoAreaTech/";

	// Block 7's centre bar (tiles x 51..59) is floor from y 62 to 80 between walls on y 61 and 81,
	// whatever the block's shape
	static string At(int x, int y)
	{
		// Indexes the grid by RectPoint and takes that tile object's world position, so clicks
		// land on the tile whatever the camera or block layout.
		Vector3 p = GameMapManager_2d.instance.Grid[new RectPoint(x, y)].transform.position;
		// The invariant culture keeps a dot as the decimal separator, e.g. "mouse 3.5 -2" and
		// never "mouse 3,5 -2", whatever the machine's locale.
		return FormattableString.Invariant($"mouse {p.x} {p.y}");
	}

	// Places one of the machine at each tile, facing north, and drops the next preview
	static void Place(string button, params int[] tiles)
	{
		Run("press " + button);
		// Tiles come as x, y pairs, so the loop steps by two; Place("b", 55, 62, 55, 63) places at
		// (55, 62) and then at (55, 63).
		for (int i = 0; i < tiles.Length; i += 2)
		{
			// Two frames pass between moving the mouse and clicking.
			Run(At(tiles[i], tiles[i + 1]), "frames 2", "click");
		}
		Run("click 1");
	}

	// A line going north up tile column 55: importer on the south wall, two belts, a handler, the
	// machine on y 65..66, and for an output a handler and two belts above it
	static void Line(string panelButton, string machineButton, bool output)
	{
		// The importer sits on the south wall at y 61, so items travel north from there.
		Run("press " + Bar + "MachineButton1");
		Place(Sub + "MachinesPanel1/ImporterButton", 55, 61);
		Place(Bar + "ConveyorButton", 55, 62, 55, 63);
		// The panel is pressed again because placing conveyors used a different bar button in
		// between.
		Run("press " + Bar + "MachineButton1");
		// With an output a second handler goes at y 67, just above the machine's two tiles at
		// 65..66.
		Place(Sub + "MachinesPanel1/HandlerButton", output ? new[] { 55, 64, 55, 67 } : new[] { 55, 64 });
		// Panel 1 is already open from the handler step, so only another panel needs a press.
		if (panelButton != "MachineButton1")
		{
			Run("press " + Bar + panelButton);
		}
		Place(Sub + machineButton, 55, 65);
		if (output)
		{
			// Belts at y 68 and 69 carry output away from the handler at 67.
			Place(Bar + "ConveyorButton", 55, 68, 55, 69);
		}
	}

	// Selects the entity at the tile, presses its action button and picks the n-th shown item
	static void Choose(int x, int y, int n)
	{
		// Clicking the tile selects its entity so the entity panel's action button belongs to it.
		Run(At(x, y), "click", "press " + Entity + "btnAction", "press " + Item + "[" + n + "]/Button");
	}

	static void RunUntil(Func<bool> done, int frames)
	{
		// The condition is checked before each step, so an already true condition costs no frames;
		// a cap of 1200 allows at most 120 steps of 10.
		for (int i = 0; i < frames && !done(); i += 10)
		{
			Run("frames 10");
		}
	}

	static ItemData[] ItemsInScene()
	{
		// Unity's FindObjectsOfType returns only active objects, so items that are gone are not
		// counted.
		return UnityEngine.Object.FindObjectsOfType<ItemData>();
	}

	static int Points
	{
		get { return GameDataManager.instance.ResearchPoints; }
		set { GameDataManager.instance.ResearchPoints = value; }
	}

	static bool Interactable(string path)
	{
		return Host.Find(path).GetComponent<Button>().interactable;
	}

	[Fact]
	public void F1_SmelterMakesIngotsFromDeliveredOreAndChargesItsProcessCost()
	{
		Line("MachineButton1", "MachinesPanel1/SmelterButton", true);
		// Item 1 at the importer is Iron Ore, the first entry in the list F4 checks.
		Choose(55, 61, 1);
		Choose(55, 65, 1);
		// One frame lets the entity panel show the chosen recipe.
		Run("frames 1");
		Assert.Equal(ItemDB.IronIngotID, Host.Find(Entity + "imgCraftItem").GetComponent<Image>().sprite.name);
		Assert.Equal("Stop", Label(Entity + "btnAction/Text"));
		Assert.Equal("Crafting:", Label(Entity + "lblCrafting"));
		Assert.Equal("2$", Label(Entity + "txtProcessCost"));

		// Two ores come in through the handler, then the craft runs
		RunUntil(() => Label(Entity + "txtStatus").StartsWith("Working"), 1200);
		Assert.Matches(@"^Working: \d+ %$", Label(Entity + "txtStatus"));
		Animator animator = Host.Find("Smelter(Clone)/Sprite").GetComponent<Animator>();
		Assert.True(animator.GetBool("Working"));

		// With the importer stopped, money only moves by the smelter's process cost
		Run(At(55, 61), "click", "press " + Entity + "btnAction");
		// The baseline is taken after the stop so only smelter charges move the money.
		int money = Money;
		Run("frames 1800");
		ItemData[] ingots = ItemsInScene().Where(i => i.ID == ItemDB.IronIngotID).ToArray();
		Assert.NotEmpty(ingots);
		// Every ingot lies north of the output handler at y 67, so each one has left the machine.
		Assert.All(ingots, i => Assert.True(i.transform.position.y > GameMapManager_2d.instance.Grid[new RectPoint(55, 67)].transform.position.y));
		// Each ingot costs its 2$ process cost, e.g. 3 ingots lower money by 6.
		Assert.Equal(money - 2 * ingots.Length, Money);
		// The animator flag drops once the smelter has nothing left to craft.
		Assert.False(animator.GetBool("Working"));
	}

	[Fact]
	public void F2_RecycleMachineTurnsScrapIntoSpecialItems()
	{
		// Points cover both purchases so the Recycling research can be bought.
		Points = 1000;
		Buy("Logistics", "Recycling");
		Line("MachineButton2", "MachinesPanel2/RecycleMachineButton", true);
		// Entry 6 in the importer's list is Scrap, as the next assertion confirms.
		Choose(55, 61, 6);
		Assert.Equal("Scrap", UnityEngine.Object.FindObjectsOfType<Importer>()[0].SupplyItem);

		Run("frames 1500");
		float outputY = GameMapManager_2d.instance.Grid[new RectPoint(55, 67)].transform.position.y;
		// Items north of the output handler are products; those south of it are still inputs.
		ItemData[] made = ItemsInScene().Where(i => i.transform.position.y > outputY).ToArray();
		Assert.NotEmpty(made);
		Assert.All(made, i => Assert.Equal(ItemType.Special, i.itemType));
		Assert.All(ItemsInScene().Where(i => i.transform.position.y < outputY), i => Assert.Equal("Scrap", i.ID));
	}

	[Fact]
	public void F3_ResearchLabTurnsAnItemIntoPointsThatShrinkWithEachUse()
	{
		Line("MachineButton1", "MachinesPanel1/ResearchLabButton", false);
		Choose(55, 61, 1);
		Run(At(55, 65), "click");
		// The lab has no action button, since it takes whatever arrives.
		Assert.False(Active(Entity + "btnAction"));
		RunUntil(() => Label(Entity + "txtStatus").StartsWith("Working"), 1200);
		Assert.Equal("Research  +20", Label(Entity + "lblCrafting"));
		Assert.True(Host.Find("ResearchLab(Clone)/Sprite").GetComponent<Animator>().GetBool("Working"));

		int[] gains = new int[3];
		// last is declared in the loop header and read by the lambda, so each wait compares
		// against the total after the previous gain.
		for (int i = 0, last = 0; i < gains.Length; i++)
		{
			RunUntil(() => Points != last, 1500);
			gains[i] = Points - last;
			last = Points;
		}
		// Each use pays 4 less, so three gains of 20, 16 and 12 total the 48 shown in the HUD.
		Assert.Equal(new[] { 20, 16, 12 }, gains);
		Assert.Equal("48", Label("Canvas/HUD/txtResearchPoints"));
	}

	[Fact]
	public void F4_ItemDatabaseShowsEveryItemByTypeWithInfoAndLocks()
	{
		Run("press " + Bar + "ItemDBButton");
		// Labels for rows 1..21 land in names at indexes 0..20, so names[16] is row 17.
		string[] names = Enumerable.Range(1, 21).Select(n => Label(Item + "[" + n + "]/txtItemName")).ToArray();
		Assert.Equal(new[] { "Iron Ore", "Gold", "Iron Ingot", "Wooden Chair" }, new[] { names[0], names[6], names[8], names[16] });
		Assert.Null(Host.Find(Item + "[22]"));
		// A raw item such as Iron Ore has no button in its row.
		Assert.False(Active(Item + "[1]/Button"));
		Assert.Equal("1 x Glass", Label(Item + "[18]/IngredientsPanel/ImgIng0/Text"));
		Assert.Equal("4 x Wood Sheet", Label(Item + "[17]/IngredientsPanel/ImgIng0/Text"));
		// Only filled slots show: none for a raw item, one for the chair
		Assert.False(Active(Item + "[1]/IngredientsPanel/ImgIng0"));
		Assert.True(Active(Item + "[17]/IngredientsPanel/ImgIng0"));
		Assert.False(Active(Item + "[17]/IngredientsPanel/ImgIng1"));

		// The first item fills the info area; raw items show their import cost
		Assert.Equal("Iron Ore", Label(ItemInfo + "txtInfoItemName"));
		Assert.Equal("Import Cost: 10 $", Label(ItemInfo + "txtInfoImportCost"));
		// The list is scrolled to the top and not moved sideways
		Assert.Equal(Vector2.zero, Host.Find("Canvas/OverlayPanel/ScrollView/ItemsPanel").GetComponent<RectTransform>().anchoredPosition);
		Assert.False(Active(ItemInfo + "txtInfoPrice"));

		Run("press " + Item + "[17]/btnInfo");
		Assert.Equal("Wooden Chair", Label(ItemInfo + "txtInfoItemName"));
		Assert.Equal("Type: Finished Product", Label(ItemInfo + "txtInfoItemType"));
		Assert.Equal("Research Value: 100", Label(ItemInfo + "txtInfoResearchValue"));
		Assert.Equal("Min Research Value: 14", Label(ItemInfo + "txtInfoResearchMinimum"));
		Assert.Equal("Craft Time: 4 S", Label(ItemInfo + "txtInfoCaftTime"));
		Assert.Matches(@"^Price: \d+ \$$", Label(ItemInfo + "txtInfoPrice"));
		Assert.Equal("Market Saturation: 0 %", Label(ItemInfo + "txtInfoSaturation"));
		Assert.Equal("ProductMaker", Host.Find(ItemInfo + "imgItemMachine").GetComponent<Image>().sprite.name);
		Assert.False(Active(ItemInfo + "txtInfoImportCost"));

		// Gold is made by the recycle machine, locked until Recycling is researched
		Assert.True(Active(Item + "[7]/imgLocked"));
		Assert.False(Active(Item + "[17]/imgLocked"));
		Run("press " + ItemInfo + "CloseButton");
		Assert.False(Active("Canvas/OverlayPanel"));
		Points = 1000;
		Buy("Logistics", "Recycling");
		Run("press " + Bar + "ItemDBButton");
		Assert.False(Active(Item + "[7]/imgLocked"));
	}

	[Fact]
	public void F5_PriceAndSaturationChangeAfterSalesOnEarlierDays()
	{
		Run("press " + Bar + "MachineButton1");
		// The exporter goes on the north wall at y 81, with one belt below it at y 80.
		Place(Sub + "MachinesPanel1/ExporterButton", 55, 81);
		Place(Bar + "ConveyorButton", 55, 80);
		Vector3 exporter = UnityEngine.Object.FindObjectsOfType<Exporter>()[0].transform.position;
		// Thirty computers wait on the exporter's tile, as the fed conveyor would bring them
		for (int i = 0; i < 30; i++)
		{
			// Thirty instances are moved onto the exporter's tile so it sells them one by one.
			ItemDB.instance.getNewItemInstance("Computer").transform.position = exporter;
		}
		// Row 21 is the computer; its price is kept to compare after the sales.
		Run("press " + Bar + "ItemDBButton", "press " + Item + "[21]/btnInfo");
		string price = Label(ItemInfo + "txtInfoPrice");
		Assert.Equal("Market Saturation: 0 %", Label(ItemInfo + "txtInfoSaturation"));
		Run("press " + ItemInfo + "CloseButton");

		// One sale every 3 s: 19 on day 1, the rest on day 2; today's sales do not count yet
		RunUntil(() => GameDataManager.instance.DayCount == 2, 4000);
		Run("press " + Bar + "ItemDBButton", "press " + Item + "[21]/btnInfo");
		// With a demand of 80, the 19 sales of day 1 read as 19 / 80 = 0.2375, shown rounded as 24
		// %.
		Assert.Equal("Market Saturation: 24 %", Label(ItemInfo + "txtInfoSaturation"));
		// 0.2375 is under the 0.3 threshold the rule test uses, so the price is unchanged.
		Assert.Equal(price, Label(ItemInfo + "txtInfoPrice"));
		Run("press " + ItemInfo + "CloseButton");

		RunUntil(() => GameDataManager.instance.DayCount == 3, 4000);
		// By day 3 all 30 computers are sold and no item objects remain.
		Assert.Empty(ItemsInScene());
		Run("press " + Bar + "ItemDBButton", "press " + Item + "[21]/btnInfo");
		// All 30 sales now count: 30 / 80 = 0.375, shown as 38 %.
		Assert.Equal("Market Saturation: 38 %", Label(ItemInfo + "txtInfoSaturation"));
		Assert.Equal("Price: 499 $", Label(ItemInfo + "txtInfoPrice"));
		Assert.NotEqual(price, Label(ItemInfo + "txtInfoPrice"));
	}

	[Fact]
	public void F6_TechTreeBuysAResearchWithEnoughPoints()
	{
		Run("press " + Bar + "TechTreeButton");
		// The tree opens scrolled so the Logistics root is in view.
		Assert.Equal(new Vector2(0, 2500), Host.Find("Canvas/OverlayPanel/ScrollView/TechTree/Content").GetComponent<RectTransform>().anchoredPosition);
		Assert.Equal("Logistics", Label(TechInfo + "txtResearchName"));
		Assert.Equal("100", Label(TechInfo + "txtPoints"));
		// Red points mean the player has fewer than the 100 needed.
		Assert.Equal(Color.red, Host.Find(TechInfo + "txtPoints").GetComponent<Text>().color);
		Assert.False(Interactable(TechInfo + "btnResearch"));

		Points = 150;
		// Selecting the research again refreshes the colour after the points change.
		Run("press " + Tree + "Logistics/btnResearch");
		Assert.Equal(Color.black, Host.Find(TechInfo + "txtPoints").GetComponent<Text>().color);
		Run("press " + TechInfo + "btnResearch");
		// 150 less the cost of 100 leaves 50.
		Assert.Equal(50, Points);
		Assert.True(ResearchDB.instance.GetResearchByID("Logistics").isResearched);
		Assert.False(Interactable(TechInfo + "btnResearch"));
		// Buying logs an analytics line with the research, day, remaining points and money.
		Assert.Contains("Analytics: Research Unlocked {Research=Logistics, Days=1, ReserachPoints=50, Money=50000}", Output.ToString());
		Assert.Equal(Color.white, Host.Find(Tree + "Logistics/imgResearch").GetComponent<Image>().color);

		// The machine it gates unlocks on the control bar
		Run("press " + TechInfo + "CloseButton", "press " + Bar + "MachineButton3");
		// Logistics enables the first storage only; Storage3 stays locked.
		Assert.True(Interactable(Sub + "MachinesPanel3/Storage1Button"));
		Assert.False(Active(Sub + "MachinesPanel3/Storage1Button/imgLock"));
		Assert.False(Interactable(Sub + "MachinesPanel3/Storage3Button"));
	}

	[Fact]
	public void F7_ResearchUnlocksLoansGlobalInventoryAndBetterTerms()
	{
		Points = 20000;
		// The loan button stays disabled until FinancialAid is researched.
		Assert.False(Interactable(Bar + "LoanButton"));
		Buy("Logistics", "FinancialAid", "AdvancedStorage", "GlobalInventory");
		Assert.True(Interactable(Bar + "LoanButton"));
		Assert.False(Active(Bar + "LoanButton/imgLock"));
		Assert.False(Active(Bar + "GlobalInventoryButton/imgLock"));
		Run("press " + Bar + "GlobalInventoryButton");
		// GlobalInventory opens one slot.
		Assert.True(Active(Sub + "GlobalInventoryPanel/Slot1"));
		Assert.False(Active(Sub + "GlobalInventoryPanel/Slot2"));
		Run("press " + Bar + "GlobalInventoryButton");

		Buy("AreaOptimization1", "ExtendedLoans", "LowInterest");
		Run("press " + Bar + "GlobalInventoryButton");
		// AreaOptimization1 raises the shown slots to three.
		Assert.True(Active(Sub + "GlobalInventoryPanel/Slot3"));
		Assert.False(Active(Sub + "GlobalInventoryPanel/Slot4"));

		// New offers: twice as long (2, 4 or 6 years) at half the interest (8..13 %)
		Run("press " + Bar + "LoanButton");
		for (int i = 0; i < 3; i++)
		{
			Match m = Regex.Match(Label(Sub + "LoansPanel/LoanSlot" + i + "/txtLoan"), @"(\d+) years at (\d+)%");
			Assert.Contains(int.Parse(m.Groups[1].Value), new[] { 2, 4, 6 });
			Assert.InRange(int.Parse(m.Groups[2].Value), 8, 13);
		}
	}

	// Rules

	[Fact]
	public void ResearchValueDecaysPerUseAndReadsAtLeastItsMinimum()
	{
		// With no panel open each use pays 4 less, down to the minimum 4 + 20 / 4 = 9
		ItemData ore = ItemDB.instance.getItemByID(ItemDB.IronOreID);
		// Six direct uses run the decay past its floor.
		int[] paid = new int[6];
		for (int i = 0; i < paid.Length; i++)
		{
			int before = Points;
			GameDataManager.instance.UpdateResearchPointUsingItem(ore.ID);
			paid[i] = Points - before;
		}
		// 20, 16, 12, then 8 would fall under the floor of 9, so the fourth and later uses pay 9.
		Assert.Equal(new[] { 20, 16, 12, 9, 9, 9 }, paid);

		// The item database shows the value the next use pays
		Run("press " + Bar + "ItemDBButton");
		Assert.Equal("Research Value: 9", Label(ItemInfo + "txtInfoResearchValue"));
	}

	[Fact]
	public void SaturationCountsTheThirtyDaysBeforeTodayAndLowersThePrice()
	{
		GameDataManager data = GameDataManager.instance;
		ItemData computer = ItemDB.instance.getItemByID("Computer");
		// The cost range checked next keeps the price multiples below meaningful for this item.
		float cost = computer.CalculateCost();
		int basePrice = computer.CalculateItemPrice();
		Assert.True(cost > 100 && cost <= 250);
		data.ItemsDayTable[1] = new System.Collections.Generic.List<IDQuantityRecord> { new IDQuantityRecord { ItemID = "Computer", Quantity = 40 } };
		// Day 1 is today, and only days before today count, so saturation is 0.
		Assert.Equal(0f, computer.CalculateMarketSaturation());

		data.DayCount = 2;
		// On day 2, day 1's 40 sales over a demand of 80 give 0.5.
		Assert.Equal(0.5f, computer.CalculateMarketSaturation());
		// At 0.5 saturation the price is 2.5 times the cost, rounded up.
		Assert.Equal(Mathf.CeilToInt(2.5f * cost), computer.CalculateItemPrice());
		Assert.True(computer.CalculateItemPrice() < basePrice);

		// 23 of demand 80 is below 0.3: the base price holds
		data.ItemsDayTable[1][0].Quantity = 23;
		Assert.Equal(basePrice, computer.CalculateItemPrice());

		// 200 of 80 would be 2.5; saturation stops at 1.
		data.ItemsDayTable[1][0].Quantity = 200;
		// Day 31 still has day 1 within the thirty days before it.
		data.DayCount = 31;
		Assert.Equal(1f, computer.CalculateMarketSaturation());
		Assert.Equal(Mathf.CeilToInt(2f * cost), computer.CalculateItemPrice());
		data.DayCount = 32;
		// On day 32 day 1 falls outside the window, so the base price returns.
		Assert.Equal(0f, computer.CalculateMarketSaturation());
		Assert.Equal(basePrice, computer.CalculateItemPrice());
	}

	[Fact]
	public void ResearchButtonNeedsEveryPrerequisiteEnoughPointsAndNotDoneYet()
	{
		Points = 5000;
		Run("press " + Bar + "TechTreeButton", "press " + Tree + "FinancialAid/btnResearch");
		// A missing prerequisite is listed in red and blocks the button even with ample points.
		Assert.Equal("Prerequisites: \n     <color=red>Logistics</color>\n", Label(TechInfo + "txtPrerequisites"));
		Assert.False(Interactable(TechInfo + "btnResearch"));

		// 99 is one short of the 100 Logistics costs.
		Points = 99;
		Run("press " + Tree + "Logistics/btnResearch");
		Assert.Equal(Color.red, Host.Find(TechInfo + "txtPoints").GetComponent<Text>().color);
		Assert.False(Interactable(TechInfo + "btnResearch"));

		Points = 5000;
		// After buying, reselecting Logistics shows a disabled button, as it is already
		// researched.
		Run("press " + Tree + "Logistics/btnResearch", "press " + TechInfo + "btnResearch", "press " + Tree + "Logistics/btnResearch");
		Assert.False(Interactable(TechInfo + "btnResearch"));
		Run("press " + Tree + "FinancialAid/btnResearch");
		// The met prerequisite now shows green and FinancialAid can be bought.
		Assert.Equal("Prerequisites: \n     <color=green>Logistics</color>\n", Label(TechInfo + "txtPrerequisites"));
		Assert.True(Interactable(TechInfo + "btnResearch"));
	}

	[Fact]
	public void GlobalInventoryGrowsByTiersAndEachSlotHoldsMoreWithStacking()
	{
		GameDataManager data = GameDataManager.instance;
		// The inventory starts with 2 slots.
		Assert.Equal(2, data.GlobalInventoryContent.Count);
		// 2 slots of 100 take 200 of 300, returning 100 that did not fit.
		Assert.Equal(100, data.AddContentToGlobalInventory("IronOre", 300));
		foreach (string tier in new[] { "AreaOptimization1", "AreaOptimization2", "AreaOptimization3" })
		{
			ResearchDB.instance.GetResearchByID(tier).isResearched = true;
			// One frame lets the game pick up the new research flag.
			Run("frames 1");
		}
		Assert.Equal(16, data.GlobalInventoryContent.Count);
		// 16 slots hold 1600; 200 are already stored, so 1400 of 2400 fit and 1000 return.
		Assert.Equal(1000, data.AddContentToGlobalInventory("IronOre", 2400));

		// Full slots of 100 take another 100 each with Advanced Stacking
		ResearchDB.instance.GetResearchByID("AdvancedStacking1").isResearched = true;
		Run("frames 1");
		Assert.True(data.CanGlobalInventoryAcceptItem("IronOre"));
		// Slots of 200 hold 3200; 1600 more fill them exactly, so 0 return.
		Assert.Equal(0, data.AddContentToGlobalInventory("IronOre", 1600));
		Assert.False(data.CanGlobalInventoryAcceptItem("IronOre"));
		// The second tier holds 400 a slot, the third 800
		ResearchDB.instance.GetResearchByID("AdvancedStacking2").isResearched = true;
		Run("frames 1");
		// Slots of 400 hold 6400; with 3200 stored, 3201 leaves 1 over.
		Assert.Equal(1, data.AddContentToGlobalInventory("IronOre", 3201));
		ResearchDB.instance.GetResearchByID("AdvancedStacking3").isResearched = true;
		Run("frames 1");
		// Slots of 800 hold 12800; with 6400 stored, 6401 leaves 1 over.
		Assert.Equal(1, data.AddContentToGlobalInventory("IronOre", 6401));
	}
}
