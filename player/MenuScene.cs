/*
 * Builds the MainMenu scene in code: a tagged orthographic camera, an event system and the manager
 * objects, then a 1920 by 1080 canvas that gets the yes/no dialog first and the menu second. That
 * order lets BuildMenu look the dialog up under the canvas before it builds one of its own.
 * BuildMenu gives MainMenuManager its panels, texts and lists through public fields, and passes
 * the manager's methods to the buttons as their click actions. The save-record prefab is made once
 * and kept in a static field, so later builds reuse it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The MainMenu scene, and the menu it shares with the Game scene as the pause menu: panels,
/// buttons and the yes/no dialog wired as MainMenuManager and ConfirmationManager use them.
/// </summary>
public static class MenuScene
{
	static RectTransform recordPrefab;

	public static void Build()
	{
		// Placed at z = -10 so that objects at z = 0 are in front of it.
		GameObject cameraObject = Kit.Obj("Main Camera", null, new Vector3(0, 0, -10));
		// Camera.main finds a camera by this tag, and GridBuilderUtils.ScreenToWorld goes through
		// Camera.main.
		cameraObject.tag = "MainCamera";
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		// This is half the visible height in world units, so the camera shows 20 units from top to
		// bottom, centred on the origin.
		camera.orthographicSize = 10;

		Kit.Obj("EventSystem").AddComponent<EventSystem>();
		Kit.Obj("SteamChecker").AddComponent<SteamChecker>();
		Kit.Obj("SaveManager").AddComponent<SaveManager>().MainCamera = camera;

		Transform canvas = Kit.UI("Canvas", null, 1920, 1080);
		BuildConfirmation(canvas);
		BuildMenu(canvas, true);

		GameData.Fill(Kit.Obj("UIAudioManager").AddComponent<UIAudioManager>());
		GameData.Fill(Kit.Obj("MusicManager").AddComponent<MusicManager>());
	}

	/// <summary>The menu object (Canvas/MainMenu): main menu, or the pause menu when mainMenuSceneMode is off.</summary>
	public static MainMenuManager BuildMenu(Transform canvas, bool mainMenuSceneMode)
	{
		RectTransform root = Kit.UI("MainMenu", canvas, 1920, 1080);
		MainMenuManager m = root.gameObject.AddComponent<MainMenuManager>();
		m.MainMenuSceneMode = mainMenuSceneMode;
		m.ConfirmationBoxManager = canvas.GetComponentInChildren<ConfirmationManager>();
		if (m.ConfirmationBoxManager == null)
		{
			// Reached when the search finds no dialog, so the manager is never left without a
			// ConfirmationManager.
			m.ConfirmationBoxManager = BuildConfirmation(canvas);
		}
		GameData.Fill(m);

		// Save and load sub menu, its open animation replayed when switching between the two
		RectTransform sub = Kit.UI("LoadSaveSubMenus", root, 900, 700);
		m.LoadSaveSubMenus = sub.gameObject;
		// The controller has a single non-looping Open state of 0.25 seconds that carries the
		// SubMenuAnimationBehaviour. Its transition back to itself on the Replay parameter lets
		// the open animation start again while the animator is already in Open.
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		AnimatorState open = controller.AddState("Open", 0.25f);
		open.Loop = false;
		open.Behaviours.Add(new SubMenuAnimationBehaviour());
		controller.AddTransition("Open", "Open", "Replay", true);
		Animator subAnimator = sub.gameObject.AddComponent<Animator>();
		subAnimator.runtimeAnimatorController = controller;

		m.txtSaveLoadMenuTitle = Kit.Text("Title", sub, "Save Game");
		Image input = Kit.Image("InputSaveFileName", sub, Kit.Sprite("input"));
		m.inputSaveFileName = input.gameObject.AddComponent<InputField>();
		// The list stays outside the sub menu: MainMenuManager fills it while the sub menu is hidden
		RectTransform records = Kit.UI("SaveFileRecords", root, 400, 500);
		ScrollRect recordsScroll = records.gameObject.AddComponent<ScrollRect>();
		// The content starts 0 high. The grid lays the records out in one column of 400 by 40
		// cells, 5 apart, so three records take 3 * 40 + 2 * 5 = 130 units.
		m.SaveFileRecordParent = Kit.UI("Content", records, 400, 0);
		recordsScroll.content = m.SaveFileRecordParent;
		GridLayoutGroup grid = m.SaveFileRecordParent.gameObject.AddComponent<GridLayoutGroup>();
		grid.cellSize = new Vector2(400, 40);
		grid.spacing = new Vector2(0, 5);
		m.SaveFileRecordPrefab = RecordPrefab();
		m.imgScreenShot = Kit.Image("ScreenShot", sub);
		m.txtSaveLoadMoney = Kit.Text("Money", sub);
		m.txtSaveLoadResearch = Kit.Text("Research", sub);
		// The field keeps the button's child label made by Kit.Button, not the button itself, so
		// the label's text can be changed later.
		m.txtSaveLoadButton = Kit.Button("SaveLoadButton", sub, "Save", m.btnSaveLoadGame).GetComponentInChildren<Text>();
		Kit.Button("DeleteButton", sub, "Delete", m.btnDelete);
		Kit.Button("CloseButton", sub, "Close", m.btnCloseSaveLoadMenu);

		// Guide panel: title and text in a scrolled content
		RectTransform guide = Kit.UI("QuickGuidePanel", root, 900, 700);
		m.QuickGuidePanel = guide.gameObject;
		m.txtGuidePanelTitle = Kit.Text("Title", guide);
		RectTransform guideScroll = Kit.UI("Scroll", guide, 860, 600);
		// The content is 1800 high in a 600 high view, which leaves 1200 units to scroll through.
		m.ContentScrollRect = Kit.UI("Content", guideScroll, 860, 1800);
		guideScroll.gameObject.AddComponent<ScrollRect>().content = m.ContentScrollRect;
		m.txtTutorial = Kit.Text("Text", m.ContentScrollRect);
		Kit.Button("CloseButton", guide, "Close", m.btnCloseQuickGuidePanel);

		RectTransform panel = Kit.UI("MainMenuPanel", root, 400, 500);
		m.MainMenuPanel = panel.gameObject;
		// Sets the bool Replay on the sub menu's animator. It is added only to the buttons that
		// open the save or load sub menu.
		UnityAction replay = () => subAnimator.SetBool("Replay", true);
		// True builds the main-menu buttons and the new game mode panel; false builds the pause
		// menu's buttons.
		if (mainMenuSceneMode)
		{
			Kit.Button("NewGameButton", panel, "New Game", m.btnNewGame);
			Kit.Button("LoadButton", panel, "Load Game", m.btnLoadMainMenuPressed).onClick.AddListener(replay);
			Kit.Button("GuideButton", panel, "Important Notes", m.btnQuickGuidePanelPress);
			Kit.Button("QuitButton", panel, "Quit", m.btnQuitGame);

			RectTransform mode = Kit.UI("NewGameModePanel", root, 400, 300);
			m.NewGameModePanel = mode.gameObject;
			Kit.Button("NormalButton", mode, "Normal", m.btnNewGameNormal);
			Kit.Button("ResearchPlusButton", mode, "Research Plus (50000 RP)", m.btnNewGameResearchPlus);
			Kit.Button("BackButton", mode, "Back", m.btnBack);
			// The mode panel starts inactive.
			mode.gameObject.SetActive(false);
		}
		else
		{
			Kit.Button("ResumeButton", panel, "Resume", m.btnMainResumePressed);
			Kit.Button("SaveButton", panel, "Save Game", m.btnSaveMainMenuPressed).onClick.AddListener(replay);
			Kit.Button("LoadButton", panel, "Load Game", m.btnLoadMainMenuPressed).onClick.AddListener(replay);
			Kit.Button("GuideButton", panel, "Quick Start Guide", m.btnQuickGuidePanelPress);
			Kit.Button("QuitToMainMenuButton", panel, "Quit to Main Menu", m.btnQuitToMainMenu);
		}

		// The overlay is made under the canvas, beside the menu root and not inside it, so
		// deactivating the MainMenu object leaves the overlay's own active state in charge.
		RectTransform overlay = Kit.Image("LoadingOverlay", canvas, Kit.Sprite("overlay")).rectTransform;
		// Kit.Image makes every element 100 by 30 first; this stretches the overlay to the full
		// 1920 by 1080 canvas.
		overlay.sizeDelta = new Vector2(1920, 1080);
		Kit.Text("Text", overlay, "Loading...");
		overlay.gameObject.SetActive(false);
		m.LoadingOverlay = overlay.gameObject;
		return m;
	}

	/// <summary>The yes/no dialog (Canvas/ConfirmationBox); active at build so its Awake registers and hides it.</summary>
	public static ConfirmationManager BuildConfirmation(Transform canvas)
	{
		RectTransform box = Kit.Image("ConfirmationBox", canvas, Kit.Sprite("dialog")).rectTransform;
		// Resized from Kit's default of 100 by 30.
		box.sizeDelta = new Vector2(600, 300);
		ConfirmationManager confirm = box.gameObject.AddComponent<ConfirmationManager>();
		confirm.txtTitle = Kit.Text("Title", box);
		confirm.txtMSG = Kit.Text("Message", box);
		// YES gets no click action here, only its label and ButtonAudio; NO calls the manager's
		// btnNoPressed.
		confirm.btnYES = Kit.Button("YesButton", box, "YES", null);
		confirm.btnNO = Kit.Button("NoButton", box, "NO", confirm.btnNoPressed);
		return confirm;
	}

	// One line of the save list: a button labelled with the save's name
	static RectTransform RecordPrefab()
	{
		// Runs only once while the static field holds a live prefab, so every menu built shares
		// one prefab. The null check also catches a destroyed prefab, because Unity objects
		// compare equal to null once destroyed.
		if (recordPrefab == null)
		{
			GameObject prefab = Host.CreatePrefab("SaveFileRecord");
			recordPrefab = prefab.AddComponent<RectTransform>();
			// The size of one record, matching the cell size of the save list's grid.
			recordPrefab.sizeDelta = new Vector2(400, 40);
			Image image = prefab.AddComponent<Image>();
			image.sprite = Kit.Sprite("button");
			Button button = prefab.AddComponent<Button>();
			button.image = image;
			prefab.AddComponent<ButtonAudio>();
			Kit.Text("Text", recordPrefab);
		}
		return recordPrefab;
	}
}
