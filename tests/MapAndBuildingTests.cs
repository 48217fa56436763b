/*
 * Drives the Game scene through typed commands ("press", "enter", "mouse", "click", "key",
 * "scroll", "frames") passed to Run, then checks scene objects and the map, data and research
 * singletons directly. Small helpers turn grid coordinates into tile data and "mouse" commands at
 * the tile's world position. They also find the preview held by the pointer and the placed entity
 * with a given ID, and read sprite tints and stored quantities. The money asserts expect every
 * test to start with 50000 and only block 7 unlocked. From that state, each test builds up its own
 * map, buying or placement state before asserting.
 */
using System;
using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs C1–C4 (map and land) and D1–D6 (building), typed into the Game scene.</summary>
public class MapAndBuildingTests : GameTest
{
	/// <summary>
	/// Scene hierarchy paths; they are joined with child names to form the targets of "press",
	/// "enter", Active and Label.
	/// </summary>
	const string Bar = "Canvas/ControlBar/";
	const string Panel1 = Bar + "SubButtonsPanel/MachinesPanel1/";
	const string Panel3 = Bar + "SubButtonsPanel/MachinesPanel3/";
	const string Entity = "Canvas/EntityPanel/";
	const string Info = Entity + "ItemInfoPanel/";
	const string Items = "Canvas/OverlayPanel/ScrollView/ItemsPanel/";
	const string BuyingInfo = "Canvas/BuyingInfoPanel/";

	// Block 7, the start block, spans tiles x 40..70, y 61..81; whatever its shape, its centre bar
	// (x 51..59) is floor from y 62 to 80 between a south wall on y 61 and a north wall on y 81
	static GridPointData Tile(int x, int y)
	{
		// Indexes the grid by a RectPoint and returns the GridPointData component on that cell's
		// object.
		return GameMapManager_2d.instance.Grid[new RectPoint(x, y)].GetComponent<GridPointData>();
	}

	static string At(GridPointData tile)
	{
		Vector3 p = tile.transform.position;
		// Invariant formatting keeps the decimal point as '.' whatever the machine culture, so the
		// command text looks the same everywhere.
		return FormattableString.Invariant($"mouse {p.x} {p.y}");
	}

	static string At(int x, int y)
	{
		return At(Tile(x, y));
	}

	// The preview held by the pointer, if any
	static Placeable Preview
	{
		// SingleOrDefault gives null when nothing is held and throws if more than one unplaced
		// Placeable exists, so every read of this property also checks that at most one preview
		// exists.
		get { return UnityEngine.Object.FindObjectsOfType<Placeable>().SingleOrDefault(p => !p.IsPlaced); }
	}

	static T Placed<T>(string id) where T : Component
	{
		// Single throws unless exactly one placed entity carries the ID, so callers get the
		// component of that one entity.
		return UnityEngine.Object.FindObjectsOfType<Placeable>().Single(p => p.IsPlaced && p.ID == id).GetComponent<T>();
	}

	static Color Tint(Component c)
	{
		// GetComponentInChildren also searches the object itself. It returns the first
		// SpriteRenderer, whose colour marks the state: white for a free preview, red for a
		// refused one, grey for a selected entity.
		return c.GetComponentInChildren<SpriteRenderer>().color;
	}

	static int Stored(string id)
	{
		// The stored-entity record for the ID holds the count of removed copies that can be placed
		// again.
		return GameDataManager.instance.StoredEntities.Find(r => r.ItemID == id).Quantity;
	}

