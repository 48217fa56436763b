/*
 * Builds production lines in block 7 of the Game scene by typed commands and checks how items move
 * through conveyors, handler arms, importers, exporters, storages, teleporters, miners,
 * terminators and the global inventory. Place and Choose turn a placement or an item choice into
 * command sequences, while Preview, At<T> and Items read the world back by searching all Placeable
 * and ItemData objects. Research here marks researches done directly on ResearchDB instead of
 * buying them. Positions are cell centres at half units, and frame counts assume 60 frames a
 * second, so 180 frames make 3 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>Jobs E1–E7 (logistics), typed into the Game scene, and the rules they rest on.</summary>
public class LogisticsTests : GameTest
{
	const string Bar = "Canvas/ControlBar/";
	const string Entity = "Canvas/EntityPanel/";
	const string Chooser = "Canvas/OverlayPanel/ScrollView/ItemsPanel/ItemUI(Clone)";

	// Block 7's centre bar, world x -2.5..3.5, is floor from y 6.5 to 24.5 above a south wall on
	// y 5.5, whatever the block's shape
	static string At(float x, float y)
	{
		// Invariant formatting keeps the decimal point a dot whatever the machine's culture.
		return FormattableString.Invariant($"mouse {x} {y}");
	}

	// Opens machine panel 1-3 if it is closed (0: the conveyor button), takes the entity, turns
	// the preview with R to the facing and clicks one onto each world point; a right click drops
	// the preview left over
	static void Place(int panel, string id, Direction? facing, params float[] xy)
	{
		string sub = Bar + "SubButtonsPanel/MachinesPanel" + panel;
		// Panel 0 means the conveyor button, which has no sub-panel, so id goes unused.
		if (panel == 0)
		{
			Run("press " + Bar + "ConveyorButton");
		}
		else
		{
			// The panel button is pressed only when the panel is closed, because pressing it while
			// open closes it (see H1).
			if (!Host.Find(sub).activeInHierarchy)
			{
				Run("press " + Bar + "MachineButton" + panel);
			}
			Run("press " + sub + "/" + id + "Button");
		}
		// The preview is moved to the first point and given a frame before it is turned.
		Run(At(xy[0], xy[1]), "frames 1");
		// At most four R presses reach any of the four facings; a null facing leaves the preview
		// as it comes.
		for (int i = 0; i < 4 && facing != null && Preview.EntityDirection != facing; i++)
		{
			Run("key R");
		}
		// xy holds x, y pairs with one placement per pair; for example (0.5, 6.5, 0.5, 7.5) places
		// two belts.
		for (int i = 0; i < xy.Length; i += 2)
		{
			Run(At(xy[i], xy[i + 1]), "frames 1", "click");
		}
		Run("click 1");
	}

	static Placeable Preview
	{
		// Single throws unless exactly one unplaced Placeable exists, so this can be read only
		// while one preview is out.
		get { return UnityEngine.Object.FindObjectsOfType<Placeable>().Single(p => !p.IsPlaced); }
	}

	// Selects the entity at the point, presses its action button, picks the n-th item shown in the
	// chooser and closes the entity panel
	static void Choose(float x, float y, int n)
	{
		// n is the index among the chooser's clones, as in ItemUI(Clone)[1].
		Run(At(x, y), "frames 1", "click", "press " + Entity + "btnAction", "press " + Chooser + "[" + n + "]/Button", "press " + Entity + "CloseButton");
	}

	static T At<T>(float x, float y) where T : Component
	{
		// The exact float comparison works because positions are half-unit values, which floats
		// hold exactly.
		return UnityEngine.Object.FindObjectsOfType<Placeable>().Single(p => p.IsPlaced && p.transform.position.x == x && p.transform.position.y == y).GetComponent<T>();
	}

	// Items lying in the world (not in an arm), optionally of one ID
	static List<ItemData> Items(string id = null)
	{
		// A null id matches every item on the Item layer.
		return UnityEngine.Object.FindObjectsOfType<ItemData>().Where(i => i.gameObject.layer == LayerMask.NameToLayer("Item") && (id == null || i.ID == id)).ToList();
	}

	static void Research(params string[] ids)
	{
		foreach (string id in ids)
		{
			// Marks each research done directly, bypassing the tech tree and its points, then runs
			// one frame.
			ResearchDB.instance.GetResearchByID(id).isResearched = true;
		}
		Run("frames 1");
	}

	[Fact]
	public void E1_ConveyorsCarryItemsOnALaneKeepTheirSpacingStopAtTheEndAndLoseThemWhenTurnedOrRemoved()
	{
		Place(1, "Importer", null, 0.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 6.5f, 0.5f, 7.5f, 0.5f, 8.5f);
		Place(0, "Conveyor", Direction.East, 0.5f, 9.5f);
		Choose(0.5f, 5.5f, 1);
		// 1800 frames are 30 s, long enough for the line to back up against the end of the east
		// belt.
		Run("frames 1800");

		// The turn snaps the first item onto the east belt's lane, where it stops at the end; the
		// others wait behind it on the north lane, spaced by the gap ahead of each item
		List<ItemData> items = Items("IronOre").OrderByDescending(i => i.transform.position.y).ToList();
		// The front item stops at y 9.25 and near x 1, the east edge of the belt centred at 0.5.
		Assert.Equal(9.25f, items[0].transform.position.y);
		Assert.InRange(items[0].transform.position.x, 1f, 1.02f);
		Assert.True(items.Count >= 7);
		for (int i = 2; i < items.Count; i++)
		{
			// Items from index 2 on sit in the north lane at x 0.75, 0.3 to 0.33 apart; item 1 is
			// left out of the loop.
			Assert.Equal(0.75f, items[i].transform.position.x);
			Assert.InRange(items[i - 1].transform.position.y - items[i].transform.position.y, 0.3f, 0.33f);
		}

		// Rotate from the entity panel clears what lies on and around the east belt
		Run(At(0.5f, 9.5f), "frames 1", "click", "press " + Entity + "btnAction");
		Assert.Equal(Direction.North, At<Placeable>(0.5f, 9.5f).EntityDirection);
		Run("frames 1");
		// One frame after the turn, no item lies within 0.7 of that belt's centre.
		Assert.DoesNotContain(Items(), i => (i.transform.position - new Vector3(0.5f, 9.5f, 0)).magnitude < 0.7f);

		// Removing a belt destroys the items on it
		Run("press " + Entity + "CloseButton", At(0.5f, 7.5f), "frames 1", "click 1", "frames 1");
		Assert.DoesNotContain(Items(), i => Math.Abs(i.transform.position.y - 7.5f) < 0.5f);
		// The removed belt is the one conveyor back in the stored entities.
		Assert.Equal(1, GameDataManager.instance.StoredEntities.Find(r => r.ItemID == "Conveyor").Quantity);
	}

	[Fact]
	public void E2_HandlerCarriesAnItemThroughItsArmAnimationAndDropsItWhenTurned()
	{
		Place(1, "Importer", null, 0.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 6.5f);
		Place(1, "Handler", Direction.North, 0.5f, 7.5f);
		Place(0, "Conveyor", Direction.East, 0.5f, 8.5f);
		Choose(0.5f, 5.5f, 1);
		Handler handler = At<Handler>(0.5f, 7.5f);
		Transform hand = handler.handlerHand;
		// The hand rests at 180 degrees before any item arrives.
		Assert.Equal(180f, hand.localRotation.eulerAngles.z);

		// The hand turns to the front with the item 0.75 up it, the animation event delivers it
		// onto the east belt's lane and the hand comes back to exactly 180
		List<float> angles = new List<float>();
		// The loop runs until the hand has held an item and let it go, at most 300 frames; on each
		// frame with an item it checks that the item sits 0.75 up the hand and records the hand's
		// angle.
		for (int i = 0; i < 300 && (angles.Count == 0 || hand.GetComponentInChildren<ItemData>() != null); i++)
		{
			Run("frames 1");
			if (hand.GetComponentInChildren<ItemData>() != null)
			{
				Assert.Equal(new Vector3(0, 0.75f, 0), hand.GetComponentInChildren<ItemData>().transform.localPosition);
				angles.Add(hand.localRotation.eulerAngles.z);
			}
		}
		// An angle of 0 shows that the hand swung fully to the front while it held the item.
		Assert.Equal(0f, angles.Min());
		Vector3 delivered = Items("IronOre").Single(i => i.transform.position.y > 8).transform.position;
		// The delivered item lands at y 8.75 on the east belt centred at 8.5.
		Assert.Equal(8.75f, delivered.y);
		Assert.InRange(delivered.x, 0.5f, 0.52f);
		Run("frames 40");
		// 40 more frames bring the hand back to exactly 180.
		Assert.Equal(180f, hand.localRotation.eulerAngles.z);

		// Turning the arm while it carries the next item drops that item
		Run(At(0.5f, 7.5f), "frames 1", "click");
		// Waits, with no frame limit, until the hand picks up the next item; the entity panel
		// stays open from the click above.
		while (hand.GetComponentInChildren<ItemData>() == null)
		{
			Run("frames 1");
		}
		Run("press " + Entity + "btnAction", "frames 1");
		Assert.Null(hand.GetComponentInChildren<ItemData>());
		// Rotating the north-facing handler makes it face west.
		Assert.Equal(Direction.West, handler.MyPlaceable.EntityDirection);
		Assert.Equal(180f, hand.localRotation.eulerAngles.z);
	}

	[Fact]
	public void E3_ImporterBuysItsItemEvery3sAndGlobalInventoryOutputSuppliesFromTheInventory()
	{
		Place(1, "Importer", null, 0.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 6.5f, 0.5f, 7.5f);
		Choose(0.5f, 5.5f, 3);
		int money = Money;
		Run("frames 500");
		// The assertion takes item 3's price as 8; 500 frames are about 8.3 s, which at one buy
		// per 3 s makes two buys.
		Assert.Equal(money - 2 * 8, Money);
		Assert.Equal(2, Items("WoodLog").Count);

		Research("Logistics", "AdvancedStorage", "GlobalInventory");
		GameDataManager.instance.AddContentToGlobalInventory("Sand", 2);
		Place(3, "GlobalInventoryOutput", null, 2.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, 2.5f, 6.5f, 2.5f, 7.5f);
		Choose(2.5f, 5.5f, 4);
		// 900 frames are 15 s, enough to put out both units of sand and leave the inventory's
		// entry at 0.
		Run("frames 900");
		Assert.Equal(2, Items("Sand").Count);
		Assert.Equal(0, GameDataManager.instance.GlobalInventoryContent.Find(s => s.ItemID == "Sand").ItemQuantity);
	}

	[Fact]
	public void E4_AChainFromImporterThroughTwoMachinesSellsItsChairAtTheExporter()
	{
		Place(1, "Importer", null, -2.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, -2.5f, 6.5f);
		// This one Place call puts down two north-facing handlers, at (−2.5, 7.5) and (−1.5,
		// 10.5).
		Place(1, "Handler", Direction.North, -2.5f, 7.5f, -1.5f, 10.5f);
		Place(1, "IntermediateAssembly", null, -2.5f, 8.5f);
		Place(1, "ProductMaker", Direction.North, -0.5f, 11.5f);
		Place(1, "Handler", Direction.East, 1.5f, 11.5f);
		Place(0, "Conveyor", Direction.South, 2.5f, 11.5f, 2.5f, 10.5f, 2.5f, 9.5f, 2.5f, 8.5f, 2.5f, 7.5f, 2.5f, 6.5f);
		Place(1, "Exporter", null, 2.5f, 5.5f);
		Choose(-2.5f, 5.5f, 3);
		Choose(-2.5f, 8.5f, 1);
		Choose(-0.5f, 11.5f, 1);
		int sold;
		SteamUserStats.GetStat("ItemsSold", out sold);
		Dictionary<int, List<IDQuantityRecord>> days = GameDataManager.instance.ItemsDayTable;

		int before = Money, price = 0;
		// Runs until the first sale appears in ItemsDayTable, keeping money and price from before
		// the last frame, so that frame's change must equal one chair's price.
		for (int i = 0; i < 3000 && days.Count == 0; i++)
		{
			before = Money;
			price = ItemDB.instance.getItemByID("WoodenChair").CalculateItemPrice();
			Run("frames 1");
		}
		Assert.Equal(before + price, Money);
		// The day's list holds a single record of one chair.
		IDQuantityRecord record = days[GameDataManager.instance.DayCount].Single();
		Assert.Equal(("WoodenChair", 1), (record.ItemID, record.Quantity));
		int soldNow;
		SteamUserStats.GetStat("ItemsSold", out soldNow);
		Assert.Equal(sold + 1, soldNow);
		Run("frames 1");
		// One frame later the HUD money label shows the new amount.
		Assert.Contains(Money.ToString(), Label("Canvas/HUD/txtMoney"));
	}

	[Fact]
	public void E5_StorageTakesAndGivesThroughHandlersShowsItOnHoverAndSelectorTakesItsItem()
	{
		Research("Logistics", "AdvancedStorage");
		Place(1, "Importer", null, -1.5f, 5.5f, 1.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, -1.5f, 6.5f, 1.5f, 6.5f);
		Place(1, "Handler", Direction.North, -1.5f, 7.5f, 1.5f, 7.5f, -1.5f, 9.5f);
		Place(3, "Storage1", null, -1.5f, 8.5f);
		Place(3, "SelectorStorage", null, 1.5f, 8.5f);
		Place(0, "Conveyor", Direction.North, -1.5f, 10.5f, -1.5f, 11.5f);
		Choose(-1.5f, 5.5f, 1);
		Choose(1.5f, 5.5f, 1);
		Choose(1.5f, 8.5f, 1);
		Run("frames 900");

		// Items from Storage1 go on through the handler at (−1.5, 9.5), and at least two must
		// reach the belts above y 10.
		Assert.True(Items("IronOre").Count(i => i.transform.position.y > 10) >= 2);
		// Storage1's content list has four entries.
		Assert.Equal(4, At<Storage>(-1.5f, 8.5f).storageContent.Count);
		// The selector storage holds a single slot of iron ore, the first item in its chooser.
		StorageSlot selected = At<Storage>(1.5f, 8.5f).storageContent.Single();
		Assert.Equal("IronOre", selected.ItemID);
		Assert.True(selected.ItemQuantity >= 3);

		Run(At(1.5f, 8.5f), "frames 1", "show Canvas/StoragePanel/Slot0");
		// The shown line pins slot 0's icon position and sprite in the hover panel.
		Assert.Contains("Slot0/imgItemSpt active=True pos=(-165.00, 250.00, 0.00) | Image sprite=IronOre", Output.ToString());
		Assert.Equal(selected.ItemQuantity.ToString(), Label("Canvas/StoragePanel/Slot0/txtQuantity"));
		// Moving the pointer to (5, 15), away from the storage, hides the panel.
		Run(At(5, 15), "frames 1");
		Assert.False(Host.Find("Canvas/StoragePanel").activeSelf);
	}

	[Fact]
	public void E6_TransmitterSendsItemsToAReceiver6TilesAwayAndHoverShowsItsRange()
	{
		Research("Logistics", "AdvancedStorage", "Teleportation1");
		Place(1, "Importer", null, 0.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 6.5f);
		Place(1, "Handler", Direction.North, 0.5f, 7.5f, 0.5f, 15.5f);
		Place(2, "TeleporterTransmitter1", null, 0.5f, 8.5f);
		Place(2, "TeleporterReciever", null, 0.5f, 14.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 16.5f, 0.5f, 17.5f);
		Choose(0.5f, 5.5f, 1);
		Run("frames 900");
		Assert.True(Items("IronOre").Count(i => i.transform.position.y > 16) >= 2);

		// Counts the grid points tinted exactly this colour, which the transmitter's hover uses to
		// show its range.
		Func<int> green = () => GameMapManager_2d.instance.AllGridPointData.Count(p => p.GetComponent<SpriteRenderer>().color == new Color(0f, 255f, 0f, 0.5f));
		Run(At(0.5f, 8.5f), "frames 1");
		// Hovering tints 221 cells, and moving away clears all of them.
		Assert.Equal(221, green());
		Run(At(5, 20), "frames 1");
		Assert.Equal(0, green());
	}

	[Fact]
	public void E7_MinerMakesItemsThatAnArmCarriesOff()
	{
		Place(1, "Miner", null, 0.5f, 8.5f);
		Place(1, "Handler", Direction.North, 0.5f, 9.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 10.5f, 0.5f, 11.5f);
		Run("frames 600");
		// 600 frames are 10 s; 2 to 6 items must lie beyond y 10 on the belt.
		Assert.InRange(Items().Count(i => i.transform.position.y > 10), 2, 6);
	}

	[Fact]
	public void TerminatorDestroysAndGlobalInventoryInputStoresWhatABeltBrings()
	{
		Research("Logistics", "AdvancedStorage", "GlobalInventory");
		Place(1, "Importer", null, -1.5f, 5.5f, 3.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, -1.5f, 6.5f);
		Place(2, "Terminator", null, -1.5f, 7.5f);
		Place(0, "Conveyor", Direction.West, 3.5f, 6.5f);
		Place(0, "Conveyor", Direction.South, 2.5f, 6.5f);
		Place(3, "GlobalInventoryInput", null, 2.5f, 5.5f);
		Choose(-1.5f, 5.5f, 1);
		Choose(3.5f, 5.5f, 3);
		int money = Money;
		Run("frames 1000");
		// 1000 frames are about 16.7 s: at least five buys at 10 from the first importer and five
		// at 8 from the second.
		Assert.True(money - Money >= 5 * 10 + 5 * 8);
		// The terminator destroys the iron ore, leaving at most one piece on the way.
		Assert.True(Items("IronOre").Count <= 1);
		// The second line's wood logs reach the global inventory, at least four of them.
		Assert.True(GameDataManager.instance.GlobalInventoryContent.Find(s => s.ItemID == "WoodLog").ItemQuantity >= 4);
	}

	[Fact]
	public void ImporterBuysNothingWithoutABeltThatAcceptsAndStopsWhenItsBeltIsFull()
	{
		Place(1, "Importer", null, 0.5f, 5.5f);
		Choose(0.5f, 5.5f, 1);
		int money = Money;
		Run("frames 400");
		// With no belt to take the item, nothing is bought and no money is spent.
		Assert.Equal(money, Money);

		// A belt pointing at the importer fills its slot on that side, and buying stops
		Place(0, "Conveyor", Direction.South, 0.5f, 6.5f);
		// The first 1200 frames let the belt fill up; the next 600 must cost nothing.
		Run("frames 1200");
		money = Money;
		Run("frames 600");
		Assert.Equal(money, Money);
		// One to three pieces of ore remain on the full belt.
		Assert.InRange(Items("IronOre").Count, 1, 3);
	}

	[Fact]
	public void SelectorStorageRefusesItemsOtherThanItsChoice()
	{
		Research("Logistics", "AdvancedStorage");
		Place(1, "Importer", null, 0.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 6.5f);
		Place(1, "Handler", Direction.North, 0.5f, 7.5f);
		Place(3, "SelectorStorage", null, 0.5f, 8.5f);
		Choose(0.5f, 5.5f, 1);
		// The selector is set to item 2, so the iron ore (item 1) is refused: the storage stays
		// empty and the arm ends up holding nothing.
		Choose(0.5f, 8.5f, 2);
		Run("frames 600");
		Assert.False(At<Storage>(0.5f, 8.5f).HasContent());
		Assert.Null(At<Handler>(0.5f, 7.5f).handlerHand.GetComponentInChildren<ItemData>());
		Assert.NotEmpty(Items("IronOre"));
	}

	[Fact]
	public void ExporterLeavesItemsThatAreNoFinishedProduct()
	{
		Place(1, "Importer", null, -0.5f, 5.5f);
		Place(0, "Conveyor", Direction.East, -0.5f, 6.5f);
		Place(0, "Conveyor", Direction.South, 0.5f, 6.5f);
		Place(1, "Exporter", null, 0.5f, 5.5f);
		Choose(-0.5f, 5.5f, 1);
		Run("frames 900");
		// No sale is recorded, since iron ore is not a finished product.
		Assert.Empty(GameDataManager.instance.ItemsDayTable);
		// Ore stays by the exporter, below y 6.1.
		Assert.Contains(Items("IronOre"), i => i.transform.position.y < 6.1f);
	}

	[Fact]
	public void TransmitterSendsNothingToAReceiverOutOfItsRange()
	{
		Research("Logistics", "AdvancedStorage", "Teleportation1");
		Place(1, "Importer", null, 0.5f, 5.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 6.5f);
		// The receiver sits 11 tiles above the transmitter, farther than the 6 of E6, so no item
		// passes y 8.
		Place(1, "Handler", Direction.North, 0.5f, 7.5f, 0.5f, 20.5f);
		Place(2, "TeleporterTransmitter1", null, 0.5f, 8.5f);
		Place(2, "TeleporterReciever", null, 0.5f, 19.5f);
		Place(0, "Conveyor", Direction.North, 0.5f, 21.5f);
		Choose(0.5f, 5.5f, 1);
		Run("frames 600");
		Assert.DoesNotContain(Items(), i => i.transform.position.y > 8);
		Assert.Null(At<Handler>(0.5f, 7.5f).handlerHand.GetComponentInChildren<ItemData>());
	}
}
