/*
 * Builds the Game scene in code. Build is the only entry point, and it calls the other static
 * methods in a set order because later steps use objects made by earlier ones: the filled EntityDB
 * for prefabs, the HUD and ControlBar found by name under the canvas, and the buying-info manager
 * passed to every machine button. Each builder creates objects through Kit and positions them in
 * local coordinates of a canvas sized 1920 by 1080. It then stores the new Text, Image and Button
 * references in fields of the manager components that read them at run time. Two static caches,
 * blockMap and itemUIPrefab, are filled on first use and reused afterwards.
 */
using System.Collections.Generic;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Game scene: cameras, managers, the map, the HUD and control bar, the entity, storage,
/// buying-info and overlay panels, the pause menu and the block unlock buttons, wired as the
/// scripts use them.
/// </summary>
public static class GameScene
{
	// Three blocks a row fit in 110 tiles; the fourth row reaches row 109, whose walls look one row further up
	const int MapWidth = 110;
	/// <summary>
	/// Two rows taller than MapWidth; together with MapWidth this sizes both the map grid and the
	/// grid BlockCenter uses, so the two must stay in step.
	/// </summary>
	const int MapHeight = 112;
	/// <summary>
	/// Twelve buttons, one per block: BlockCenter puts three blocks in a row, so indices 0 to 11
	/// cover four rows.
	/// </summary>
	const int UnlockButtonCount = 12;
	/// <summary>
	/// Used for the length of both loan arrays below; LoanManager indexes txtLoans and btnTakeLoans
	/// with the same slot number.
	/// </summary>
	const int LoanSlots = 3;
	/// <summary>
	/// One text slot per global inventory entry, laid out 110 units apart starting at x = -900.
	/// </summary>
	const int GlobalInventorySlotCount = 16;

	/// <summary>
	/// Must run once per scene load, before any of the managers start using the references it
	/// assigns.
	/// </summary>
	public static void Build()
	{
		// Runs first, ahead of every GameData.Fill call and every prefab lookup below.
		GameData.BuildPrefabs();

		// Cameras
		GameObject cameraObject = Kit.Obj("Main Camera", null, new Vector3(0, 0, -10));
		cameraObject.tag = "MainCamera";
		// The main camera gets a CamControl2d further down; both cameras start with the same
		// orthographic size so a screenshot frames what the player sees.
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 10;
		Camera shotCamera = Kit.Obj("ScreenShotCamera", null, new Vector3(0, 0, -10)).AddComponent<Camera>();
		shotCamera.orthographic = true;
		shotCamera.orthographicSize = 10;
		// A disabled Unity camera does not render on its own each frame, so this camera draws only
		// when it is rendered explicitly.
		shotCamera.enabled = false;
		// CamControl2d receives the screenshot camera here; GameDataManager and SaveManager are
		// given the same camera below.
		cameraObject.AddComponent<CamControl2d>().ScreenShotCamera = shotCamera;

		Kit.Obj("EventSystem").AddComponent<EventSystem>();
		Kit.Obj("FPSDisplay").AddComponent<FPSDisplay>();
		Kit.Obj("SteamStatsAndAchievements").AddComponent<SteamStatsAndAchievements>();

		// Data managers
		GameDataManager data = Kit.Obj("GameDataManager").AddComponent<GameDataManager>();
		data.MainCamera = camera;
		data.ScreenShotCamera = shotCamera;
		data.SecondsPerDay = 60;
		data.Money = 50000;
		EntityDB entityDB = Kit.Obj("EntityDB").AddComponent<EntityDB>();
		// Each database is filled right after it is created, so the lookups further down
		// (getEntityByID, AllItems, AllEntities, AllResearches) see complete data.
		GameData.Fill(entityDB);
		ItemDB itemDB = Kit.Obj("ItemDB").AddComponent<ItemDB>();
		GameData.Fill(itemDB);
		ResearchDB researchDB = Kit.Obj("ResearchDB").AddComponent<ResearchDB>();
		GameData.Fill(researchDB);
		LoanManager loans = Kit.Obj("LoanManager").AddComponent<LoanManager>();
		ObjectivesManager objectives = Kit.Obj("ObjectivesManager").AddComponent<ObjectivesManager>();
		GameData.Fill(objectives);
		PoolManager pool = Kit.Obj("PoolManager").AddComponent<PoolManager>();
		GameData.Fill(pool);

		// The grid size is set before Fill so the map is filled with the intended dimensions.
		GameMapManager_2d map = Kit.Obj("GridRoot").AddComponent<GameMapManager_2d>();
		map.gridWidth = MapWidth;
		map.gridHeight = MapHeight;
		GameData.Fill(map);
		// The view starts on block 7, the middle block of the third row
		cameraObject.transform.position = BlockCenter(map, 7) + new Vector3(0, 0, -10);
		// Keeps the screenshot camera aligned with the main camera's starting view.
		shotCamera.transform.position = cameraObject.transform.position;

		GameObject uiAudioObject = Kit.Obj("UIAudioManager");
		uiAudioObject.AddComponent<AudioSource>();
		UIAudioManager uiAudio = uiAudioObject.AddComponent<UIAudioManager>();
		GameData.Fill(uiAudio);
		GameObject musicObject = Kit.Obj("MusicManager");
		musicObject.AddComponent<AudioSource>();
		MusicManager music = musicObject.AddComponent<MusicManager>();
		GameData.Fill(music);

		GUIManager2d gui = Kit.Obj("GUIManager2d").AddComponent<GUIManager2d>();
		gui.poolMgr = pool;
		// This lookup needs entityDB to be filled already, which happened above.
		gui.ConveyorPrefab = entityDB.getEntityByID(EntityDB.ConveyorID).gameObject;
		gui.TilePrice = 160;
		gui.AreaWidth = 4;
		gui.AreaHeight = 4;

		// Creates its own WorldCanvas object rather than using the screen canvas made below.
		BuildUnlockButtons(map);

		Transform canvas = Kit.UI("Canvas", null, 1920, 1080);
		BuildHud(canvas, gui, data, uiAudio);
		// Built before the control bar because every machine button there takes this manager for
		// its hover handlers.
		EntityBuyingInfoUIManager buyingInfo = BuildBuyingInfo(canvas);
		// Must come before BuildLayoutPanel, which parents the layout button to
		// controls.transform, and before BuildOverlay, which finds "ControlBar" by name.
		MainControlsManager controls = BuildControlBar(canvas, gui, entityDB, loans, objectives, buyingInfo);
		BuildLayoutPanel(canvas, gui, controls);
		BuildEntityPanel(canvas, itemDB);
		BuildStoragePanel(canvas, entityDB);
		BuildOverlay(canvas, itemDB, researchDB);

		MenuScene.BuildConfirmation(canvas);
		// The menu button below uses canvas.Find("HUD"), so BuildHud must already have run.
		MainMenuManager menu = MenuScene.BuildMenu(canvas, false);
		Btn("MenuButton", canvas.Find("HUD"), "Menu", menu.btnMainMenuPressed, 860, 500);

		SaveManager save = Kit.Obj("SaveManager").AddComponent<SaveManager>();
		save.MainCamera = camera;
		save.ScreenShotCamera = shotCamera;
		// SaveManager reuses the menu's loading overlay instead of building its own.
		save.LoadingOverlay = menu.LoadingOverlay;
	}