	[Fact]
	public void C1_MapHasTwelveSeededBlocksWithWallsFloorsAndBlock7Unlocked()
	{
		GameMapManager_2d map = GameMapManager_2d.instance;
		// Twelve blocks in all: block 7 is fully unlocked, its neighbour block 8 is fully locked,
		// and the unlocked list holds block 7 alone.
		Assert.Equal(12, map.BlocksPoints.Count);
		Assert.All(map.BlocksPoints[7], c => Assert.False(c.IsLocked));
		Assert.All(map.BlocksPoints[8], c => Assert.True(c.IsLocked));
		Assert.Equal(new[] { 7 }, GameDataManager.instance.CurrentUnlockedBlocks);

		// "show" prints each object's active flag, world position and sprite renderer state into
		// Output.
		Run("show GridRoot/(55, 81)", "show GridRoot/(55, 61)", "show GridRoot/(90, 71)", "show GridRoot/(55, 58)");
		string shown = Output.ToString();
		// The positions map tile x to world x − 54.5 and tile y to world y − 55.5. For example,
		// (55, 81) sits at (0.5, 25.5) and (55, 58) at y 2.5.
		Assert.Contains("GridRoot/(55, 81) active=True pos=(0.50, 25.50, 0.00) | SpriteRenderer sprite=NorthWall color=RGBA(1.000, 1.000, 1.000, 1.000) enabled=True", shown);
		Assert.Contains("GridRoot/(55, 61) active=True pos=(0.50, 5.50, 0.00) | SpriteRenderer sprite=SouthWall color=RGBA(1.000, 1.000, 1.000, 1.000) enabled=True", shown);
		// A tile of locked block 8 is tinted half grey. A tile outside every block keeps the grey
		// floor sprite with its renderer turned off.
		Assert.Matches(@"GridRoot/\(90, 71\) .* color=RGBA\(0.500, 0.500, 0.500, 1.000\) enabled=True", shown);
		Assert.Contains("GridRoot/(55, 58) active=True pos=(0.50, 2.50, 0.00) | SpriteRenderer sprite=floor color=RGBA(0.500, 0.500, 0.500, 1.000) enabled=False", shown);

		// An owned tile is a wall exactly when one of its eight neighbours is not owned
		foreach (GridPointData c in map.BlocksPoints[7])
		{
			// The neighbour mode is shared grid state. It is switched to eight neighbours for the
			// check and set back to the four main ones, so the rest of the game sees the usual
			// setting.
			map.Grid.SetNeighborsMainAndDiagonals();
			bool edge = map.Grid.GetAllNeighbors(c.GridPoint).Any(n => !map.Grid[n].GetComponent<GridPointData>().IsOwnedByPlayer);
			map.Grid.SetNeighborsMain();
			Assert.Equal(edge, c.IsWall);
		}
		// Floor decorations keyed on the tile
		Assert.Contains(map.BlocksPoints[7], c => c.GetComponent<SpriteRenderer>().sprite.name.StartsWith("Floor"));
		// The seed gives the blocks different shapes
		Assert.True(map.BlocksPoints.Values.Select(b => b.Distinct().Count()).Distinct().Count() > 3);
	}

	[Fact]
	public void C2_UnlockingABlockChargesItsPriceAndRaisesTheNext()
	{
		// Block 8 costs 20000: 50000 − 20000 = 30000. After the purchase its button hides and
		// block 6's price rises to 40000.
		Assert.Equal("Unlock\n20000 $", Label("WorldCanvas/UnlockButton8"));
		Run("press WorldCanvas/UnlockButton8");

		Assert.Equal(30000, Money);
		Assert.False(Host.Find("WorldCanvas/UnlockButton8").activeSelf);
		Assert.False(Tile(90, 71).IsLocked);
		Assert.Equal("Unlock\n40000 $", Label("WorldCanvas/UnlockButton6"));

		// 30000 is short of 40000: nothing happens
		Run("press WorldCanvas/UnlockButton6");
		// 30000 is short of 40000, so the money, the button and the locked tiles all stay as they
		// were.
		Assert.Equal(30000, Money);
		Assert.True(Host.Find("WorldCanvas/UnlockButton6").activeSelf);
		Assert.True(Tile(20, 71).IsLocked);
	}

