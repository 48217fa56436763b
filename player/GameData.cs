/*
 * Builds the Game scene's prefabs and data objects from the in-code tables and hands them to
 * managers through the Fill overloads. The statics entities, items and cell hold shared state;
 * BuildPrefabs fills them once, and each Fill that needs a prefab calls it first. Items are built
 * before entities and ranked by table position. Entities are stored by ID, so Fill(EntityDB) and
 * Fill(PoolManager) read the same components. Research, audio, music, objective and menu data are
 * built fresh on each call, and none of them depend on the prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Game scene's prefabs and data, as the inspector would hold them: entities, items, cells,
/// researches, objectives, sounds and the guide texts.
/// </summary>
public static class GameData
{
	/// <summary>
	/// Entity prefabs keyed by column 0 of EntityTable. A repeated ID would overwrite the earlier
	/// prefab, and Fill(EntityDB) would then add the later one once for each matching row.
	/// </summary>
	static readonly Dictionary<string, GameObject> entities = new Dictionary<string, GameObject>();
	/// <summary>
	/// Item components in ItemTable order; that order also gives each item its Rank.
	/// </summary>
	static readonly List<ItemData> items = new List<ItemData>();
	/// <summary>
	/// Cell prefab that also marks whether the prefabs are built: it is null until BuildPrefabs
	/// assigns it.
	/// </summary>
	static GameObject cell;

	// Entity table: ID, name, price, width, height, process cost, required researches, description.
	static readonly object[][] EntityTable =
	{
		new object[] { EntityDB.ConveyorID, "Conveyor", 10, 1, 1, 0, "", "Moves items along its two lanes." },
		new object[] { EntityDB.HandlerID, "Handler", 50, 1, 1, 0, "", "Carries items from the tile behind it to the tile in front." },
		new object[] { EntityDB.SmelterID, "Smelter", 500, 2, 2, 2, "", "Smelts ores and sand." },
		new object[] { EntityDB.IntermediateAssemblyID, "Intermediate Assembly", 800, 2, 2, 3, "", "Makes parts from ingots and wood." },
		new object[] { EntityDB.ProductMakerID, "Product Maker", 1500, 3, 2, 10, "", "Assembles finished products." },
		new object[] { EntityDB.ImporterID, "Importer", 300, 1, 1, 0, "", "Buys a raw item every 3 s onto a conveyor beside it. Wall." },
		new object[] { EntityDB.ExporterID, "Exporter", 300, 1, 1, 0, "", "Sells finished products a conveyor brings in. Wall." },
		new object[] { EntityDB.CleanRoomID, "Clean Room", 5000, 3, 3, 20, "CleanRoomTech", "Makes circuits." },
		new object[] { EntityDB.ResearchLabID, "Research Lab", 1000, 2, 2, 5, "", "Turns an item into research points in 10 s." },
		new object[] { EntityDB.SelectorStorageID, "Selector Storage", 800, 1, 1, 0, "AdvancedStorage", "Stores only its chosen item." },
		new object[] { EntityDB.GlobalInventoryOutputID, "Global Inventory Output", 1500, 1, 1, 0, "GlobalInventory", "Puts items from the global inventory onto a conveyor. Wall." },
		new object[] { EntityDB.GlobalInventoryInputID, "Global Inventory Input", 1500, 1, 1, 0, "GlobalInventory", "Stores items a conveyor brings in into the global inventory. Wall." },
		new object[] { EntityDB.StorageID, "Storage", 400, 1, 1, 0, "Logistics", "Stores 4 slots of 100 items." },
		new object[] { EntityDB.MediumStorageID, "Medium Storage", 1000, 2, 2, 0, "AdvancedStorage", "Stores 8 slots of 100 items." },
		new object[] { EntityDB.HugeStorageID, "Huge Storage", 2500, 3, 3, 0, "MassStorage", "Stores 16 slots of 100 items." },
		new object[] { EntityDB.ChemProcessorID, "Chemical Processor", 2000, 2, 2, 5, "Chemistry", "Makes plastic from oil." },
		new object[] { EntityDB.TerminatorID, "Terminator", 100, 1, 1, 0, "Logistics", "Destroys the items a conveyor brings in." },
		new object[] { EntityDB.TeleporterRecieverID, "Teleporter Receiver", 1500, 1, 1, 0, "Teleportation1", "Receives teleported items." },
		new object[] { EntityDB.TeleporterTrans1ID, "Teleporter Transmitter", 2000, 1, 1, 0, "Teleportation1", "Sends items to a receiver within 10 tiles." },
		new object[] { EntityDB.TeleporterTrans2ID, "Teleporter Transmitter II", 4000, 1, 1, 0, "Teleportation2", "Sends items to a receiver within 20 tiles." },
		new object[] { EntityDB.TeleporterTrans3ID, "Teleporter Transmitter III", 8000, 1, 1, 0, "Teleportation3", "Sends items to a receiver within 30 tiles." },
		new object[] { EntityDB.RecycleMachineID, "Recycle Machine", 2500, 2, 2, 5, "Recycling", "Turns scrap into a random special item." },
		new object[] { "Miner", "Miner", 500, 1, 1, 0, "", "Mines a random item about once a second." },
	};

	// Item table: ID, name, type, making machine, craft time, craft quantity, buy price, ingredients "ID:qty,...".
	static readonly object[][] ItemTable =
	{
		new object[] { ItemDB.IronOreID, "Iron Ore", ItemType.RawResource, EntityDB.ImporterID, 0f, 1, 10, "" },
		new object[] { ItemDB.CopperOreID, "Copper Ore", ItemType.RawResource, EntityDB.ImporterID, 0f, 1, 12, "" },
		new object[] { ItemDB.WoodLogID, "Wood Log", ItemType.RawResource, EntityDB.ImporterID, 0f, 1, 8, "" },
		new object[] { "Sand", "Sand", ItemType.RawResource, EntityDB.ImporterID, 0f, 1, 5, "" },
		new object[] { "Oil", "Crude Oil", ItemType.RawResource, EntityDB.ImporterID, 0f, 1, 15, "" },
		new object[] { "Scrap", "Scrap", ItemType.RawResource, EntityDB.ImporterID, 0f, 1, 3, "" },
		new object[] { ItemDB.IronIngotID, "Iron Ingot", ItemType.Intermediate, EntityDB.SmelterID, 3f, 1, 0, "IronOre:2" },
		new object[] { ItemDB.CopperIngotID, "Copper Ingot", ItemType.Intermediate, EntityDB.SmelterID, 3f, 1, 0, "CopperOre:2" },
		new object[] { "Glass", "Glass", ItemType.Intermediate, EntityDB.SmelterID, 3f, 1, 0, "Sand:2" },
		new object[] { ItemDB.WoodSheetID, "Wood Sheet", ItemType.Intermediate, EntityDB.IntermediateAssemblyID, 2f, 2, 0, "WoodLog:1" },
		new object[] { "IronPlate", "Iron Plate", ItemType.Intermediate, EntityDB.IntermediateAssemblyID, 3f, 1, 0, "IronIngot:1" },
		new object[] { "CopperWire", "Copper Wire", ItemType.Intermediate, EntityDB.IntermediateAssemblyID, 2f, 2, 0, "CopperIngot:1" },
		new object[] { "Plastic", "Plastic", ItemType.Intermediate, EntityDB.ChemProcessorID, 4f, 2, 0, "Oil:2" },
		new object[] { "Circuit", "Circuit", ItemType.Intermediate, EntityDB.CleanRoomID, 6f, 1, 0, "CopperWire:2,Plastic:1" },
		new object[] { "Gold", "Gold", ItemType.Special, EntityDB.RecycleMachineID, 5f, 1, 0, "" },
		new object[] { "RareMetal", "Rare Metal", ItemType.Special, EntityDB.RecycleMachineID, 5f, 1, 0, "" },
		new object[] { "WoodenChair", "Wooden Chair", ItemType.FinishedProduct, EntityDB.ProductMakerID, 4f, 1, 0, "WoodSheet:4" },
		new object[] { "Lamp", "Lamp", ItemType.FinishedProduct, EntityDB.ProductMakerID, 5f, 1, 0, "Glass:1,CopperWire:1,IronPlate:1" },
		new object[] { "Toolbox", "Toolbox", ItemType.FinishedProduct, EntityDB.ProductMakerID, 5f, 1, 0, "IronPlate:3,Plastic:1" },
		new object[] { "Jewelry", "Jewelry", ItemType.FinishedProduct, EntityDB.ProductMakerID, 6f, 1, 0, "Gold:1,CopperWire:1" },
		new object[] { "Computer", "Computer", ItemType.FinishedProduct, EntityDB.ProductMakerID, 10f, 1, 0, "Circuit:2,Plastic:2,Glass:1" },
	};

	// Research table: ID, name, cost, required researches, description.
	static readonly string[][] ResearchTable =
	{
		new[] { "Logistics", "Logistics", "100", "", "Unlocks the storage and the terminator." },
		new[] { "FinancialAid", "Financial Aid", "300", "Logistics", "Unlocks loans." },
		new[] { "ExtendedLoans", "Extended Loans", "1000", "FinancialAid", "Loans run twice as long." },
		new[] { "LowInterest", "Low Interest", "2500", "ExtendedLoans", "Loans cost half the interest." },
		new[] { "AdvancedStorage", "Advanced Storage", "400", "Logistics", "Unlocks the medium and the selector storage." },
		new[] { "MassStorage", "Mass Storage", "1200", "AdvancedStorage", "Unlocks the huge storage." },
		new[] { "Chemistry", "Chemistry", "500", "Logistics", "Unlocks the chemical processor." },
		new[] { "CleanRoomTech", "Clean Room", "1500", "Chemistry", "Unlocks the clean room." },
		new[] { "Recycling", "Recycling", "600", "Logistics", "Unlocks the recycle machine." },
		new[] { "Teleportation1", "Teleportation", "2000", "AdvancedStorage", "Unlocks the teleporter receiver and transmitter." },
		new[] { "Teleportation2", "Teleportation II", "4000", "Teleportation1", "Unlocks the transmitter II." },
		new[] { "Teleportation3", "Teleportation III", "8000", "Teleportation2", "Unlocks the transmitter III." },
		new[] { "GlobalInventory", "Global Inventory", "1500", "AdvancedStorage", "Unlocks the global inventory and its input and output." },
		new[] { "AreaOptimization1", "Area Optimization", "2000", "GlobalInventory", "Global inventory: 4 slots." },
		new[] { "AreaOptimization2", "Area Optimization II", "4000", "AreaOptimization1", "Global inventory: 8 slots." },
		new[] { "AreaOptimization3", "Area Optimization III", "8000", "AreaOptimization2", "Global inventory: 16 slots." },
		new[] { "AdvancedStacking1", "Advanced Stacking", "2500", "GlobalInventory", "Global inventory slots hold 200." },
		new[] { "AdvancedStacking2", "Advanced Stacking II", "5000", "AdvancedStacking1", "Global inventory slots hold 400." },
		new[] { "AdvancedStacking3", "Advanced Stacking III", "10000", "AdvancedStacking2", "Global inventory slots hold 800." },
	};

	/// <summary>
	/// Quick start text that Fill(MainMenuManager) wraps in a TextAsset; the \n sequences split it
	/// into one paragraph per topic.
	/// </summary>
	const string Tutorial =
		"Money, day and research points are shown on the control bar.\n" +
		"Build: choose a machine in the machine panels (Space gives a conveyor). It follows the mouse, red where it cannot stand; R turns it, left click places it and charges its price, right click drops it.\n" +
		"Importers, exporters and the global inventory machines stand on walls, all others on the floor.\n" +
		"Right click a placed machine to take it back into stock; a machine from stock costs a tenth of its price.\n" +
		"Click a machine to see it: Import, Smelt, Produce, Make or Select choose its item, Stop clears it, Rotate (or R) turns a conveyor or handler.\n" +
		"Importers buy a raw item every 3 s onto a conveyor beside them. Handlers carry items from the tile behind them to the tile in front. Machines craft when their ingredients are in. Exporters sell finished products a conveyor brings in.\n" +
		"Research labs turn items into research points; spend them in the tech tree to unlock machines, loans and the global inventory.\n" +
		"Mouse wheel zooms, W A S D or the screen edge moves the view, Escape opens the pause menu.";

	/// <summary>
	/// Notes text that Fill(MainMenuManager) wraps in a TextAsset alongside the tutorial.
	/// </summary>
	const string ImportantNotes =
		"New Game: Normal starts without research points, Research Plus with 50000.\n" +
		"Save from the pause menu (Escape) by name; the game also saves itself every 10 minutes as Auto_Save_1 to 3.\n" +
		"Load and delete saves here in the Load menu.";

	/// <summary>
	/// Builds the cell, item and entity prefabs, and does nothing if they already exist, so any
	/// number of Fill calls share one set.
	/// </summary>
	public static void BuildPrefabs()
	{
		// Unity's == treats a destroyed object as null, so a destroyed cell prefab leads to a full
		// rebuild.
		if (cell != null)
		{
			return;
		}
		// Clears both collections so that a rebuild does not keep stale prefabs next to new ones.
		entities.Clear();
		items.Clear();
		// cell is assigned before the tables are read, so a call made during this build returns at
		// the guard.
		cell = BuildCell();
		foreach (object[] row in ItemTable)
		{
			items.Add(BuildItem(row));
		}
		// Rank is 1-based by table position: Iron Ore gets 1 and Computer, the 21st row, gets 21.
		for (int i = 0; i < items.Count; i++)
		{
			items[i].Rank = i + 1;
		}
		// Entities come after items, though no entity reads the item list here.
		foreach (object[] row in EntityTable)
		{
			entities[(string)row[0]] = BuildEntity(row);
		}
	}

	/// <summary>
	/// Puts the 23 entity Placeables into a new list in EntityTable order. The list holds the
	/// prefab components themselves, not copies.
	/// </summary>
	public static void Fill(EntityDB db)
	{
		BuildPrefabs();
		db.AllEntities = new List<Placeable>();
		foreach (object[] row in EntityTable)
		{
			db.AllEntities.Add(entities[(string)row[0]].GetComponent<Placeable>());
		}
	}

	public static void Fill(ItemDB db)
	{
		BuildPrefabs();
		// Gives the database a new list, so adding or removing entries there leaves the cached
		// list alone. The ItemData components are still the shared prefab ones.
		db.AllItems = new List<ItemData>(items);
	}

	/// <summary>
	/// Builds a new ResearchData for each table row on every call. This needs no prefabs, so it
	/// does not call BuildPrefabs.
	/// </summary>
	public static void Fill(ResearchDB db)
	{
		db.AllResearches = new List<ResearchData>();
		foreach (string[] row in ResearchTable)
		{
			ResearchData research = new ResearchData();
			research.ID = row[0];
			research.Name = row[1];
			// int.Parse throws if a cost column is not a whole number.
			research.ResearchCost = int.Parse(row[2]);
			// An empty column becomes an empty array, because "".Split(',') would give a
			// one-element array holding an empty string. "Logistics" gives a one-element array.
			research.RequiredResearches = row[3] == "" ? new string[0] : row[3].Split(',');
			research.Description = row[4];
			// The icon key is "Research" plus the ID, for example "ResearchLogistics".
			research.sptResearch = Kit.Sprite("Research" + row[0]);
			db.AllResearches.Add(research);
		}
	}

	public static void Fill(PoolManager pool)
	{
		BuildPrefabs();
		// The pool's ore prefab is the Machinery component on the Miner prefab, looked up by the
		// literal key "Miner".
		pool.ironOrePrefab = entities["Miner"].GetComponent<Machinery>();
		pool.conveyorPrefab = entities[EntityDB.ConveyorID].GetComponent<Conveyor>();
	}

	/// <summary>
	/// Gives the map the shared cell prefab and the wall, floor and decoration sprites, all looked
	/// up by name through Kit.Sprite.
	/// </summary>
	public static void Fill(GameMapManager_2d map)
	{
		BuildPrefabs();
		map.cellPrefab = cell;
		map.NorthWallSprite = Kit.Sprite("NorthWall");
		map.SouthWallSprite = Kit.Sprite("SouthWall");
		map.EastWallSprite = Kit.Sprite("EastWall");
		map.WestWallSprite = Kit.Sprite("WestWall");
		map.NorthEastCornerWallSprite = Kit.Sprite("NorthEastCornerWall");
		map.NorthWestCornerWallSprite = Kit.Sprite("NorthWestCornerWall");
		map.SouthEastCornerWallSprite = Kit.Sprite("SouthEastCornerWall");
		map.SouthWestCornerWallSprite = Kit.Sprite("SouthWestCornerWall");
		map.SouthWestOutterCornerWallSprite = Kit.Sprite("SouthWestOuterCornerWall");
		map.SouthEastOutterCornerWallSprite = Kit.Sprite("SouthEastOuterCornerWall");
		map.NorthWestOutterCornerWallSprite = Kit.Sprite("NorthWestOuterCornerWall");
		map.NorthEastOutterCornerWallSprite = Kit.Sprite("NorthEastOuterCornerWall");
		map.floor = Kit.Sprite("floor");
		map.floorB = Kit.Sprite("floorB");
		map.NorthFloorSprite = Kit.Sprite("NorthFloor");
		map.SouthFloorSprite = Kit.Sprite("SouthFloor");
		map.EastFloorSprite = Kit.Sprite("EastFloor");
		map.WestFloorSprite = Kit.Sprite("WestFloor");
		map.NorthEastCornerFloorSprite = Kit.Sprite("NorthEastCornerFloor");
		map.NorthWestCornerFloorSprite = Kit.Sprite("NorthWestCornerFloor");
		map.SouthEastCornerFloorSprite = Kit.Sprite("SouthEastCornerFloor");
		map.SouthWestCornerFloorSprite = Kit.Sprite("SouthWestCornerFloor");
		map.SouthWestOutterCornerFloorSprite = Kit.Sprite("SouthWestOuterCornerFloor");
		map.SouthEastOutterCornerFloorSprite = Kit.Sprite("SouthEastOuterCornerFloor");
		map.NorthWestOutterCornerFloorSprite = Kit.Sprite("NorthWestOuterCornerFloor");
		map.NorthEastOutterCornerFloorSprite = Kit.Sprite("NorthEastOuterCornerFloor");
		// The last decoration is drawn most often, so it is the plain floor.
		map.FloorStuff = new Sprite[] { Kit.Sprite("FloorCrate"), Kit.Sprite("FloorBarrel"), Kit.Sprite("FloorStain"), Kit.Sprite("floor") };
	}

	/// <summary>
	/// Adds an AudioSource only when none exists, so a repeated Fill does not stack sources. The
	/// second Kit.Clip argument differs per clip.
	/// </summary>
	public static void Fill(UIAudioManager a)
	{
		if (a.GetComponent<AudioSource>() == null)
		{
			a.gameObject.AddComponent<AudioSource>();
		}
		a.HoverClip = Kit.Clip("Hover", 0.1f);
		a.ClickClip = Kit.Clip("Click", 0.1f);
		a.EntityPlacement = Kit.Clip("EntityPlacement", 0.3f);
		a.EntityRemove = Kit.Clip("EntityRemove", 0.3f);
	}

	/// <summary>
	/// Same AudioSource check as the UI audio. The three tracks get different Kit.Clip arguments.
	/// </summary>
	public static void Fill(MusicManager m)
	{
		if (m.GetComponent<AudioSource>() == null)
		{
			m.gameObject.AddComponent<AudioSource>();
		}
		m.MusicTracks = new AudioClip[] { Kit.Clip("Track1", 20f), Kit.Clip("Track2", 25f), Kit.Clip("Track3", 30f) };
	}

	public static void Fill(ObjectivesManager o)
	{
		// The objective item IDs must match ItemTable IDs such as "WoodenChair" and "Computer".
		o.itemsObjectives = new ItemObjective[]
		{
			Objective("First Furniture", "Sell 10 wooden chairs.", "WoodenChair", 10),
			Objective("Light Up", "Sell 20 lamps.", "Lamp", 20),
			Objective("Toolmaker", "Sell 20 toolboxes.", "Toolbox", 20),
			Objective("High Tech", "Sell 10 computers.", "Computer", 10),
		};
	}

	public static void Fill(MainMenuManager m)
	{
		// The TextAssets are created from the constant strings, and each gets its name set right
		// after.
		m.TutorialText = new TextAsset(Tutorial);
		m.TutorialText.name = "QuickStartGuide";
		m.ImportantNotesText = new TextAsset(ImportantNotes);
		m.ImportantNotesText.name = "ImportantNotes";
	}

	static ItemObjective Objective(string title, string description, string itemID, int quantity)
	{
		ItemObjective objective = new ItemObjective();
		objective.Title = title;
		objective.Description = description;
		objective.ItemID = itemID;
		objective.RequiredQuantity = quantity;
		return objective;
	}

	/// <summary>
	/// Builds the map cell prefab. It needs a layer named "Tile", because LayerMask.NameToLayer
	/// returns -1 for an unknown name.
	/// </summary>
	static GameObject BuildCell()
	{
		GameObject go = Host.CreatePrefab("Cell");
		go.layer = LayerMask.NameToLayer("Tile");
		go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("floor");
		// A one-by-one collider covers exactly one tile for pointer hits.
		go.AddComponent<BoxCollider2D>().size = Vector2.one;
		GridPointData data = go.AddComponent<GridPointData>();
		// The cell also stores both floor variants on its GridPointData.
		data.floor = Kit.Sprite("floor");
		data.floorB = Kit.Sprite("floorB");
		return go;
	}

	/// <summary>
	/// Builds one item prefab from an ItemTable row. Each cast must match the boxed type in that
	/// column: column 4 must hold a float like 0f, and an int there makes the unboxing cast throw
	/// InvalidCastException.
	/// </summary>
	static ItemData BuildItem(object[] row)
	{
		string id = (string)row[0];
		ItemType type = (ItemType)row[2];
		GameObject go = Host.CreatePrefab(id);
		// Needs a layer named "Item" to be registered, as the cell needs "Tile".
		go.layer = LayerMask.NameToLayer("Item");
		go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(id);
		// The item collider is a 0.3 square, smaller than a tile.
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
		ItemData item = go.AddComponent<ItemData>();
		item.ID = id;
		item.Name = (string)row[1];
		item.itemType = type;
		item.ItemMakingMachineID = (string)row[3];
		item.CraftTime = (float)row[4];
		item.CraftQuantity = (int)row[5];
		item.BuyPrice = (int)row[6];
		// Items never require research here; only machines and researches do.
		item.RequiredResearches = new string[0];
		item.Ingredients = new List<IDQuantityRecord>();
		// "CopperWire:2,Plastic:1" gives the records (CopperWire, 2) and (Plastic, 1).
		// RemoveEmptyEntries turns "" into no ingredients.
		foreach (string part in ((string)row[7]).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			// An entry without a colon makes idQuantity[1] throw IndexOutOfRangeException, and a
			// non-numeric quantity makes int.Parse throw.
			string[] idQuantity = part.Split(':');
			IDQuantityRecord record = new IDQuantityRecord();
			record.ItemID = idQuantity[0];
			record.Quantity = int.Parse(idQuantity[1]);
			item.Ingredients.Add(record);
		}
		// Research value and decay by type; each base value lies above its minimum (4 + 20 / decay).
		switch (type)
		{
			case ItemType.RawResource:
				// Raw resources: 20 with decay 4.
				item.BaseResearchValue = 20;
				item.ResearchDecayRate = 4;
				break;
			case ItemType.Intermediate:
				// Intermediates: 40 with decay 3.
				item.BaseResearchValue = 40;
				item.ResearchDecayRate = 3;
				break;
			// Special items and finished products both fall here: 100 with decay 2.
			default:
				item.BaseResearchValue = 100;
				item.ResearchDecayRate = 2;
				break;
		}
		return item;
	}

	/// <summary>
	/// Builds one machine prefab from an EntityTable row. The switch on ID picks the Machinery
	/// component, its sprites and its rotation mode; the shared tail then sets cost, research and
	/// accepted items.
	/// </summary>
	static GameObject BuildEntity(object[] row)
	{
		string id = (string)row[0];
		int width = (int)row[3];
		int height = (int)row[4];
		GameObject go = Host.CreatePrefab(id);
		go.layer = LayerMask.NameToLayer("PlacedEntity");
		// The collider spans width by height tiles, for example 3 by 2 for the Product Maker.
		go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);

		Placeable placeable = go.AddComponent<Placeable>();
		placeable.ID = id;
		placeable.Name = (string)row[1];
		placeable.Price = (int)row[2];
		placeable.Description = (string)row[7];
		placeable.Icon = Kit.Sprite(id);
		placeable.pointsOccubiedByEntity = new List<GridPointData>();
		// NoRotation is the default. The conveyor and handler change it to SimpleRotation, wall
		// machines to AutoRotate and the Product Maker to HorizontalVerticalMode.
		placeable.RotationMode = MachineSpriteRotationMode.NoRotation;

		Machinery machinery;
		switch (id)
		{
			case EntityDB.ConveyorID:
				machinery = BuildConveyor(go, placeable);
				break;
			case EntityDB.HandlerID:
				machinery = BuildHandler(go, placeable);
				break;
			case EntityDB.ImporterID:
			case EntityDB.GlobalInventoryOutputID:
				Importer importer = go.AddComponent<Importer>();
				// The Importer and the Global Inventory Output share the Importer component and
				// differ only in this type.
				importer.type = id == EntityDB.ImporterID ? ImporterType.NormalInput : ImporterType.GlobalInventoryOutput;
				// No supply item is set until the player chooses one.
				importer.supplyItem = string.Empty;
				go.AddComponent<AudioSource>().clip = Kit.Clip("Import", 0.5f);
				machinery = importer;
				BuildWallSprites(go, placeable);
				break;
			case EntityDB.ExporterID:
			case EntityDB.GlobalInventoryInputID:
			case EntityDB.TerminatorID:
				Exporter exporter = go.AddComponent<Exporter>();
				// Exporter ID gives Exporter, Terminator ID gives Terminator, and the remaining
				// case, Global Inventory Input, gives GlobalInventoryInput.
				exporter.type = id == EntityDB.ExporterID ? ExporterType.Exporter : id == EntityDB.TerminatorID ? ExporterType.Terminator : ExporterType.GlobalInventoryInput;
				machinery = exporter;
				// The terminator stands on the floor with one sprite. The exporter and the global
				// input stand on walls.
				if (id == EntityDB.TerminatorID)
				{
					BuildSprite(go, id);
				}
				else
				{
					BuildWallSprites(go, placeable);
				}
				break;
			case EntityDB.StorageID:
			case EntityDB.MediumStorageID:
			case EntityDB.HugeStorageID:
			case EntityDB.SelectorStorageID:
				Storage storage = go.AddComponent<Storage>();
				// Medium gets 8 slots, Huge 16, and both the plain and the selector storage 4.
				storage.NumberOfSlots = id == EntityDB.MediumStorageID ? 8 : id == EntityDB.HugeStorageID ? 16 : 4;
				storage.IsSelector = id == EntityDB.SelectorStorageID;
				storage.storageContent = new List<StorageSlot>();
				machinery = storage;
				BuildSprite(go, id);
				break;
			case EntityDB.TeleporterRecieverID:
			case EntityDB.TeleporterTrans1ID:
			case EntityDB.TeleporterTrans2ID:
			case EntityDB.TeleporterTrans3ID:
				Teleporter teleporter = go.AddComponent<Teleporter>();
				teleporter.teleType = id == EntityDB.TeleporterRecieverID ? TeleporterType.Reciever : TeleporterType.Sender;
				teleporter.TeleporterRadius = id == EntityDB.TeleporterTrans2ID ? 20 : id == EntityDB.TeleporterTrans3ID ? 30 : 10;
				machinery = teleporter;
				BuildSprite(go, id);
				break;
			case EntityDB.ResearchLabID:
				machinery = go.AddComponent<ResearchLab>();
				BuildSprite(go, id).AddComponent<Animator>().runtimeAnimatorController = WorkingController();
				go.AddComponent<AudioSource>().clip = Kit.Clip("Research", 2f);
				break;
			case EntityDB.RecycleMachineID:
				machinery = go.AddComponent<RecycleMachine>();
				BuildSprite(go, id).AddComponent<Animator>().runtimeAnimatorController = WorkingController();
				break;
			case "Miner":
				Miner miner = go.AddComponent<Miner>();
				// The miner starts with an empty prefab array.
				miner.ironPrefab = new Transform[0];
				machinery = miner;
				BuildSprite(go, id);
				break;
			default:
				// Reached by the Smelter, Intermediate Assembly, Product Maker, Clean Room and
				// Chemical Processor.
				machinery = go.AddComponent<ProductionMachine>();
				go.AddComponent<AudioSource>().clip = Kit.Clip("Machine", 2f);
				if (id == EntityDB.ProductMakerID)
				{
					// A 3x2 machine that stands across when facing north or south.
					placeable.RotationMode = MachineSpriteRotationMode.HorizontalVerticalMode;
					BuildSprite(go, id + "_Horizontal", "Sprite_Horizontal").AddComponent<Animator>().runtimeAnimatorController = WorkingController();
					GameObject vertical = BuildSprite(go, id + "_Vertical", "Sprite_Vertical");
					vertical.AddComponent<Animator>().runtimeAnimatorController = WorkingController();
					// Only the horizontal sprite shows at first; the vertical one starts inactive.
					vertical.SetActive(false);
				}
				else
				{
					BuildSprite(go, id).AddComponent<Animator>().runtimeAnimatorController = WorkingController();
				}
				break;
		}
		// Column 5 is the process cost, and column 6 is a comma-separated research list where ""
		// gives an empty array, as in Fill(ResearchDB).
		machinery.ProcessCost = (int)row[5];
		machinery.RequiredResearches = (string)row[6] == "" ? new string[0] : ((string)row[6]).Split(',');
		// Every machine starts with an empty accepted-items list.
		machinery.AcceptedItems = new List<string>();
		return go;
	}

	/// <summary>
	/// Adds a named child with a sprite and returns it so callers can attach an Animator. The child
	/// takes the parent's layer, so pointer hits on it find the same layer as the machine.
	/// </summary>
	static GameObject BuildSprite(GameObject root, string sprite, string name = "Sprite")
	{
		GameObject go = Kit.Obj(name, root.transform);
		go.layer = root.layer;
		go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(sprite);
		return go;
	}

	// Wall machines pick one of four sprites from the wall they stand on.
	static void BuildWallSprites(GameObject root, Placeable placeable)
	{
		// The machine is flagged as wall-placeable, and AutoRotate has its facing set from the
		// wall.
		placeable.RotationMode = MachineSpriteRotationMode.AutoRotate;
		placeable.isWallPlacebale = true;
		foreach (string side in new[] { "North", "South", "East", "West" })
		{
			// Only the North child is active to begin with; the others are built inactive.
			BuildSprite(root, placeable.ID + "_" + side, "Sprite_" + side).SetActive(side == "North");
		}
	}

	static Machinery BuildConveyor(GameObject go, Placeable placeable)
	{
		placeable.RotationMode = MachineSpriteRotationMode.SimpleRotation;
		Conveyor conveyor = go.AddComponent<Conveyor>();
		GameObject sprite = BuildSprite(go, EntityDB.ConveyorID);
		// The belt controller has one state with no transitions, so it stays in "Belt".
		RuntimeAnimatorController belt = new RuntimeAnimatorController();
		belt.name = "Belt";
		belt.AddState("Belt", 1f);
		sprite.AddComponent<Animator>().runtimeAnimatorController = belt;
		// Facing north the right lane is east of the centre; the slots turn with the sprite.
		BuildSlot(sprite, placeable, "LeftSlot", -0.25f);
		// With a width of 0.5 at x = -0.25 and 0.25, the two slots cover -0.5..0 and 0..0.5, the
		// whole tile width between them.
		BuildSlot(sprite, placeable, "RightSlot", 0.25f);
		return conveyor;
	}

	static void BuildSlot(GameObject sprite, Placeable placeable, string name, float x)
	{
		// The slot is a child of the sprite, not of the root, so rotating the sprite also moves
		// the slots.
		GameObject slot = Kit.Obj(name, sprite.transform, new Vector3(x, 0, 0));
		slot.layer = sprite.layer;
		slot.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
		// The forwarder points back to the conveyor's Placeable.
		slot.AddComponent<ConveyorSlotEventForwarder>().ParentConveyor = placeable;
	}

	static Machinery BuildHandler(GameObject go, Placeable placeable)
	{
		placeable.RotationMode = MachineSpriteRotationMode.SimpleRotation;
		Handler handler = go.AddComponent<Handler>();
		GameObject sprite = BuildSprite(go, EntityDB.HandlerID);
		// The hand is a child of the handler sprite, so it rotates with the handler.
		GameObject hand = BuildSprite(sprite, "HandlerArm", "Hand");
		// 180 degrees matches the rest state of ArmController, so the arm is already at rest
		// before the Animator first runs.
		hand.transform.localRotation = Quaternion.Euler(0, 0, 180);
		hand.AddComponent<Animator>().runtimeAnimatorController = ArmController();
		hand.AddComponent<HandlerArmController>();
		handler.handlerHand = hand.transform;
		// The carried item sits 0.75 along the hand.
		handler.ItemYPosInTheHand = 0.75f;
		return handler;
	}

	// The arm rests at 180 (behind), turns to 0 (in front) while Handle is set and reports it, and
	// turns back to exactly 180 when Handle is cleared.
	static RuntimeAnimatorController ArmController()
	{
		RuntimeAnimatorController arm = new RuntimeAnimatorController();
		arm.name = "HandlerArm";
		AnimatorState rest = arm.AddState("defaultState", 1f);
		rest.RotateZFrom = 180f;
		rest.RotateZTo = 180f;
		AnimatorState turn = arm.AddState("armAnim", 0.5f);
		turn.Loop = false;
		turn.RotateZFrom = 180f;
		turn.RotateZTo = 0f;
		turn.EndEvent = "FinishedRotating";
		AnimatorState back = arm.AddState("armBack", 0.5f);
		back.Loop = false;
		back.RotateZFrom = 0f;
		back.RotateZTo = 180f;
		// Each transition fires when the Handle bool takes the given value: true moves rest to
		// turn, false moves turn to back, and true again moves back to turn.
		arm.AddTransition("defaultState", "armAnim", "Handle", true);
		arm.AddTransition("armAnim", "armBack", "Handle", false);
		arm.AddTransition("armBack", "armAnim", "Handle", true);
		return arm;
	}

	/// <summary>
	/// Returns a new two-state controller on each call, so every machine sprite gets its own
	/// instance. The Working bool moves it between Idle and Working in both directions.
	/// </summary>
	static RuntimeAnimatorController WorkingController()
	{
		RuntimeAnimatorController machine = new RuntimeAnimatorController();
		machine.name = "Machine";
		machine.AddState("Idle", 1f);
		machine.AddState("Working", 1f);
		machine.AddTransition("Idle", "Working", "Working", true);
		machine.AddTransition("Working", "Idle", "Working", false);
		return machine;
	}
}