	// World position of the centre of a map block, as GameMapManager_2d.SetupNewMap lays them out
	static Vector3 BlockCenter(GameMapManager_2d mapManager, int block)
	{
		// Builds the lookup once and reuses it. Later calls ignore mapManager, so the ScreenRect
		// used is the one from the first call.
		if (blockMap == null)
		{
			RectGrid<GameObject> grid = RectGrid<GameObject>.Rectangle(MapWidth, MapHeight);
			// A 1-by-1 cell map centred in the window and turned to 3D XY positions; indexing it
			// with a grid point gives that cell's world position.
			blockMap = new RectMap(new Vector2(1, 1)).WithWindow(mapManager.ScreenRect).AlignMiddleCenter(grid).To3DXY();
		}
		// Column offset 35 per block plus 15, row offset 28 per block plus 10, on top of a 5-cell
		// margin. Block 7: 7 % 3 = 1 gives x = 5 + 35 + 15 = 55, and 7 / 3 = 2 gives y = 5 + 56 +
		// 10 = 71. Block 11 gives (90, 99).
		return blockMap[new RectPoint(5 + 35 * (block % 3) + 15, 5 + 28 * (block / 3) + 10)];
	}

	/// <summary>
	/// Shared static cache filled by the first BlockCenter call; it stays set for later builds.
	/// </summary>
	static IMap3D<RectPoint> blockMap;

	// One world-space unlock button over each block; block 7 starts unlocked, so its button starts hidden
	static void BuildUnlockButtons(GameMapManager_2d map)
	{
		GameObject worldCanvas = Kit.Obj("WorldCanvas");
		WorldUIManager world = worldCanvas.AddComponent<WorldUIManager>();
		// The array index matches the block index passed to btnUnlockPressed and to BlockCenter.
		world.UnlockBlockButtons = new Button[UnlockButtonCount];
		for (int i = 0; i < UnlockButtonCount; i++)
		{
			// Each button is placed over the centre of its block in world space, not in canvas
			// coordinates.
			RectTransform rect = Kit.UI("UnlockButton" + i, worldCanvas.transform, 4, 2);
			rect.position = BlockCenter(map, i);
			// The label is the button's own graphic, so the label lookup also finds it while the button is hidden
			Text label = rect.gameObject.AddComponent<Text>();
			Button button = rect.gameObject.AddComponent<Button>();
			// With no Image, the label Text acts as the button's target graphic for its colour
			// transitions.
			button.targetGraphic = label;
			rect.gameObject.AddComponent<ButtonAudio>();
			// A copy per iteration; capturing i directly would give every listener the loop's
			// final value, 12.
			int index = i;
			button.onClick.AddListener(() => world.btnUnlockPressed(index));
			world.UnlockBlockButtons[i] = button;
		}
		// Hidden after the loop so index 7 still has a button in the array.
		world.UnlockBlockButtons[7].gameObject.SetActive(false);
	}