	[Fact]
	public void C3_AreaBoughtBelowTheStartBlockMovesItsWalls()
	{
		// Before the purchase, row 61 is the start block's south wall.
		Assert.True(Tile(55, 61).IsWall);
		// Layout mode with a 4 × 2 area.
		Run("press " + Bar + "LayoutButton", "press Canvas/LayoutPanel/Width4", "press Canvas/LayoutPanel/Height2");

		// The highlight (x 53..56, y 59..60 around the pointer) follows the pointer
		Run(At(55, 60), "frames 1");
		// With the pointer on (55, 60), the lit area spans x 53..56 and y 59..60. At (55, 57) it
		// covers y 56..57 instead, so (53, 59) goes dark.
		Assert.True(Tile(53, 59).GetComponent<SpriteRenderer>().enabled);
		Run(At(55, 57), "frames 1");
		Assert.False(Tile(53, 59).GetComponent<SpriteRenderer>().enabled);

		Run(At(55, 60), "click");
		// Eight tiles at 160 each cost 1280, leaving 48720.
		Assert.Equal(50000 - 4 * 2 * 160, Money);
		Assert.True(Tile(53, 59).IsOwnedByPlayer && Tile(56, 60).IsOwnedByPlayer);
		Assert.False(Tile(53, 59).IsLocked || Tile(56, 60).IsLocked);
		Assert.False(Tile(57, 60).IsOwnedByPlayer);
		// Row 61 now has owned tiles on both sides, so it stops being a wall. The new bottom row
		// 59 becomes the south wall, drawn at world y 3.5.
		Assert.False(Tile(55, 61).IsWall);
		Assert.True(Tile(55, 59).IsWall);
		Run("show GridRoot/(55, 59)");
		Assert.Contains("GridRoot/(55, 59) active=True pos=(0.50, 3.50, 0.00) | SpriteRenderer sprite=SouthWall", Output.ToString());

		// The purchase ends layout mode; a machine panel brings back placing (Space gives a conveyor)
		Run(At(55, 57), "click");
		// The second click comes after the purchase has ended layout mode, so the money stays the
		// same.
		Assert.Equal(50000 - 4 * 2 * 160, Money);
		// Space at a floor tile swaps the held item for a conveyor preview.
		Run("press " + Bar + "MachineButton1", At(55, 65), "key Space");
		Assert.Equal(EntityDB.ConveyorID, Preview.ID);

		// A smelter goes on the bought floor (x 54..55, y 60) and the old wall row above it
		Run("press " + Panel1 + "SmelterButton", At(54, 60), "frames 1", "click", "click 1");
		// 48720 − 500 = 48220.
		Assert.Equal(50000 - 4 * 2 * 160 - 500, Money);
		Assert.True(Tile(54, 60).IsOccupied && Tile(55, 61).IsOccupied);

		// A save and a load keep the bought tiles owned and unlocked
		SaveManager.instance.Save("Bought");
		// Frames let the save finish writing before the load starts.
		Run("frames 2");
		SaveManager.instance.Load(SaveFile("Bought"), 0);
		// Thirty frames give the load time to rebuild the grid and the placed entities.
		Run("frames 30");
		Assert.True(Tile(53, 59).IsOwnedByPlayer && Tile(56, 60).IsOwnedByPlayer);
		Assert.False(Tile(53, 59).IsLocked || Tile(56, 60).IsLocked);
		Assert.True(Tile(54, 60).IsOccupied);
	}

