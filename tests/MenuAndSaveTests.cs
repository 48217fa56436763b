/*
 * Drives the MainMenu and Game scenes through typed commands and checks the menus, pausing and the
 * save files on disk. MainMenu turns the licence check off before the first frame so the menu
 * stays up, while Game loads the game scene and lets it settle. Save works from an open pause
 * menu: it types a name into the save submenu and confirms. SavedMoney reads a save file back
 * through SaveManager, and Placed lists the placed entities in a stable order so two moments can
 * be compared. The save tests write and read files through SaveFile paths, and later steps depend
 * on the files left by earlier ones.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs A1–A7 (start and menus) and B1–B7 (saves), typed into the real scenes.</summary>
public class MenuAndSaveTests : HostTest
{
	const string Menu = "Canvas/MainMenu/";
	const string Panel = Menu + "MainMenuPanel/";
	const string Sub = Menu + "LoadSaveSubMenus/";
	const string Record = Menu + "SaveFileRecords/Content/SaveFileRecord(Clone)";
	const string Box = "Canvas/ConfirmationBox/";

	static string Scene
	{
		// Name of the scene now active, used to follow transitions.
		get { return SceneManager.GetActiveScene().name; }
	}

	// Behind the licence check: the SteamChecker object is off before the first frame
	static void MainMenu()
	{
		// The checker must be off before the first frame. A1 shows that when it runs, the game
		// asks to quit and never shows the menu.
		Host.LoadScene("MainMenu");
		Host.Find("SteamChecker").SetActive(false);
		Host.Frame();
	}

	static void Game()
	{
		Host.LoadScene("Game");
		// Ten frames let the game scene initialise before any commands.
		Run("frames 10");
	}

	// With the pause menu open
	static void Save(string name)
	{
		// Two frames after confirming let the file and its screenshot be written.
		Run("press " + Panel + "SaveButton", "type " + Sub + "InputSaveFileName " + name, "press " + Sub + "SaveLoadButton", "frames 2");
	}

	int SavedMoney(string name)
	{
		// Reads the state stored in a named file without loading it into the game.
		return SaveManager.instance.getGameSaveInfo(SaveFile(name)).Money;
	}

	[Fact]
	public void A1_StartQuitsWhenSteamRefuses()
	{
		// Runs the menu with the checker active and a single "show" command. The checker requests
		// a quit, so "New Game" never shows.
		Host.Run("MainMenu", new StringReader("show\n"));

		Assert.True(Host.QuitRequested);
		Assert.DoesNotContain("New Game", Output.ToString());
	}

	[Fact]
	public void A2_NewGameNormal()
	{
		MainMenu();
		Run("press " + Panel + "NewGameButton", "press " + Menu + "NewGameModePanel/BackButton");
		Assert.True(Active(Panel));
		// Twelve frames give the scene change time to finish.
		Run("press " + Panel + "NewGameButton", "press " + Menu + "NewGameModePanel/NormalButton", "frames 12");
		Assert.Equal("Game", Scene);
		Run("frames 10", "show");

		Assert.Contains("Canvas/HUD/txtResearchPoints: 0", Output.ToString());
		Assert.Equal(new[] { 7 }, GameDataManager.instance.CurrentUnlockedBlocks);
	}

	[Fact]
	public void A3_NewGameResearchPlus()
	{
		MainMenu();
		// The Research Plus mode starts with 50000 research points instead of 0.
		Run("press " + Panel + "NewGameButton", "press " + Menu + "NewGameModePanel/ResearchPlusButton", "frames 22", "show");

		Assert.Equal("Game", Scene);
		Assert.Contains("Canvas/HUD/txtResearchPoints: 50000", Output.ToString());
	}

	[Fact]
	public void A4_GuidePanel()
	{
		MainMenu();
		Run("press " + Panel + "GuideButton");
		Assert.Equal("Important Notes", Label(Menu + "QuickGuidePanel/Title"));
		Run("press " + Menu + "QuickGuidePanel/CloseButton");
		Assert.False(Active(Menu + "QuickGuidePanel"));

		Game();
		Run("key Escape", "press " + Panel + "GuideButton");
		// In game, the same guide button opens a different title with non-empty text.
		Assert.Equal("Quick Start Guide", Label(Menu + "QuickGuidePanel/Title"));
		Assert.NotEqual("", Label(Menu + "QuickGuidePanel/Scroll/Content/Text"));
	}

	[Fact]
	public void A5_QuitGame()
	{
		MainMenu();
		Run("press " + Panel + "QuitButton");

		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void A6_PauseMenu()
	{
		Game();
		Run("press Canvas/HUD/FastSpeedButton", "key Escape");
		Assert.True(Active(Menu));
		// The pause menu sets the time scale to 0. Closing it with Escape or Resume restores the
		// chosen fast speed of 2.5.
		Assert.Equal(0f, Time.timeScale);
		Run("key Escape");
		Assert.False(Active(Menu));
		Assert.Equal(2.5f, Time.timeScale);
		Run("key Escape", "press " + Panel + "ResumeButton");
		Assert.False(Active(Menu));
		Assert.Equal(2.5f, Time.timeScale);

		// While the overlay is open, Escape closes it and leaves the pause menu alone
		Run("press Canvas/ControlBar/ItemDBButton", "key Escape");
		// Escape closes the overlay instead of opening the pause menu.
		Assert.False(Active(Menu));
		Assert.False(Active("Canvas/OverlayPanel"));
		Assert.Equal(2.5f, Time.timeScale);
	}

	[Fact]
	public void A7_QuitToMainMenu()
	{
		Game();
		Run("key Escape", "press " + Panel + "QuitToMainMenuButton");
		// Asks first; No keeps the game scene.
		Assert.Equal("Quit Warning", Label(Box + "Title"));
		Run("press " + Box + "NoButton");
		Assert.False(Active(Box));
		Assert.Equal("Game", Scene);

		Run("press " + Panel + "QuitToMainMenuButton", "press " + Box + "YesButton");
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void B1_SaveByName()
	{
		Game();
		Run("key Escape");
		// A blank name and the autosave name both write nothing; the single .fes file at the end
		// comes from "First".
		Save("");
		// Autosave names are kept for the autosaves
		Save("Auto_Save_1");
		Assert.False(File.Exists(SaveFile("Auto_Save_1")));

		Save("First");
		Assert.True(File.Exists(SaveFile("First")));
		Assert.True(File.Exists(SaveFile("First", ".png")));
		// The speed and the real time played so far (about 0.3 s) are saved
		GameDataState saved = SaveManager.instance.getGameSaveInfo(SaveFile("First"));
		Assert.Equal(1f, saved.TimeScaleState);
		// About 0.3 s of real time have passed, so the stored play time falls between 0.1 and 0.5.
		Assert.InRange(saved.PlayTime, 0.1f, 0.5f);
		Assert.Equal("First", Label(Record + "/Text"));
		Assert.Single(Directory.GetFiles(Path.GetDirectoryName(SaveFile("First")), "*.fes"));
	}

	[Fact]
	public void B2_OverwriteAsksFirst()
	{
		Game();
		Run("key Escape");
		Save("First");
		// Buying block 6 first costs 20000, so money drops to 30000 before the second save.
		Run("key Escape", "press WorldCanvas/UnlockButton6", "key Escape");
		Save("First");
		Assert.Equal("Overwrite Warning", Label(Box + "Title"));
		// Until Yes is pressed, the file still holds the old 50000.
		Assert.Equal(50000, SavedMoney("First"));

		Run("press " + Box + "YesButton", "frames 2");
		Assert.Equal(30000, SavedMoney("First"));
		Assert.False(Active(Box));
	}

	[Fact]
	public void B3_AutoSaveRotates()
	{
		Game();
		// At speed 3 ten game minutes pass in 12000 frames
		Run("press Canvas/HUD/SpeedButton", "frames 11990");
		Assert.False(File.Exists(SaveFile("Auto_Save_1")));
		Run("frames 20");
		Assert.True(File.Exists(SaveFile("Auto_Save_1")));
		Assert.Equal(3f, SaveManager.instance.getGameSaveInfo(SaveFile("Auto_Save_1")).TimeScaleState);
		// 24000 more frames give autosaves 2 and 3.
		Run("frames 24000");
		Assert.True(File.Exists(SaveFile("Auto_Save_3")));
		// After 12000 more frames the rotation wraps: slot 1 is written again and is newer than 3,
		// and no fourth slot appears.
		Run("frames 12000");

		Assert.True(File.GetLastWriteTimeUtc(SaveFile("Auto_Save_1")) > File.GetLastWriteTimeUtc(SaveFile("Auto_Save_3")));
		Assert.False(File.Exists(SaveFile("Auto_Save_4")));
		Assert.Equal(3f, Time.timeScale);
	}

	[Fact]
	public void B4_LoadListNewestFirst()
	{
		Game();
		Run("key Escape");
		Save("Older");
		Run("key Escape", "press WorldCanvas/UnlockButton6", "key Escape");
		Save("Newer");
		int research = GameDataManager.instance.ResearchPoints;
		MainMenu();
		Run("press " + Panel + "LoadButton", "press " + Record);

		// The first record is the newer save, and the panel shows its money and research.
		Assert.Equal("Newer", Label(Record + "/Text"));
		Assert.Equal("Money: 30000", Label(Sub + "Money"));
		Assert.Equal("Research: " + research, Label(Sub + "Research"));
		Sprite shot = Host.Find(Sub + "ScreenShot").GetComponent<Image>().sprite;
		// The sprite's width in pixels, bounds × pixels per unit, matches the screen width.
		Assert.Equal(Screen.width, shot.bounds.size.x * shot.pixelsPerUnit, 2);
	}

	[Fact]
	public void B5_LoadRestoresTheGame()
	{
		Game();
		// World (0.5, 15.5) and (0.5, 20.5) are tiles (55, 71) and (55, 76). Two smelters go
		// there, then block 6 is bought.
		Run("press Canvas/ControlBar/MachineButton1", "press Canvas/ControlBar/SubButtonsPanel/MachinesPanel1/SmelterButton",
			"mouse 0.5 15.5", "frames 2", "click", "mouse 0.5 20.5", "frames 2", "click", "click 1", "press WorldCanvas/UnlockButton6");
		string[] placed = Placed();
		Assert.Equal(2, placed.Length);
		ResearchDB.instance.GetResearchByID("Logistics").isResearched = true;
		Run("key Escape");
		Save("Game1");
		// World (2.5, 17.5) is tile (57, 73); a conveyor turned west goes there before the second
		// save.
		Run("key Escape", "mouse 2.5 17.5", "key Space", "key R", "click", "click 1", "key Escape");
		Save("Game1");
		Run("press " + Box + "YesButton", "frames 2");
		int money = GameDataManager.instance.Money;
		placed = Placed();
		Assert.Contains("Conveyor(57, 73)West", placed);

		Run("press " + Panel + "QuitToMainMenuButton", "press " + Box + "YesButton");
		Host.Find("SteamChecker").SetActive(false);
		// Back in the menu the checker is turned off again, then the first record is loaded.
		Run("frames 1", "press " + Panel + "LoadButton", "press " + Record, "press " + Sub + "SaveLoadButton");
		// Waits up to 60 frames for the scene to switch.
		for (int i = 0; i < 60 && Scene != "Game"; i++)
		{
			Run("frames 1");
		}
		// A research the save does not know stays unresearched, and the saved ones load
		ResearchDB.instance.AllResearches.Insert(0, new ResearchData { ID = "Newer", RequiredResearches = new string[0] });
		Run("frames 29");
		Assert.True(ResearchDB.instance.GetResearchByID("Logistics").isResearched);
		Assert.False(ResearchDB.instance.GetResearchByID("Newer").isResearched);

		Assert.Equal("Game", Scene);
		Assert.Equal(money, GameDataManager.instance.Money);
		Assert.Equal(new[] { 7, 6 }, GameDataManager.instance.CurrentUnlockedBlocks);
		Assert.Equal(placed, Placed());
		// The game was saved at normal speed, so loading restores 1.
		Assert.Equal(1f, Time.timeScale);
	}

	static string[] Placed()
	{
		// ID, grid position and direction in sorted order, so comparing two lists ignores the
		// order Unity finds the objects in.
		return GameObject.FindObjectsOfType<Placeable>().Select(p => p.ID + p.PositionInGrid + p.EntityDirection).OrderBy(s => s).ToArray();
	}

	[Fact]
	public void B6_DeleteAfterConfirmation()
	{
		Game();
		Run("key Escape");
		Save("First");
		Run("press " + Panel + "LoadButton", "press " + Record, "press " + Sub + "DeleteButton");
		Assert.Equal("Delete Warning", Label(Box + "Title"));
		Assert.True(File.Exists(SaveFile("First")));

		Run("press " + Box + "YesButton");
		Assert.False(File.Exists(SaveFile("First")));
		Assert.False(File.Exists(SaveFile("First", ".png")));
		// Yes deletes the save, its screenshot and its list record.
		Assert.Null(Host.Find(Record));
	}

	[Fact]
	public void B7_StateThatFailsGoesToSaveError()
	{
		Game();
		// An item not held three levels under a machine cannot name its machine
		GameObject item = ItemDB.instance.getNewItemInstance("IronOre");
		// The item's parent is a loose object, not a machine, which makes the save fail.
		item.transform.SetParent(new GameObject("Loose").transform);
		Run("key Escape");
		Save("First");

		// The failure is logged to SaveError.txt as code 0004, and the money read back from
		// "First" is still 50000.
		Assert.Contains("Error Code: Save: 0004", File.ReadAllText(SaveFile("SaveError", ".txt")));
		Assert.Equal(50000, SavedMoney("First"));

		// A file that can't be read is noted too; the new game goes on, with sound
		File.WriteAllText(SaveFile("First"), "not a save");
		SaveManager.instance.Load(SaveFile("First"), 0);
		Run("frames 30");
		Assert.Contains("Error Code: Load: 0000", File.ReadAllText(SaveFile("SaveError", ".txt")));
		Assert.False(SaveManager.instance.LoadingOverlay.activeSelf);
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(new[] { 7 }, GameDataManager.instance.CurrentUnlockedBlocks);
	}
}