	static void BuildHud(Transform canvas, GUIManager2d gui, GameDataManager data, UIAudioManager uiAudio)
	{
		// Named "HUD" so Build can later find it with canvas.Find to attach the menu button.
		RectTransform hud = Kit.UI("HUD", canvas, 1920, 1080);
		gui.txtMoney = Txt("txtMoney", hud, -860, 500);
		gui.txtDays = Txt("txtDays", hud, -740, 500);
		gui.txtResearchPoints = Txt("txtResearchPoints", hud, -620, 500);
		// The four speed buttons sit in one row at y = 500, 100 units apart; the two sound buttons
		// sit one row lower at y = 460.
		Btn("SpeedButton", hud, "x3", data.ChangeSpeed, 400, 500);
		Btn("SlowSpeedButton", hud, "Slow", data.SlowGame, 500, 500);
		Btn("NormalSpeedButton", hud, "Normal", data.NormalSpeedGame, 600, 500);
		Btn("FastSpeedButton", hud, "Fast", data.FastGame, 700, 500);
		Btn("MuteButton", hud, "Mute", uiAudio.MuteAUdio, 400, 460);
		Btn("UnMuteButton", hud, "Sound", uiAudio.UnMuteAUdio, 500, 460);
	}

	// Control bar (MainControlsManager): panel buttons along the bottom and, above them, the
	// SubButtonsPanel holding the machine, loan, global inventory and objective panels
	static MainControlsManager BuildControlBar(Transform canvas, GUIManager2d gui, EntityDB entityDB, LoanManager loans, ObjectivesManager objectives, EntityBuyingInfoUIManager info)
	{
		RectTransform bar = Kit.UI("ControlBar", canvas, 1920, 100);
		// Moves the bar's centre to 490 below the canvas centre.
		bar.localPosition = new Vector3(0, -490, 0);
		MainControlsManager c = bar.gameObject.AddComponent<MainControlsManager>();
		c.NormalSprite = Kit.Sprite("button");
		c.pressedSprite = Kit.Sprite("button_pressed");

		RectTransform sub = Kit.UI("SubButtonsPanel", bar, 1920, 120);
		// The sub-panel holding all machine, loan, inventory and objective panels sits 110 above
		// the bar, and GUIManager2d gets it as MachineryPanel.
		sub.localPosition = new Vector3(0, 110, 0);
		gui.MachineryPanel = sub.gameObject;

		// The conveyor button is given its own click handler (ToogleConveyorMode), so it keeps
		// Btn's sprite instead of the entity icon.
		c.ConveyorButton = MachineButton(bar, entityDB, gui, info, EntityDB.ConveyorID, -800, 0, false, out c.txtConveyorQuantity, c.ToogleConveyorMode);
		// Added after creation, so a click runs both ToogleConveyorMode and BuildConveyor, in that
		// order.
		c.ConveyorButton.onClick.AddListener(gui.BuildConveyor);
		c.MachineButton1 = Btn("MachineButton1", bar, "Production", c.ToogleMachineryPanel1, -650, 0);
		c.MachineButton2 = Btn("MachineButton2", bar, "Special", c.ToogleMachineryPanel2, -500, 0);
		c.MachineButton3 = Btn("MachineButton3", bar, "Storage", c.ToogleMachineryPanel3, -350, 0);
		// A machine panel also brings the pointer back from layout mode to placing entities
		foreach (Button b in new[] { c.MachineButton1, c.MachineButton2, c.MachineButton3 })
		{
			// The lambda does not capture b, so every button makes the same SetGuiMode call.
			b.onClick.AddListener(() => gui.SetGuiMode("Entities"));
		}
		c.LoanButton = Btn("LoanButton", bar, "Loans", c.ToogleLoanPanel, -200, 0);
		// The loan and global inventory buttons get the lock icon at creation; Lock only adds an
		// image, so they still react to clicks.
		Lock(c.LoanButton);
		c.GlobalInventoryButton = Btn("GlobalInventoryButton", bar, "Global Inventory", c.ToogleGlobalInventoryPanel, -50, 0);
		Lock(c.GlobalInventoryButton);
		c.ObjectiveButton = Btn("ObjectiveButton", bar, "Objectives", c.ToogleObjectivePanel, 100, 0);
		Btn("ItemDBButton", bar, "Items", c.btnShowItemDB, 250, 0);

		// Each machine panel spans the whole sub-panel width, and the buttons inside sit 120 apart
		// from x = -800.
		Transform p1 = Kit.UI("MachinesPanel1", sub, 1920, 120);
		c.MachinesPanel1 = p1.gameObject;
		MachineButton(p1, entityDB, gui, info, EntityDB.HandlerID, -800, 0, false, out c.txtHandlerQuantity);
		MachineButton(p1, entityDB, gui, info, EntityDB.ImporterID, -680, 0, false, out c.txtImporterQuantity);
		MachineButton(p1, entityDB, gui, info, EntityDB.ExporterID, -560, 0, false, out c.txtExporterQuantity);
		MachineButton(p1, entityDB, gui, info, EntityDB.SmelterID, -440, 0, false, out c.txtSmelterQuantity);
		MachineButton(p1, entityDB, gui, info, EntityDB.IntermediateAssemblyID, -320, 0, false, out c.txtIntermediateQuantity);
		MachineButton(p1, entityDB, gui, info, EntityDB.ProductMakerID, -200, 0, false, out c.txtMakerQuantity);
		MachineButton(p1, entityDB, gui, info, EntityDB.ResearchLabID, -80, 0, false, out c.txtResearchLabQuantity);
		// The miner has no stock text in MainControlsManager, so its badge stays hidden
		Text minerQuantity;
		// The miner is looked up by the literal ID "Miner"; its quantity text lands in a local
		// that is used only to hide the badge.
		MachineButton(p1, entityDB, gui, info, "Miner", 40, 0, false, out minerQuantity);
		// The text's parent is the Badge image made in MachineButton, so this hides the whole
		// badge.
		minerQuantity.transform.parent.gameObject.SetActive(false);

		Transform p2 = Kit.UI("MachinesPanel2", sub, 1920, 120);
		c.MachinesPanel2 = p2.gameObject;
		// Passing true adds the lock icon; only the Production panel's machines are created
		// without one.
		c.btnCleanRoom = MachineButton(p2, entityDB, gui, info, EntityDB.CleanRoomID, -800, 0, true, out c.txtCleanroomQuantity);
		c.btnChemicalProcessor = MachineButton(p2, entityDB, gui, info, EntityDB.ChemProcessorID, -680, 0, true, out c.txtChemicalProcessorQuantity);
		c.btnRecycleMachine = MachineButton(p2, entityDB, gui, info, EntityDB.RecycleMachineID, -560, 0, true, out c.txtRecycleMachineQuantity);
		c.btnTerminator = MachineButton(p2, entityDB, gui, info, EntityDB.TerminatorID, -440, 0, true, out c.txtTerminatorQuantity);
		c.btnTeleporterReciever = MachineButton(p2, entityDB, gui, info, EntityDB.TeleporterRecieverID, -320, 0, true, out c.txtTeleporterRecieverQuantity);
		c.btnTeleporterTrans1 = MachineButton(p2, entityDB, gui, info, EntityDB.TeleporterTrans1ID, -200, 0, true, out c.txtTeleporterTrans1Quantity);
		c.btnTeleporterTrans2 = MachineButton(p2, entityDB, gui, info, EntityDB.TeleporterTrans2ID, -80, 0, true, out c.txtTeleporterTrans2Quantity);
		c.btnTeleporterTrans3 = MachineButton(p2, entityDB, gui, info, EntityDB.TeleporterTrans3ID, 40, 0, true, out c.txtTeleporterTrans3Quantity);

		Transform p3 = Kit.UI("MachinesPanel3", sub, 1920, 120);
		c.MachinesPanel3 = p3.gameObject;
		c.btnStorage = MachineButton(p3, entityDB, gui, info, EntityDB.StorageID, -800, 0, true, out c.txtStorage1Quantity);
		c.btnMedStorage = MachineButton(p3, entityDB, gui, info, EntityDB.MediumStorageID, -680, 0, true, out c.txtStorage2Quantity);
		c.btnHugeStorage = MachineButton(p3, entityDB, gui, info, EntityDB.HugeStorageID, -560, 0, true, out c.txtStorage3Quantity);
		c.btnSelectionStorage = MachineButton(p3, entityDB, gui, info, EntityDB.SelectorStorageID, -440, 0, true, out c.txtSelectorStorageQuantity);
		c.btnGlobalInvIn = MachineButton(p3, entityDB, gui, info, EntityDB.GlobalInventoryInputID, -320, 0, true, out c.txtGI_InQuantity);
		c.btnGlobalInvOut = MachineButton(p3, entityDB, gui, info, EntityDB.GlobalInventoryOutputID, -200, 0, true, out c.txtGI_OutQuantity);

		// Loans: one offer text and take button per slot
		Transform loansPanel = Kit.UI("LoansPanel", sub, 1920, 120);
		loans.LoansPanel = loansPanel.gameObject;
		loans.txtLoans = new Text[LoanSlots];
		loans.btnTakeLoans = new Button[LoanSlots];
		for (int i = 0; i < LoanSlots; i++)
		{
			Transform slot = Kit.UI("LoanSlot" + i, loansPanel, 300, 120);
			// Slots sit 350 apart: x = -600, -250 and 100 for slots 0 to 2.
			slot.localPosition = new Vector3(-600 + 350 * i, 0, 0);
			loans.txtLoans[i] = Txt("txtLoan", slot, 0, 20);
			// A per-iteration copy so each take button reports its own slot.
			int index = i;
			loans.btnTakeLoans[i] = Btn("TakeButton", slot, "Take", () => loans.btnTakeLoan(index), 0, -40);
		}

		// Not stored in any field here; only its slot transforms go into c.GlobalInventorySlots.
		Transform inventory = Kit.UI("GlobalInventoryPanel", sub, 1920, 120);
		c.GlobalInventorySlots = new Transform[GlobalInventorySlotCount];
		for (int i = 0; i < GlobalInventorySlotCount; i++)
		{
			// The quantity is the slot's own text, found while the panel is still hidden
			Text slot = Txt("Slot" + i, inventory, -900 + 110 * i, 0);
			Kit.Image("imgItemSpt", slot.transform);
			c.GlobalInventorySlots[i] = slot.transform;
		}

		Transform objectivePanel = Kit.UI("ObjectivePanel", sub, 1920, 120);
		c.ObjectivePanel = objectivePanel.gameObject;
		// The objective text lives under the sub-panel, and ObjectivesManager writes into it.
		objectives.txtObjective = Txt("txtObjective", objectivePanel, 0, 0);
		return c;
	}