	[Fact]
	public void C3_AreaOverOwnedTilesOrBeyondTheMoneyIsNotBought()
	{
		Run("press " + Bar + "LayoutButton", "press Canvas/LayoutPanel/Width4", "press Canvas/LayoutPanel/Height4");
		// A 4 × 4 area at (55, 61) overlaps tiles the player owns, so nothing is bought.
		Run(At(55, 61), "click");
		Assert.Equal(50000, Money);
		Assert.False(Tile(55, 59).IsOwnedByPlayer);
		// A click on a panel button lying over free tiles buys nothing
		Run(At(20, 57), "enter Canvas/LayoutPanel/Width4", "click");
		// The click lands on a UI button, so the free tiles under it are not bought.
		Assert.Equal(50000, Money);

		// 4 × 4 tiles cost 2560: with less the mode ends and nothing lights up
		GameDataManager.instance.Money = 2559;
		// 16 tiles × 160 = 2560, one more than the 2559 held. The click ends the mode without
		// buying or lighting tiles.
		Run(At(55, 57), "click");
		Assert.Equal(2559, Money);
		Assert.False(Tile(55, 57).IsOwnedByPlayer);
		Assert.False(Tile(55, 57).GetComponent<SpriteRenderer>().enabled);
	}

	[Fact]
	public void C4_CameraZoomsAndPansWithinItsBounds()
	{
		Camera cam = Camera.main;
		Camera shot = Host.Find("ScreenShotCamera").GetComponent<Camera>();
		Vector3 start = cam.transform.position;

		// The camera starts at (0.5, 15.5), the world position of tile (55, 71). A small scroll
		// gives size 8.
		Run("scroll 0.1", "show Main Camera");
		Assert.Contains("Main Camera active=True pos=(0.50, 15.50, -10.00) | Camera size=8 enabled=True", Output.ToString());
		Run("scroll -1");
		// Scrolling out by 1 reaches size 20.
		Assert.Equal(20f, cam.orthographicSize);

		// Keys pan by 0.03 × size a frame; zoomed out the view stops at y 35 and x ±27
		Run("key D 10");
		// 0.03 × 20 × 10 frames = 6 units to the east.
		Assert.Equal(start.x + 6f, cam.transform.position.x, 3);
		Run("key W 100", "key A 300");
		// 100 frames at 0.6 would climb 60 units and 300 frames west would move 180. Both are
		// clamped to y 35 and x −27.
		Assert.Equal(new Vector2(-27f, 35f), (Vector2)cam.transform.position);
		// Zoomed in the bounds widen (x ±48)
		Run("scroll 1", "key A 200");
		// Scrolling in by 1 from size 20 lands on 5.
		Assert.Equal(5f, cam.orthographicSize);
		// 200 frames at 0.15 would pass −48, so the clamp holds x at −48.
		Assert.Equal(-48f, cam.transform.position.x, 3);

		// The right screen edge scrolls 0.1 a frame
		Run(FormattableString.Invariant($"mouse {cam.transform.position.x + 8.85f} {cam.transform.position.y}"), "frames 10");
		// Ten frames at the right edge move 0.1 each, from −48 to −47. The screenshot camera
		// copies the main camera's position and size.
		Assert.Equal(-47f, cam.transform.position.x, 3);
		Assert.Equal(cam.transform.position, shot.transform.position);
		Assert.Equal(5f, shot.orthographicSize);

		// Paused, the camera does not move
		Run(FormattableString.Invariant($"mouse {cam.transform.position.x} {cam.transform.position.y}"), "key Escape", "key D 30", "scroll 0.2");
		// Escape pauses the game, and both D and the scroll are then ignored.
		Assert.Equal(-47f, cam.transform.position.x, 3);
		Assert.Equal(5f, cam.orthographicSize);
	}

