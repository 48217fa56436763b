/*
 * Drives the Game scene through the host's typed commands to check the economy (loans, objectives,
 * game speed), the control bar's panels, badges and lock icons, and the sound and frame-rate
 * display. Each test starts from GameTest's loaded scene. Helpers turn research, placing and
 * reading labels into command sequences, and the assertions compare label text with singleton
 * state such as GameDataManager.instance. Frame counts assume 60 frames a second, the rate the FPS
 * label in I3 reports, so a count such as 3500 stands for a span of game or real time.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs G1–G4 (economy and progress), H1–H4 (control bar and panels), I1–I4 (sound and display).</summary>
public class EconomyPanelsSoundTests : GameTest
{
	const string Bar = "Canvas/ControlBar/";
	const string Sub = Bar + "SubButtonsPanel/";
	const string Loan0 = Sub + "LoansPanel/LoanSlot0/";
	const string Objective = Sub + "ObjectivePanel/txtObjective";

	// Researched through the tech tree with points enough
	static void Research(params string[] ids)
	{
		// Adds 10000 research points before Buy, so the tests need not earn points; the purchase
		// itself still goes through the tech tree's buttons.
		GameDataManager.instance.ResearchPoints += 10000;
		Buy(ids);
	}

	// Presses a machine button, puts the preview at p turned R times, places it and drops the next preview
	static void Place(string button, Vector3 p, int turns = 0)
	{
		Run("press " + button);
		// Each R press turns the preview one step, so turns counts presses, not a direction.
		for (int i = 0; i < turns; i++)
		{
			Run("key R");
		}
		// The two frames after the move let the preview follow the pointer before the left click
		// places it.
		Run("mouse " + p.x + " " + p.y, "frames 2", "click", "click 1");
	}

	static int Day
	{
		get { return GameDataManager.instance.DayCount; }
	}

	static AudioSource Source(string path)
	{
		return Host.Find(path).GetComponent<AudioSource>();
	}

	static Sprite SpriteOf(string path)
	{
		return Host.Find(path).GetComponent<Image>().sprite;
	}

	// "Loan: 125000 $\n3 years at 23%\nDaily: 158 $" → 125000, 158
	static int Number(string text, string label)
	{
		// Groups[1] holds the digits after the label; when the label is missing, the group's value
		// is empty and int.Parse throws, so the test fails instead of reading 0.
		return int.Parse(Regex.Match(text, label + @": (\d+)").Groups[1].Value);
	}

	[Fact]
	public void G1_G2_TakenLoanIsPaidEachDay()
	{
		// The loan button stays disabled until FinancialAid is researched.
		Assert.False(Host.Find(Bar + "LoanButton").GetComponent<Button>().interactable);
		Research("Logistics", "FinancialAid");
		Run("press " + Bar + "LoanButton");
		string offer = Label(Loan0 + "txtLoan");
		// The offer's format is pinned here so that Number can take the principal and the daily
		// payment from it.
		Assert.Matches(@"^Loan: \d+ \$\n\d years at \d+%\nDaily: \d+ \$$", offer);
		int money = Money;

		Run("press " + Loan0 + "TakeButton");
		int principle = Number(offer, "Loan"), daily = Number(offer, "Daily");
		// Taking the loan pays the principal at once: money rises by exactly the offered amount,
		// and the slot's take button locks while the loan runs.
		Assert.Equal(money + principle, Money);
		Assert.Equal("Balance: " + principle + " $\nDaily: " + daily + " $", Label(Loan0 + "txtLoan"));
		Assert.False(Host.Find(Loan0 + "TakeButton").GetComponent<Button>().interactable);

		// One day is SecondsPerDay (60 s) of game time; its end takes the daily payment
		Run("frames 3500");
		// With the 10 setup frames, 3510 frames at 60 a second make about 58.5 s, just short of
		// the 60 s day, so no payment has been taken; 100 more frames pass 60 s.
		Assert.Equal(1, Day);
		Assert.Equal(money + principle, Money);
		Run("frames 100", "show");
		Assert.Equal(2, Day);
		Assert.Equal(money + principle - daily, Money);
		Assert.Contains("Canvas/HUD/txtDays: 2", Output.ToString());
		// The balance falls by at least 1 and at most the daily payment; the range lets part of
		// the payment go to interest rather than to the balance.
		Assert.InRange(Number(Label(Loan0 + "txtLoan"), "Balance"), principle - daily, principle - 1);
	}

	[Fact]
	public void G3_ObjectiveCompletesWhenEnoughIsSoldAndTheNextFollows()
	{
		Run("press " + Bar + "ObjectiveButton");
		Assert.Equal("First Furniture\nSell 10 wooden chairs.\n0/10", Label(Objective));

		// An exporter on a south wall of block 7, fed by a conveyor on the floor above it turned south (N→W→S)
		RectGrid<GameObject> grid = GameMapManager_2d.instance.Grid;
		// Takes the first unlocked south-wall cell whose northern neighbour, read through the
		// RectGrid, is not a wall, so the belt one unit above lands on floor.
		Vector3 wall = GameMapManager_2d.instance.AllGridPointData.First(c => !c.IsLocked && c.WallPositionInGrid == WallPosition.South
			&& !grid[c.GridPoint.MoveBy(RectPoint.North)].GetComponent<GridPointData>().IsWall).transform.position;
		Vector3 belt = wall + Vector3.up;
		Place(Bar + "ConveyorButton", belt, 2);
		Run("press " + Bar + "MachineButton1");
		// MachineButton1 opens panel 1 first, because the exporter's button sits in it.
		Place(Sub + "MachinesPanel1/ExporterButton", wall);
		int sold;
		// The Steam stat is read before and after, so the test checks a rise of 10 and not an
		// absolute count.
		Steamworks.SteamUserStats.GetStat("ItemsSold", out sold);
		int money = Money;

		// Chairs a product maker would hand onto the conveyor; the exporter sells one every 3 s
		for (int i = 0; i < 10; i++)
		{
			// The chairs are put straight onto the belt's position rather than made by a machine;
			// all ten start at the same point.
			ItemDB.instance.getNewItemInstance("WoodenChair").transform.position = belt;
		}
		// The speed button sets timeScale to 3 (see G4), so 200 frames are 10 s of game time:
		// enough for a few sales at one per 3 s, but not for all ten.
		Run("press Canvas/HUD/SpeedButton", "frames 200");
		Assert.Matches(@"^First Furniture\nSell 10 wooden chairs.\n[1-9]/10$", Label(Objective));
		// 500 more frames are 25 s at speed 3, 35 s in all, past the 30 s that ten sales need.
		Run("frames 500");

		Assert.Equal("Light Up\nSell 20 lamps.\n0/20", Label(Objective));
		// Money must rise by exactly ten chair prices, so nothing else may be earned or spent in
		// this span.
		Assert.Equal(money + 10 * ItemDB.instance.getItemByID("WoodenChair").CalculateItemPrice(), Money);
		int soldNow;
		Steamworks.SteamUserStats.GetStat("ItemsSold", out soldNow);
		Assert.Equal(sold + 10, soldNow);
	}

	[Fact]
	public void G4_GameSpeedButtons()
	{
		Run("press Canvas/HUD/SpeedButton");
		Assert.Equal(3f, Time.timeScale);
		// At speed 3 a day takes 20 s
		Run("frames 1201");
		Assert.Equal(2, Day);
		Run("press Canvas/HUD/SpeedButton");
		Assert.Equal(1f, Time.timeScale);
		Run("press Canvas/HUD/SlowSpeedButton");
		Assert.Equal(0.4f, Time.timeScale);
		Run("press Canvas/HUD/NormalSpeedButton");
		Assert.Equal(1f, Time.timeScale);
		Run("press Canvas/HUD/FastSpeedButton");
		Assert.Equal(2.5f, Time.timeScale);
		// The toggle takes any speed but 1 back to 1
		Run("press Canvas/HUD/SpeedButton");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void H1_OnePanelOpenAtATimeWithItsButtonPressed()
	{
		// The objective button's sprite before any press is the unpressed look that later checks
		// compare against.
		Sprite normal = SpriteOf(Bar + "ObjectiveButton");
		Run("press " + Bar + "MachineButton1");
		Assert.True(Active(Sub + "MachinesPanel1"));
		Assert.Equal("button_pressed", SpriteOf(Bar + "MachineButton1").name);

		Run("press " + Bar + "ObjectiveButton");
		// Opening one panel closes the other and gives its button back the unpressed sprite.
		Assert.False(Active(Sub + "MachinesPanel1"));
		Assert.True(Active(Sub + "ObjectivePanel"));
		Assert.Equal(normal, SpriteOf(Bar + "MachineButton1"));
		Assert.Equal("button_pressed", SpriteOf(Bar + "ObjectiveButton").name);

		Run("press " + Bar + "ObjectiveButton");
		// Pressing the open panel's button again hides the whole sub-buttons panel; TrimEnd drops
		// the slash that Sub ends with, so Host.Find gets the panel's own path.
		Assert.False(Active(Sub.TrimEnd('/')));
		Assert.Equal(normal, SpriteOf(Bar + "ObjectiveButton"));

		// Conveyor mode: pressed look and a conveyor preview under the pointer
		Run("press " + Bar + "ConveyorButton", "mouse 0.5 15.5", "frames 2");
		Assert.Equal("button_pressed", SpriteOf(Bar + "ConveyorButton").name);
		// Exactly one Conveyor exists, the preview, because nothing has been placed yet.
		Assert.Single(Object.FindObjectsOfType<Conveyor>());
	}

	[Fact]
	public void H2_StockBadgeAfterRemovalAndLockIconsUntilResearch()
	{
		const string badge = Bar + "ConveyorButton/Badge";
		const string storage = Sub + "MachinesPanel3/Storage1Button";
		Place(Bar + "ConveyorButton", new Vector3(0.5f, 15.5f, 0));
		// UIAudioManager's clip names the last sound played, so each check comes right after its
		// action.
		Assert.Equal("EntityPlacement", Source("UIAudioManager").clip.name);
		Assert.False(Active(badge));
		// A right click on the placed conveyor removes it and puts it back in stock, which the
		// badge shows as 1.
		Run("mouse 0.5 15.5", "click 1", "frames 1");
		Assert.Equal("EntityRemove", Source("UIAudioManager").clip.name);
		Assert.True(Active(badge));
		Assert.Equal("1", Label(badge + "/txtQuantity"));

		Run("press " + Bar + "MachineButton3");
		// Storage1 shows a lock and a disabled button until Logistics is researched; the panel is
		// opened again after the research before the checks.
		Assert.True(Active(storage + "/imgLock"));
		Assert.False(Host.Find(storage).GetComponent<Button>().interactable);
		Research("Logistics");
		Run("press " + Bar + "MachineButton3");
		Assert.False(Active(storage + "/imgLock"));
		Assert.True(Host.Find(storage).GetComponent<Button>().interactable);
	}

	[Fact]
	public void H3_GlobalInventoryPanelShowsItsSlots()
	{
		Research("Logistics", "AdvancedStorage", "GlobalInventory");
		GameDataManager.instance.AddContentToGlobalInventory("IronOre", 5);
		Run("press " + Bar + "GlobalInventoryButton");
		const string slots = Sub + "GlobalInventoryPanel/Slot";

		// Slot 0 holds the 5 iron ore, slot 1 is shown empty with no sprite, and slot 2 is hidden,
		// so one empty slot follows the filled ones.
		Assert.Equal("5", Label(slots + "0"));
		Assert.Equal("IronOre", SpriteOf(slots + "0/imgItemSpt").name);
		Assert.True(Active(slots + "1"));
		Assert.Equal("", Label(slots + "1"));
		Assert.Null(SpriteOf(slots + "1/imgItemSpt"));
		Assert.False(Active(slots + "2"));
	}

	[Fact]
	public void H4_StorageHoverShowsItsSlots()
	{
		Research("Logistics");
		Run("press " + Bar + "MachineButton3");
		Place(Sub + "MachinesPanel3/Storage1Button", new Vector3(0.5f, 15.5f, 0));
		// The pointer leaves and comes back so that the storage gets a fresh hover, with one frame
		// after each move.
		Run("mouse 5.5 15.5", "frames 1", "mouse 0.5 15.5", "frames 1");

		Assert.True(Active("Canvas/StoragePanel"));
		// Storage1 shows Slot0 to Slot3, and Slot4 stays hidden.
		Assert.True(Active("Canvas/StoragePanel/Slot3"));
		Assert.False(Active("Canvas/StoragePanel/Slot4"));
		Run("mouse 5.5 15.5", "frames 1");
		Assert.False(Active("Canvas/StoragePanel"));
	}

	[Fact]
	public void I1_MusicPlaysItsTracksInTurn()
	{
		// Track1 is 20 s long and starts after 1 s
		Assert.Equal("Track1", Source("MusicManager").clip.name);
		// With the 10 setup frames this makes 1250 frames, about 20.8 s, still inside the track,
		// which ends at 21 s; 20 more frames cross that point.
		Run("frames 1240");
		Assert.Equal("Track1", Source("MusicManager").clip.name);
		Run("frames 20");
		Assert.Equal("Track2", Source("MusicManager").clip.name);
		Assert.True(Source("MusicManager").isPlaying);
	}

	[Fact]
	public void I2_ClickAndHoverSoundsAndMute()
	{
		AudioSource ui = Source("UIAudioManager");
		Run("enter " + Bar + "LoanButton");
		// Hovering the disabled loan button plays nothing, while hovering an enabled button plays
		// Hover.
		Assert.False(ui.isPlaying);
		Run("enter " + Bar + "ObjectiveButton");
		Assert.Equal("Hover", ui.clip.name);
		Run("press " + Bar + "ObjectiveButton");
		Assert.Equal("Click", ui.clip.name);

		Run("press Canvas/HUD/MuteButton");
		// Mute acts on the global AudioListener.volume, not on each source.
		Assert.Equal(0f, AudioListener.volume);
		Run("press Canvas/HUD/UnMuteButton");
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void I3_FpsLabel()
	{
		Run("frames 120", "show");
		// At 60 frames a second each frame lasts 16.7 ms; the 120 frames run before show reads the
		// GUI label.
		Assert.Contains("GUI: 16.7 ms (60 fps)", Output.ToString());
	}

	[Fact]
	public void I4_SubMenuStateClearsReplayOnEntry()
	{
		Run("key Escape");
		Animator animator = Host.Find("Canvas/MainMenu/LoadSaveSubMenus").GetComponent<Animator>();
		// The save button's onClick is invoked directly instead of through press; it sets Replay,
		// and the next frame clears it.
		Host.Find("Canvas/MainMenu/MainMenuPanel/SaveButton").GetComponent<Button>().onClick.Invoke();
		Assert.True(animator.GetBool("Replay"));
		Run("frames 1");
		Assert.False(animator.GetBool("Replay"));
	}

	// Rules the jobs rest on

	[Fact]
	public void LoanIsPaidOffAfterItsTermAndItsSlotOffersANewLoan()
	{
		Research("Logistics", "FinancialAid");
		Run("press " + Bar + "LoanButton", "press " + Loan0 + "TakeButton");
		Loan loan = LoanManager.instance.SaveState().loans[0];
		// A loan's term in days is Years × 365; calling GetDailyLoansPayments once for each day
		// takes every payment without running the days' frames.
		int days = loan.Years * 365;
		int paid = 0;
		for (int i = 0; i < days; i++)
		{
			paid += LoanManager.instance.GetDailyLoansPayments();
		}

		Assert.Equal(0, loan.Balance, 6);
		// Each call pays the daily payment rounded to whole money, so the total is days times that
		// rounded amount, and it exceeds the principal.
		Assert.Equal(days * Mathf.RoundToInt((float)loan.DailyPayment), paid);
		Assert.True(paid > loan.Principle);
		// Once the loan is paid off, it adds nothing to the daily payments.
		Assert.Equal(0, LoanManager.instance.GetDailyLoansPayments());
		Run("frames 1");
		Assert.Equal("Paid off", Label(Loan0 + "txtLoan"));
		// The loan button is pressed twice, closing and reopening the panel; after that the slot
		// shows a new offer with its take button enabled.
		Run("press " + Bar + "LoanButton", "press " + Bar + "LoanButton");
		Assert.StartsWith("Loan: ", Label(Loan0 + "txtLoan"));
		Assert.True(Host.Find(Loan0 + "TakeButton").GetComponent<Button>().interactable);
	}

	[Fact]
	public void ObjectiveCountsSalesOfAllDaysAndEndsAfterTheLast()
	{
		// Sales as the exporter records them: per day, per item
		GameDataManager.instance.ItemsDayTable[1] = new System.Collections.Generic.List<IDQuantityRecord> { new IDQuantityRecord { ItemID = "WoodenChair", Quantity = 6 } };
		Run("frames 1", "press " + Bar + "ObjectiveButton");
		Assert.EndsWith("6/10", Label(Objective));
		// Day 2 adds 4 chairs, which makes 10 over both days, and 20 lamps for the next objective.
		GameDataManager.instance.ItemsDayTable[2] = new System.Collections.Generic.List<IDQuantityRecord> { new IDQuantityRecord { ItemID = "WoodenChair", Quantity = 4 }, new IDQuantityRecord { ItemID = "Lamp", Quantity = 20 } };
		Run("frames 1");
		// One frame completes only the chair objective, and the lamps count on the next frame, so
		// objectives advance one per frame.
		Assert.StartsWith("Light Up", Label(Objective));
		Run("frames 1");
		Assert.StartsWith("Toolmaker", Label(Objective));
		GameDataManager.instance.ItemsDayTable[2].Add(new IDQuantityRecord { ItemID = "Toolbox", Quantity = 20 });
		// Toolboxes go into day 2's list and computers into day 3's; the 3 frames leave room for
		// the last objectives to finish one by one.
		GameDataManager.instance.ItemsDayTable[3] = new System.Collections.Generic.List<IDQuantityRecord> { new IDQuantityRecord { ItemID = "Computer", Quantity = 10 } };
		Run("frames 3");
		Assert.Equal("All objectives done", Label(Objective));
	}
}