	// A machine button: its icon, a stock badge (Badge/txtQuantity), a lock icon (imgLock) for
	// machines unlocked by research, a click that starts placing it and the buying info on hover
	static Button MachineButton(Transform parent, EntityDB entityDB, GUIManager2d gui, EntityBuyingInfoUIManager info, string id, float x, float y, bool lockable, out Text quantity, UnityAction onClick = null)
	{
		// The entity and its prefab are captured by the click and hover lambdas below, so each
		// button keeps its own entity.
		Placeable entity = entityDB.getEntityByID(id);
		GameObject prefab = entity.gameObject;
		// When no click handler is given, a click calls BuildHouse with this entity's prefab.
		Button button = Btn(id + "Button", parent, entity.Name, onClick ?? (() => gui.BuildHouse(prefab)), x, y);
		if (onClick == null)
		{
			// Only buttons that place an entity show its icon; a button with a custom handler
			// keeps its default sprite.
			button.image.sprite = entity.Icon;
		}
		Image badge = Kit.Image("Badge", button.transform, Kit.Sprite("badge"));
		// The badge sits at (40, 40) from the button centre, and the stock text is its child, so
		// hiding the badge hides the number too.
		badge.transform.localPosition = new Vector3(40, 40, 0);
		quantity = Kit.Text("txtQuantity", badge.transform);
		if (lockable)
		{
			Lock(button);
		}
		// Both hover entries share the one EventTrigger that Trigger reuses on this button.
		Trigger(button.gameObject, EventTriggerType.PointerEnter, d => info.btnEntityEnter(entity));
		Trigger(button.gameObject, EventTriggerType.PointerExit, d => info.btnEntityExit());
		return button;
	}