	[Fact]
	public void D1_SmelterWallExporterAndConveyorLineArePlacedAndCharged()
	{
		Run("press " + Bar + "MachineButton1", "press " + Panel1 + "SmelterButton", At(55, 70), "frames 1");
		// White means the preview can be placed here.
		Assert.Equal(Color.white, Tint(Preview));
		Run("click");
		Assert.Equal(49500, Money);
		// A 2 × 2 footprint from (55, 70) up and to the right; (57, 71) lies outside it.
		Assert.True(new[] { Tile(55, 70), Tile(56, 70), Tile(55, 71), Tile(56, 71) }.All(t => t.IsOccupied));
		Assert.False(Tile(57, 71).IsOccupied);

		// The next smelter follows the pointer; over the placed one it is red and cannot be placed
		Run(At(56, 71), "frames 1");
		// The new footprint (56..57, 71..72) overlaps the placed smelter at (56, 71), so the
		// preview turns red.
		Assert.Equal(Color.red, Tint(Preview));
		// Clicking a red preview places nothing, and the right click drops it.
		Run("click", "click 1");
		Assert.Equal(49500, Money);
		Assert.Null(Preview);

		// Wall exporters take the sprite of the wall they stand on
		Run("press " + Panel1 + "ExporterButton", At(55, 81), "frames 1", "click", At(55, 61), "frames 1", "click", "click 1");
		// Two exporters at 300 each: 49500 − 600 = 48900.
		Assert.Equal(48900, Money);
		// Sorted by height, the first exporter stands on the south wall of row 61 and the second
		// on the north wall of row 81.
		Exporter[] exporters = UnityEngine.Object.FindObjectsOfType<Exporter>().OrderBy(e => e.transform.position.y).ToArray();
		Assert.True(exporters[0].transform.Find("Sprite_South").gameObject.activeSelf);
		Assert.False(exporters[0].transform.Find("Sprite_North").gameObject.activeSelf);
		Assert.True(exporters[1].transform.Find("Sprite_North").gameObject.activeSelf);

		// Space gives a conveyor, R turns it to the west, each click places one of a line
		Run(At(52, 66), "key Space", "key R");
		// Each pass moves the held conveyor to the next tile, waits a frame for the preview to
		// follow, and places one.
		for (int x = 52; x <= 56; x++)
		{
			Run(At(x, 66), "frames 1", "click");
		}
		Run("click 1");
		// Five conveyors cost 50 in all, so 10 each.
		Assert.Equal(48850, Money);
		Conveyor[] line = UnityEngine.Object.FindObjectsOfType<Conveyor>();
		Assert.Equal(5, line.Length);
		Assert.All(line, c => Assert.Equal(Direction.West, c.GetComponent<Placeable>().EntityDirection));
		// West shows as a 90° turn of the child Sprite about z.
		Assert.All(line, c => Assert.Equal(90f, c.transform.Find("Sprite").rotation.eulerAngles.z, 3));
		Assert.True(Enumerable.Range(52, 5).All(x => Tile(x, 66).IsOccupied));
	}

	[Theory]
	[InlineData("SmelterButton", "locked")]
	[InlineData("HandlerButton", "wall")]
	[InlineData("ExporterButton", "floor")]
	[InlineData("ExporterButton", "corner")]
	public void D1_RefusedSpotIsRedAndCostsNothing(string button, string spot)
	{
		GridPointData tile;
		switch (spot)
		{
			case "locked": tile = Tile(90, 71); break;
			case "wall": tile = Tile(55, 61); break;
			case "floor": tile = Tile(55, 70); break;
			// Block 7 has a tile marked as its north-west corner; it serves as the corner spot.
			default: tile = GameMapManager_2d.instance.BlocksPoints[7].First(c => c.WallPositionInGrid == WallPosition.NorthWestCorner); break;
		}
		// Each case pairs an entity with a spot it cannot use: a floor machine on a locked tile, a
		// handler on a wall, exporters on floor and on a corner.
		Run("press " + Bar + "MachineButton1", "press " + Panel1 + button, At(tile), "frames 1");
		Assert.Equal(Color.red, Tint(Preview));
		Run("click");
		Assert.Equal(50000, Money);
		Assert.False(tile.IsOccupied);
		// Only the refused preview exists, so nothing was placed.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Placeable>());
	}

