/*
 * Checks the Game scene as GameTest loads it: the map's blocks and which of them are owned and
 * unlocked, the wall and floor sprites, the HUD labels printed by show, and that each manager
 * singleton is the component on the scene object of the same name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 3: the Game scene, loaded behind the licence check, builds its map and shows its HUD.
/// Issue 4: the scene creates the research, loan, objective and Steam stat managers (their jobs:
/// EconomyPanelsSoundTests G1–G3, the tech tree's tests).
/// </summary>
public class GameStartTests : GameTest
{
	[Fact]
	public void GameBuildsItsMapAndShowsTheHud()
	{
		Dictionary<int, List<GridPointData>> blocks = GameMapManager_2d.instance.BlocksPoints;
		// The map has 12 blocks and only block 7 starts unlocked; block 6 is checked as a locked
		// one.
		Assert.Equal(12, blocks.Count);
		Assert.Equal(new[] { 7 }, GameDataManager.instance.CurrentUnlockedBlocks);
		Assert.All(blocks[7], c => Assert.True(c.IsOwnedByPlayer && !c.IsLocked && c.GetComponent<SpriteRenderer>().enabled));
		Assert.All(blocks[6], c => Assert.True(c.IsLocked));

		List<GridPointData> walls = blocks[7].Where(c => c.IsWall).ToList();
		Assert.Contains(walls, c => c.WallPositionInGrid == WallPosition.South);
		// Wall cells use sprites whose names end in Wall, floor cells never do, and floor is among
		// the floor sprites.
		Assert.All(walls, c => Assert.EndsWith("Wall", c.GetComponent<SpriteRenderer>().sprite.name));
		string[] floors = blocks[7].Where(c => !c.IsWall).Select(c => c.GetComponent<SpriteRenderer>().sprite.name).Distinct().ToArray();
		Assert.Contains("floor", floors);
		Assert.All(floors, name => Assert.False(name.EndsWith("Wall")));

		Run("frames 5", "show");
		string shown = Output.ToString();
		// show prints a label's newline as the two characters backslash and n, which the doubled
		// backslash in this string matches.
		Assert.Contains("Canvas/HUD/txtMoney: 50000 \\nDay  1", shown);
		Assert.Contains("Canvas/HUD/txtDays: 1", shown);
		Assert.Contains("Canvas/HUD/txtResearchPoints: 0", shown);
		Assert.DoesNotContain("Exception", shown);
	}

	[Fact]
	public void GameSceneCreatesTheResearchLoanObjectiveAndSteamStatManagers()
	{
		// Assert.Same requires each static instance to be the very component found on the named
		// object, not another instance.
		Assert.Same(Host.Find("ResearchDB").GetComponent<ResearchDB>(), ResearchDB.instance);
		Assert.Same(Host.Find("LoanManager").GetComponent<LoanManager>(), LoanManager.instance);
		Assert.Same(Host.Find("ObjectivesManager").GetComponent<ObjectivesManager>(), ObjectivesManager.instance);
		Assert.Same(Host.Find("SteamStatsAndAchievements").GetComponent<SteamStatsAndAchievements>(), SteamStatsAndAchievements.instance);
	}
}