	static void Lock(Button button)
	{
		// The lock is a child image named imgLock; nothing here removes it or disables the button.
		Kit.Image("imgLock", button.transform, Kit.Sprite("lock"));
	}

	// Layout mode: the layout button toggles the size panel; each size button sets width or height
	static void BuildLayoutPanel(Transform canvas, GUIManager2d gui, MainControlsManager controls)
	{
		// Parented to the control bar at x = 400, next to the bar's other buttons.
		Btn("LayoutButton", controls.transform, "Layout", gui.ToogleLayoutPanel, 400, 0);
		RectTransform layout = Kit.UI("LayoutPanel", canvas, 500, 120);
		layout.localPosition = new Vector3(600, -380, 0);
		gui.LayoutPanel = layout.gameObject;
		// Each size gets one width button and one height button; with i from 0 to 3, x runs from
		// -180 to 150 in steps of 110.
		int[] sizes = { 2, 4, 6, 8 };
		for (int i = 0; i < sizes.Length; i++)
		{
			// Copied per iteration so each lambda passes its own size.
			int size = sizes[i];
			Btn("Width" + size, layout, "W " + size, () => gui.SetLayoutSizeWidth(size), -180 + 110 * i, 30);
			Btn("Height" + size, layout, "H " + size, () => gui.SetLayoutSizeHeight(size), -180 + 110 * i, -30);
		}
		// Hidden only after all buttons are added, so the panel starts closed until
		// ToogleLayoutPanel opens it.
		layout.gameObject.SetActive(false);
	}

	// Buying info shown while the pointer is on a machine button
	static EntityBuyingInfoUIManager BuildBuyingInfo(Transform canvas)
	{
		RectTransform info = Kit.Image("BuyingInfoPanel", canvas, Kit.Sprite("panel")).rectTransform;
		// A 300 by 200 panel at the lower left; its texts are stacked by y from 70 down to -80.
		info.sizeDelta = new Vector2(300, 200);
		info.localPosition = new Vector3(-700, -250, 0);
		EntityBuyingInfoUIManager b = info.gameObject.AddComponent<EntityBuyingInfoUIManager>();
		b.txtName = Txt("txtName", info, 0, 70);
		b.imgEnt = Kit.Image("imgEnt", info);
		b.txtPrice = Txt("txtPrice", info, 0, -30);
		b.txtPositioning = Txt("txtPositioning", info, 0, -55);
		b.txtStoredQuantity = Txt("txtStoredQuantity", info, 0, -80);
		return b;
	}