	[Fact]
	public void D1_TurnedProductMakerCoversTwoByThreeTiles()
	{
		// R before placing turns the maker upright.
		Run("press " + Bar + "MachineButton1", "press " + Panel1 + "ProductMakerButton", "key R", At(55, 70), "frames 1", "click");
		Placeable maker = Placed<Placeable>(EntityDB.ProductMakerID);
		// Turned, the footprint is two tiles wide and three tall. From the pointer at (55, 70) it
		// covers x 55..56 and y 69..71, and the vertical sprite is shown.
		Assert.Equal(new[] { "(55, 69)", "(55, 70)", "(55, 71)", "(56, 69)", "(56, 70)", "(56, 71)" }, maker.pointsOccubiedByEntity.Select(t => t.GridPoint.ToString()).OrderBy(s => s));
		Assert.True(maker.transform.Find("Sprite_Vertical").gameObject.activeSelf);
		Assert.False(Tile(54, 70).IsOccupied || Tile(57, 70).IsOccupied);
	}

	[Fact]
	public void D1_ShortMoneyGivesNoPreviewUnlessAStoredCopyCoversATenth()
	{
		// 499 is one short of the smelter's 500, so pressing the button gives no preview.
		GameDataManager.instance.Money = 499;
		Run("press " + Bar + "MachineButton1", "press " + Panel1 + "SmelterButton");
		Assert.Null(Preview);

		// With one stored copy, a placement costs a tenth (50). 49 is still short.
		GameDataManager.instance.StoredEntities.Find(r => r.ItemID == EntityDB.SmelterID).Quantity = 1;
		GameDataManager.instance.Money = 49;
		Run("press " + Panel1 + "SmelterButton");
		Assert.Null(Preview);

		GameDataManager.instance.Money = 50;
		Run("press " + Panel1 + "SmelterButton", At(55, 70), "frames 1", "click");
		// Exactly 50 pays for it: money drops to 0 and the stored copy is used up.
		Assert.Equal(0, Money);
		Assert.Equal(0, Stored(EntityDB.SmelterID));
		Assert.Null(Preview);
	}

	[Fact]
	public void D2_RemovedEntityComesBackAsAStoredCopyAtATenth()
	{
		Run("press " + Bar + "MachineButton1", "press " + Panel1 + "SmelterButton", At(55, 70), "frames 1", "click", "click 1");
		// Selected, then removed with a right click: the panel closes and the tiles are free
		Run(At(55, 70), "click", "click 1");
		Assert.Equal(1, Stored(EntityDB.SmelterID));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Placeable>());
		Assert.False(Active(Entity));
		Assert.False(Tile(55, 70).IsOccupied);
		Assert.Equal("EntityRemove", Host.Find("UIAudioManager").GetComponent<AudioSource>().clip.name);
		// The stored count also shows on the smelter button's badge.
		Assert.Equal("1", Label(Panel1 + "SmelterButton/Badge/txtQuantity"));