	// Entity panel (EntityUIManager) with its item info panel and ingredient drill-down slots
	static void BuildEntityPanel(Transform canvas, ItemDB itemDB)
	{
		RectTransform panel = Kit.Image("EntityPanel", canvas, Kit.Sprite("panel")).rectTransform;
		panel.sizeDelta = new Vector2(400, 300);
		panel.localPosition = new Vector3(740, -200, 0);
		EntityUIManager e = panel.gameObject.AddComponent<EntityUIManager>();
		e.txtName = Txt("txtName", panel, 0, 130);
		e.imgEnt = Kit.Image("imgEnt", panel);
		e.imgEnt.transform.localPosition = new Vector3(-140, 80, 0);
		e.txtProcessCost = Txt("txtProcessCost", panel, 60, 100);
		e.txtStatus = Txt("txtStatus", panel, 60, 70);
		e.lblCrafting = Txt("lblCrafting", panel, -100, 20);
		e.imgCraftItem = Kit.Image("imgCraftItem", panel);
		e.imgCraftItem.transform.localPosition = new Vector3(0, 20, 0);
		e.BtnItemInfoDisplay = Btn("BtnItemInfoDisplay", panel, "Info", e.BtnShowItemInfo, 100, 20);
		e.btnAction = Btn("btnAction", panel, "", e.EntityButtonClicked, 0, -40);
		// Takes the first Text found under the action button as the text its title is written to.
		e.txtBtnTitle = e.btnAction.GetComponentInChildren<Text>();
		Btn("CloseButton", panel, "X", e.CLosePanel, 180, 130);

		RectTransform itemInfo = Kit.Image("ItemInfoPanel", panel, Kit.Sprite("panel")).rectTransform;
		itemInfo.sizeDelta = new Vector2(400, 300);
		itemInfo.localPosition = new Vector3(0, 300, 0);
		e.ItemInfoPanel = itemInfo.gameObject;
		e.txtItemName = Txt("txtItemName", itemInfo, 0, 130);
		e.imgItemInfoPanel = Kit.Image("imgItem", itemInfo);
		e.imgItemInfoPanel.transform.localPosition = new Vector3(-120, 80, 0);
		e.imgMachineInfoPanel = Kit.Image("imgMachine", itemInfo);
		e.imgMachineInfoPanel.transform.localPosition = new Vector3(120, 80, 0);
		// This close button only deactivates the item info panel; the entity panel stays open.
		Btn("CloseButton", itemInfo, "X", () => itemInfo.gameObject.SetActive(false), 180, 130);
		Transform ingredients = Kit.UI("IngredientsPanel", itemInfo, 400, 200);
		// Sized to the largest ingredient count in the item database, so any item's ingredients
		// fit one slot each.
		e.imgIngredients = new Image[MaxIngredients(itemDB)];
		for (int i = 0; i < e.imgIngredients.Length; i++)
		{
			// The label comes first, so the slot's text lookup finds it and not the button's
			Image slot = Kit.Image("ImgIng" + i, ingredients);
			e.imgIngredients[i] = slot;
			// Slots stack downwards 45 apart: y = 40, -5, -50 and so on.
			slot.transform.localPosition = new Vector3(-150, 40 - 45 * i, 0);
			Txt("txtIngredient", slot.transform, 120, 0);
			Image drillImage = Kit.Image("Button", slot.transform, Kit.Sprite("info"));
			Button drill = drillImage.gameObject.AddComponent<Button>();
			// Setting image also makes it the button's target graphic; no click handler is added
			// here.
			drill.image = drillImage;
			drill.transform.localPosition = new Vector3(300, 0, 0);
			drill.gameObject.AddComponent<ButtonAudio>();
		}
	}

	/// <summary>
	/// Returns the largest Ingredients count over all items, never less than 1. Items whose
	/// Ingredients is null are skipped. Counts 0, 3 and null give 3; an empty database gives 1.
	/// </summary>
	static int MaxIngredients(ItemDB itemDB)
	{
		int max = 1;
		foreach (ItemData item in itemDB.AllItems)
		{
			if (item.Ingredients != null && item.Ingredients.Count > max)
			{
				max = item.Ingredients.Count;
			}
		}
		return max;
	}

	// Storage hover panel: one slot per slot of the largest storage
	static void BuildStoragePanel(Transform canvas, EntityDB entityDB)
	{
		// Starts at 1, so the panel always has at least one slot even when no entity carries a
		// Storage component.
		int slots = 1;
		foreach (Placeable p in entityDB.AllEntities)
		{
			Storage storage = p.GetComponent<Storage>();
			if (storage != null && storage.NumberOfSlots > slots)
			{
				slots = storage.NumberOfSlots;
			}
		}
		RectTransform panel = Kit.Image("StoragePanel", canvas, Kit.Sprite("panel")).rectTransform;
		// Four columns 110 wide; rows are slots divided by 4, rounded up. With 10 slots: (10 + 3)
		// / 4 = 3 rows, so the panel is 440 by 330.
		panel.sizeDelta = new Vector2(110 * 4, 110 * ((slots + 3) / 4));
		panel.localPosition = new Vector3(0, 250, 0);
		StoragePanelManager s = panel.gameObject.AddComponent<StoragePanelManager>();
		s.ImageSlots = new Image[slots];
		for (int i = 0; i < slots; i++)
		{
			// Column x is -165, -55, 55 or 165, centred on the 440-wide panel; each further row is
			// 110 lower.
			s.ImageSlots[i] = Slot("Slot" + i, panel, -165 + 110 * (i % 4), -110 * (i / 4));
		}
	}

	// An inventory slot: background, item sprite (imgItemSpt) and quantity text
	static Image Slot(string name, Transform parent, float x, float y)
	{
		Image slot = Kit.Image(name, parent, Kit.Sprite("slot"));
		// The 100 by 100 slot leaves a 10-unit gap inside each 110 cell of the storage grid.
		slot.rectTransform.sizeDelta = new Vector2(100, 100);
		slot.transform.localPosition = new Vector3(x, y, 0);
		Kit.Image("imgItemSpt", slot.transform);
		// Quantity text sits at the slot's lower right; the item sprite is the first child, named
		// imgItemSpt.
		Txt("txtQuantity", slot.transform, 30, -35);
		return slot;
	}