		Run("press " + Panel1 + "SmelterButton", At(55, 70), "frames 1", "click");
		// The stored copy is placed again for a tenth: 49500 − 50.
		Assert.Equal(49500 - 50, Money);
		Assert.Equal(0, Stored(EntityDB.SmelterID));
	}

	[Fact]
	public void D2_StorageWithContentAsksBeforeRemoval()
	{
		// Setting this research makes the Storage1Button usable on the third panel.
		ResearchDB.instance.GetResearchByID("Logistics").isResearched = true;
		// One frame lets the panel open before its button is pressed.
		Run("press " + Bar + "MachineButton3", "frames 1", "press " + Panel3 + "Storage1Button", At(55, 70), "frames 1", "click", "click 1");
		Storage storage = Placed<Storage>(EntityDB.StorageID);
		// Content makes the removal ask for confirmation first.
		storage.addContent(ItemDB.IronOreID, 4);

		Run(At(55, 70), "click 1");
		Assert.Equal("Are you sure to discard the content of this storage?", Label("Canvas/ConfirmationBox/Message"));
		Run("press Canvas/ConfirmationBox/NoButton");
		Assert.False(Active("Canvas/ConfirmationBox"));
		// Unity overloads == for destroyed objects. After No the storage still compares unequal to
		// null, and after Yes it compares equal to null.
		Assert.True(storage != null);

		Run(At(55, 70), "click 1", "press Canvas/ConfirmationBox/YesButton");
		Assert.True(storage == null);
		Assert.Equal(1, Stored(EntityDB.StorageID));
		Assert.False(Active("Canvas/ConfirmationBox"));
	}

	[Fact]
	public void D3_ClickSelectsAnEntityAndGroundClickClosesThePanel()
	{
		// Opening and closing the layout panel drops the held smelter and ends build mode
		Run("press " + Bar + "MachineButton1", At(58, 70), "key Space", "click", "click 1");
		// A smelter goes on (55, 70). Pressing the layout button twice then drops the held preview
		// without placing another.
		Run("press " + Panel1 + "SmelterButton", At(55, 70), "frames 1", "click", "press " + Bar + "LayoutButton", "press " + Bar + "LayoutButton");
		Assert.Null(Preview);
		Placeable smelter = Placed<Placeable>(EntityDB.SmelterID), conveyor = Placed<Placeable>(EntityDB.ConveyorID);

		Run(At(55, 70), "click");
		Assert.Null(Preview);
		Assert.True(Active(Entity));
		Assert.Equal("Smelter", Label(Entity + "txtName"));
		Assert.Equal("2$", Label(Entity + "txtProcessCost"));
		Assert.Equal("Smelt", Label(Entity + "btnAction/Text"));
		Assert.Equal("Smelter", Host.Find(Entity + "imgEnt").GetComponent<Image>().sprite.name);
		// Grey marks the selected entity. Selecting another entity returns the first to white.
		Assert.Equal(Color.grey, Tint(smelter));

		Run(At(58, 70), "click");
		Assert.Equal("Conveyor", Label(Entity + "txtName"));
		Assert.Equal(Color.white, Tint(smelter));
		Assert.Equal(Color.grey, Tint(conveyor));

		// A click on empty floor closes the panel and clears the selection.
		Run(At(55, 75), "click");
		Assert.False(Active(Entity));
		Assert.Equal(Color.white, Tint(conveyor));
		// One smelter and one conveyor: 50000 − 500 − 10.
		Assert.Equal(50000 - 500 - 10, Money);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Placeable>().Length);
	}

	[Fact]
	public void D4_ActionButtonChoosesStopsAndRotates()
	{
		// The importer stands on the south wall at (55, 61).
		Run("press " + Bar + "MachineButton1", "press " + Panel1 + "ImporterButton", At(55, 61), "frames 1", "click", "click 1");
		Importer importer = Placed<Importer>(EntityDB.ImporterID);
		Run(At(55, 61), "click");
		Assert.Equal("Import", Label(Entity + "btnAction/Text"));

		// The chooser lists the importer's raw items; the info area shows the first
		Run("press " + Entity + "btnAction");
		Assert.Equal("Iron Ore", Label("Canvas/OverlayPanel/InfoAreaItems/txtInfoItemName"));
		Run("press " + Items + "ItemUI(Clone)[2]/Button", "frames 1");
		// Picking the list entry sets the supply item, closes the overlay and turns the action
		// into Stop.
		Assert.Equal(ItemDB.CopperOreID, importer.supplyItem);
		Assert.False(Active("Canvas/OverlayPanel"));
		Assert.Equal("Stop", Label(Entity + "btnAction/Text"));
		Run("press " + Entity + "btnAction");
		// Stop clears the supply item to empty and restores the Import label.
		Assert.Equal(string.Empty, importer.supplyItem);
		Assert.Equal("Import", Label(Entity + "btnAction/Text"));

		// A conveyor turns with its button and with R
		Run(At(55, 66), "key Space", "click", "click 1");
		Placeable conveyor = Placed<Placeable>(EntityDB.ConveyorID);
		Run(At(55, 66), "click");
		Assert.Equal("Rotate", Label(Entity + "btnAction/Text"));
		Run("press " + Entity + "btnAction");
		// The Rotate button turns the conveyor to West, and R then turns it on to South.
		Assert.Equal(Direction.West, conveyor.EntityDirection);
		Run("key R");
		Assert.Equal(Direction.South, conveyor.EntityDirection);

		// A research lab has no action
		Run("press " + Panel1 + "ResearchLabButton", At(55, 72), "frames 1", "click", "click 1", At(55, 72), "click");
		Assert.Equal("Research Lab", Label(Entity + "txtName"));
		// The action button is hidden for a research lab.
		Assert.False(Active(Entity + "btnAction"));
	}

	[Fact]
	public void D5_ItemInfoWalksDownTheRecipe()
	{
		Run("press " + Bar + "MachineButton1", "press " + Panel1 + "ProductMakerButton", At(55, 70), "frames 1", "click", "click 1", At(55, 70), "click");
		// Picks a product from the maker's list, then opens the item info for it.
		Run("press " + Entity + "btnAction", "press " + Items + "ItemUI(Clone)[2]/Button", "frames 1", "press " + Entity + "BtnItemInfoDisplay");
		Assert.Equal("1 x Lamp", Label(Info + "txtItemName"));
		Assert.Equal("1 x Copper Wire", Label(Info + "IngredientsPanel/ImgIng1/txtIngredient"));

		Run("press " + Info + "IngredientsPanel/ImgIng1/Button");
		// Following Copper Wire shows a yield of 2 made at an intermediate assembler. Its single
		// ingredient leaves the second slot hidden.
		Assert.Equal("2 x Copper Wire", Label(Info + "txtItemName"));
		Assert.Equal("IntermediateAssembly", Host.Find(Info + "imgMachine").GetComponent<Image>().sprite.name);
		Assert.False(Active(Info + "IngredientsPanel/ImgIng1"));

		Run("press " + Info + "IngredientsPanel/ImgIng0/Button");
		// Following the ingot shows 2 Copper Ore.
		Assert.Equal("1 x Copper Ingot", Label(Info + "txtItemName"));
		Assert.Equal("2 x Copper Ore", Label(Info + "IngredientsPanel/ImgIng0/txtIngredient"));
		// A raw ingredient has no drill-down
		Assert.False(Active(Info + "IngredientsPanel/ImgIng0/Button"));
	}

	[Fact]
	public void D6_BuyingInfoShowsOnPointerEnterExceptForALockedEntity()
	{
		// "enter" sends a pointer-enter to the button without clicking it.
		Run("press " + Bar + "MachineButton1", "enter " + Panel1 + "ExporterButton");
		Assert.True(Active(BuyingInfo));
		Assert.Equal("Exporter", Label(BuyingInfo + "txtName"));
		Assert.Equal("Price: 300$", Label(BuyingInfo + "txtPrice"));
		Assert.Equal("Location: Wall", Label(BuyingInfo + "txtPositioning"));
		Assert.Equal("Stored Quantity: 0", Label(BuyingInfo + "txtStoredQuantity"));
		Run("enter " + Panel1 + "SmelterButton");
		Assert.Equal("Location: Floor", Label(BuyingInfo + "txtPositioning"));
		// Moving the pointer off the buttons hides the panel.
		Run("mouse 0 0");
		Assert.False(Active(BuyingInfo));

		Run("press " + Bar + "MachineButton3", "enter " + Panel3 + "Storage2Button");
		// Storage2 is not unlocked by research, so hovering its button shows nothing.
		Assert.False(Active(BuyingInfo));
	}
}