	// Overlay (OverlayPanelManager): the item database / item chooser (ItemUIPanelManager) and
	// the tech tree (TechTreeUIManager), each with its info area
	static void BuildOverlay(Transform canvas, ItemDB itemDB, ResearchDB researchDB)
	{
		RectTransform overlay = Kit.Image("OverlayPanel", canvas, Kit.Sprite("overlay")).rectTransform;
		overlay.sizeDelta = new Vector2(1920, 1080);
		OverlayPanelManager o = overlay.gameObject.AddComponent<OverlayPanelManager>();
		RectTransform scroll = Kit.UI("ScrollView", overlay, 1100, 900);
		scroll.localPosition = new Vector3(-300, 0, 0);
		// The ScrollRect starts with the item grid as its content; the tech tree is built as a
		// sibling under the same scroll object.
		o.MainScrollRect = scroll.gameObject.AddComponent<ScrollRect>();

		RectTransform items = Kit.UI("ItemsPanel", scroll, 1100, 900);
		o.MainScrollRect.content = items;
		ItemUIPanelManager m = items.gameObject.AddComponent<ItemUIPanelManager>();
		// The grid layout places each instantiated item entry in a 250 by 200 cell, matching the
		// prefab's own size.
		GridLayoutGroup grid = items.gameObject.AddComponent<GridLayoutGroup>();
		grid.cellSize = new Vector2(250, 200);
		grid.spacing = new Vector2(10, 10);
		m.ContentHolder = items;
		// Uses the same ingredient count as the entity panel, so item entries and the drill-down
		// panel have the same number of slots.
		m.SingleItemUI = ItemUIPrefab(MaxIngredients(itemDB));

		RectTransform info = Kit.Image("InfoAreaItems", overlay, Kit.Sprite("panel")).rectTransform;
		info.sizeDelta = new Vector2(600, 900);
		// The item info area and the tech info area are both at (600, 0) with the same size, so
		// they overlap.
		info.localPosition = new Vector3(600, 0, 0);
		m.InfoAreaItems = info;
		m.txtInfoItemName = Txt("txtInfoItemName", info, 0, 400);
		m.imgItem = Kit.Image("imgItem", info);
		m.imgItem.transform.localPosition = new Vector3(-150, 320, 0);
		m.imgItemMachine = Kit.Image("imgItemMachine", info);
		m.imgItemMachine.transform.localPosition = new Vector3(150, 320, 0);
		m.txtInfoItemType = Txt("txtInfoItemType", info, 0, 240);
		m.txtInfoResearchValue = Txt("txtInfoResearchValue", info, 0, 200);
		m.txtInfoResearchDecayRate = Txt("txtInfoResearchDecayRate", info, 0, 160);
		m.txtInfoResearchMinimum = Txt("txtInfoResearchMinimum", info, 0, 120);
		m.txtInfoCraftQuantity = Txt("txtInfoCraftQuantity", info, 0, 80);
		m.txtInfoCaftTime = Txt("txtInfoCaftTime", info, 0, 40);
		m.txtInfoImportCost = Txt("txtInfoImportCost", info, 0, 0);
		m.txtInfoPrice = Txt("txtInfoPrice", info, 0, -40);
		m.txtInfoSaturation = Txt("txtInfoSaturation", info, 0, -80);
		Btn("CloseButton", info, "Close", m.btnClosePanel, 0, -400);

		RectTransform tree = Kit.UI("TechTree", scroll, 1100, 900);
		TechTreeUIManager t = tree.gameObject.AddComponent<TechTreeUIManager>();
		// A 5000-tall content area that the research entries are positioned in.
		t.ContentHolder = Kit.UI("Content", tree, 1100, 5000);
		Dictionary<string, int> depths = new Dictionary<string, int>();
		Dictionary<int, int> rows = new Dictionary<int, int>();
		// Entries are laid out in the order AllResearches yields them: column by prerequisite
		// depth, and row by how many entries of that depth came earlier.
		foreach (ResearchData r in researchDB.AllResearches)
		{
			int depth = Depth(r, researchDB, depths);
			int row;
			// For a depth not seen yet, TryGetValue leaves row at 0, so the first entry of each
			// column gets row 0.
			rows.TryGetValue(depth, out row);
			rows[depth] = row + 1;
			// Depth 0, row 0 lands at (-450, 2400); depth 2, row 1 lands at (-10, 2310).
			ResearchEntry(t, r.ID, -450 + 220 * depth, 2400 - 90 * row);
		}

		RectTransform techInfo = Kit.Image("InfoAreaTech", overlay, Kit.Sprite("panel")).rectTransform;
		techInfo.sizeDelta = new Vector2(600, 900);
		techInfo.localPosition = new Vector3(600, 0, 0);
		t.InfoAreaTech = techInfo;
		t.imgResearch = Kit.Image("imgResearch", techInfo);
		t.imgResearch.transform.localPosition = new Vector3(0, 320, 0);
		t.txtResearchName = Txt("txtResearchName", techInfo, 0, 400);
		t.txtDescription = Txt("txtDescription", techInfo, 0, 200);
		t.txtPoints = Txt("txtPoints", techInfo, 0, 100);
		t.txtPrerequisites = Txt("txtPrerequisites", techInfo, 0, 0);
		t.btnResearch = Btn("btnResearch", techInfo, "Research", t.btnResearchClicked, 0, -300);
		Btn("CloseButton", techInfo, "Close", t.btnClosePanel, 0, -400);

		// Found by name under the canvas, so BuildControlBar must have run; the button sits at x =
		// 550 on the bar.
		Btn("TechTreeButton", canvas.Find("ControlBar"), "Research", t.ShowTechTree, 550, 0);
	}

	/// <summary>
	/// Depth is 0 for a research with no prerequisites, else one more than its deepest
	/// prerequisite. Results are memoised in depths, so each ID is computed once. A none, B needs
	/// A, C needs A and B: A = 0, B = 1, C = 2.
	/// </summary>
	static int Depth(ResearchData r, ResearchDB researchDB, Dictionary<string, int> depths)
	{
		int depth;
		if (depths.TryGetValue(r.ID, out depth))
		{
			return depth;
		}
		depth = 0;
		if (r.RequiredResearches != null)
		{
			foreach (string id in r.RequiredResearches)
			{
				// Recursion goes through the prerequisite's own entry, which also fills depths for
				// that prerequisite.
				depth = Mathf.Max(depth, Depth(researchDB.GetResearchByID(id), researchDB, depths) + 1);
			}
		}
		depths[r.ID] = depth;
		return depth;
	}

	// One tech tree entry (ResearchUIManager): its sprite, name and cost; the button shows its
	// info, and the frame lights up under the pointer
	static void ResearchEntry(TechTreeUIManager tree, string id, float x, float y)
	{
		Image frame = Kit.Image("Research_" + id, tree.ContentHolder, Kit.Sprite("research_frame"));
		// A 200 by 80 frame; columns are 220 apart and rows 90 apart, so neighbouring frames leave
		// a gap.
		frame.rectTransform.sizeDelta = new Vector2(200, 80);
		frame.transform.localPosition = new Vector3(x, y, 0);
		ResearchUIManager r = frame.gameObject.AddComponent<ResearchUIManager>();
		r.ResearchID = id;
		r.ResearchSprite = Kit.Image("imgResearch", frame.transform);
		r.txtResearchName = Txt("txtResearchName", frame.transform, 40, 15);
		r.txtResearchCost = Txt("txtResearchCost", frame.transform, 40, -15);
		// The button covers the frame's centre with no label, and a click shows the research info.
		r.btnResearch = Btn("btnResearch", frame.transform, "", r.btnInfoClicked, 0, 0);
		// Hover highlighting is attached to the frame, not to the button inside it.
		Trigger(frame.gameObject, EventTriggerType.PointerEnter, d => tree.Highlight(frame));
		Trigger(frame.gameObject, EventTriggerType.PointerExit, d => tree.Unhighlight(frame));
	}

	/// <summary>
	/// Static cache holding the single item-entry template once it is built.
	/// </summary>
	static RectTransform itemUIPrefab;

	// The item entry that ItemUIPanelManager instantiates per item: sprite (itemSpt), name, the
	// choose button (Button, the first button), an info button, ingredient slots
	// (IngredientsPanel/ImgIngN) and the lock overlay (imgLocked)
	static RectTransform ItemUIPrefab(int ingredientSlots)
	{
		// Once built, the cached template is returned as is, and a later ingredientSlots value is
		// ignored.
		if (itemUIPrefab != null)
		{
			return itemUIPrefab;
		}
		GameObject root = Host.CreatePrefab("ItemUI");
		itemUIPrefab = root.AddComponent<RectTransform>();
		itemUIPrefab.sizeDelta = new Vector2(250, 200);
		root.AddComponent<Image>().sprite = Kit.Sprite("item_frame");
		ItemUIData data = root.AddComponent<ItemUIData>();
		Kit.Image("itemSpt", itemUIPrefab).transform.localPosition = new Vector3(-90, 60, 0);
		data.txtItemName = Txt("txtItemName", itemUIPrefab, 30, 80);
		// Created with no click handler and named "Button".
		Btn("Button", itemUIPrefab, "Choose", null, -60, -80);
		Btn("btnInfo", itemUIPrefab, "Info", data.btnInfoClicked, 60, -80);
		Transform ingredients = Kit.UI("IngredientsPanel", itemUIPrefab, 250, 100);
		for (int i = 0; i < ingredientSlots; i++)
		{
			Image slot = Kit.Image("ImgIng" + i, ingredients);
			// Ingredient rows are 25 apart starting at y = 30, and each starts inactive.
			slot.transform.localPosition = new Vector3(-100, 30 - 25 * i, 0);
			Txt("Text", slot.transform, 100, 0);
			slot.gameObject.SetActive(false);
		}
		// The lock overlay starts hidden.
		Kit.Image("imgLocked", itemUIPrefab, Kit.Sprite("lock")).gameObject.SetActive(false);
		return itemUIPrefab;
	}

	static Text Txt(string name, Transform parent, float x, float y)
	{
		// Places the text at (x, y) in its parent's local space after Kit creates it.
		Text text = Kit.Text(name, parent);
		text.transform.localPosition = new Vector3(x, y, 0);
		return text;
	}

	static Button Btn(string name, Transform parent, string label, UnityAction onClick, float x, float y)
	{
		// The click handler may be null, as for the item template's Choose button.
		Button button = Kit.Button(name, parent, label, onClick);
		button.transform.localPosition = new Vector3(x, y, 0);
		return button;
	}

	static void Trigger(GameObject target, EventTriggerType type, UnityAction<BaseEventData> action)
	{
		// Reuses an existing EventTrigger so all of an object's entries, such as enter and exit,
		// are held by one component.
		EventTrigger trigger = target.GetComponent<EventTrigger>();
		if (trigger == null)
		{
			trigger = target.AddComponent<EventTrigger>();
		}
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = type;
		entry.callback.AddListener(action);
		// Appends a new entry on each call; calling twice for the same event type adds a second
		// entry and does not replace the first.
		trigger.triggers.Add(entry);
	}
}
