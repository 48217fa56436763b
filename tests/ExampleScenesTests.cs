/*
 * Loads each example and prototype scene through the host and checks it with typed commands,
 * reading back transforms, renderer colours and components. Run resets the host, seeds Random with
 * 7 so that generated content repeats, registers the example scenes, captures the output and runs
 * one frame before the given commands. Tests that need more clicks or frames call Host.Execute
 * afterwards. Cells are found by paths that carry their grid coordinates, such as Root/(3, 2).
 */
using System.IO;
using System.Linq;
using Gamelogic.Grids;
using Gamelogic.Grids.Examples;
using UnityEngine;
using Xunit;

/// <summary>Each example and prototype scene (jobs J1-J13) run through typed commands.</summary>
public class ExampleScenesTests
{
	static string Run(string scene, params string[] commands)
	{
		// Host state from the previous test is cleared first and Random is seeded before loading,
		// so each test sees the same generated scene.
		Host.Reset();
		Random.InitState(7);
		ExampleScenes.Register();
		StringWriter output = new StringWriter();
		Host.Output = output;
		Host.LoadScene(scene);
		Host.Execute("frames 1");
		foreach (string command in commands) Host.Execute(command);
		// The whole output of the load and the commands is returned, for the tests that check
		// printed text.
		return output.ToString();
	}

	static Vector3 Position(string path) { return Host.Find(path).transform.position; }
	static Color Shown(string path) { return Host.Find(path).GetComponent<SpriteRenderer>().color; }

	[Fact]
	public void MainGridLaysFiftyByFiftyCellsOnTheGround()
	{
		Run("MainGrid");
		// 50 × 50 = 2500 cells at unit spacing around the origin: cell (0, 0) sits at −24.5, and
		// cell (49, 48) at −24.5 + 49 = 24.5 on x and −24.5 + 48 = 23.5 on z.
		Assert.Equal(2500, Host.Find("Root").transform.childCount);
		Assert.Equal(new Vector3(-24.5f, 0, -24.5f), Position("Root/(0, 0)"));
		Assert.Equal(new Vector3(24.5f, 0, 23.5f), Position("Root/(49, 48)"));
	}

	[Fact]
	public void HexWorldRaisesCellsByTheRedOfTheHeightMap()
	{
		Run("HexWorld");
		float left = Host.Find("HexWorld/(-5, 0)").transform.localScale.y, right = Host.Find("HexWorld/(5, 0)").transform.localScale.y;
		// The left cell stays low and the right cell high, so the heights follow the height map
		// across the grid.
		Assert.InRange(left, 0.01f, 0.5f);
		Assert.InRange(right, 3.5f, 4f);
	}

	[Fact]
	public void DiffusionSpreadsFromTheClickedHex()
	{
		Run("DiffusionHex", "mouse DiffusionHex/(0, 0)", "click");
		// Colour 4 of ExampleUtils.Colors is the unlit colour; the clicked hex and its neighbour
		// change at once, while (3, 0) changes only after 5 more frames.
		Color off = ExampleUtils.Colors[4];
		Assert.NotEqual(off, Shown("DiffusionHex/(0, 0)"));
		Assert.NotEqual(off, Shown("DiffusionHex/(1, -1)"));
		Assert.Equal(off, Shown("DiffusionHex/(3, 0)"));
		Host.Execute("frames 5");
		Assert.NotEqual(off, Shown("DiffusionHex/(3, 0)"));
	}

	[Fact]
	public void PrimsAlgorithmJoinsAllRoomsWithPassagesBetweenWalls()
	{
		Run("PrimsAlgorithmHex");
		// The sprite names differ only by a trailing 1, 2 or 3; trimming those digits groups the
		// variants under room, passage and wall.
		var frames = Host.Find("PrimsAlgorithmHex").GetComponentsInChildren<SpriteRenderer>().GroupBy(r => r.sprite.name.TrimEnd('1', '2', '3')).ToDictionary(g => g.Key, g => g.Count());
		Assert.Equal(19, frames["room"]);
		// 18 passages is one fewer than the 19 rooms, the number a tree joining all rooms needs.
		Assert.Equal(18, frames["passage"]);
		Assert.Equal(54, frames["wall"]);
	}

	[Theory]
	[InlineData("FlatBrickTest", "(3, 2)")]
	[InlineData("FlatHexTest", "(1, -2)")]
	[InlineData("FlatRhombTest", "(2, 0, 1)")]
	public void ClickTogglesTheHighlightOfTheCell(string scene, string cell)
	{
		Run(scene, "mouse Root/" + cell, "click");
		Assert.True(Host.Find("Root/" + cell).GetComponent<SpriteCell>().HighlightOn);
		// Only the clicked cell is highlighted, and a second click on it switches the highlight
		// off.
		Assert.Equal(1, Host.Find("Root").GetComponentsInChildren<SpriteCell>().Count(c => c.HighlightOn));
		Host.Execute("click");
		Assert.False(Host.Find("Root/" + cell).GetComponent<SpriteCell>().HighlightOn);
	}

	[Theory]
	[InlineData(PathMode.GridPath)]
	[InlineData(PathMode.EuclideanPath)]
	[InlineData(PathMode.WeightedPath)]
	public void PathGoesAroundAWallAndFromTheChosenStart(PathMode mode)
	{
		// The static mode is set before Run loads the scene and set back to GridPath right after,
		// so it does not carry into later tests.
		ExampleScenes.PathMode = mode;
		Run("PathFindingRectGrid");
		ExampleScenes.PathMode = PathMode.GridPath;
		// Clicks on (5, 0) to (5, 6) build a wall across column 5, leaving (5, 7) open.
		for (int y = 0; y < 7; y++)
		{
			Host.Execute("mouse PathFinding/(5, " + y + ")");
			Host.Execute("click");
		}
		Host.Execute("mouse PathFinding/(2, 3)");
		// A right click makes (2, 3) the start; the path must begin there, end at (9, 7), pass the
		// gap at (5, 7) and avoid the wall.
		Host.Execute("click 1");
		Vector3[] path = Host.Find("PathRoot").GetComponentsInChildren<SpriteCell>().Select(c => c.transform.position).ToArray();
		Assert.Equal(Position("PathFinding/(2, 3)"), path.First());
		Assert.Equal(Position("PathFinding/(9, 7)"), path.Last());
		Assert.Contains(Position("PathFinding/(5, 7)"), path);
		Assert.DoesNotContain(Position("PathFinding/(5, 3)"), path);
	}

	[Fact]
	public void DiamondClickColoursFiveByFiveArea()
	{
		Run("GameMapManager", "mouse GameMapManager/(10, 20)", "click");
		// A click on (10, 20) colours cells 10–14 by 20–24 green: (14, 24) lies inside, while (15,
		// 20) and (9, 20) lie outside.
		Assert.Equal(Color.green, Shown("GameMapManager/(14, 24)"));
		Assert.Equal(Color.green, Shown("GameMapManager/(10, 20)"));
		Assert.NotEqual(Color.green, Shown("GameMapManager/(15, 20)"));
		Assert.NotEqual(Color.green, Shown("GameMapManager/(9, 20)"));
		// Near the grid's edge the area stops at the edge
		Host.Execute("mouse GameMapManager/(48, 48)");
		Host.Execute("click");
		// From (48, 48) the area would reach 52 but stops at 49.
		Assert.Equal(Color.green, Shown("GameMapManager/(49, 49)"));
	}

	[Fact]
	public void BuildModeSnapsHouseToTileAndCameraZoomsAndPans()
	{
		Run("GUIManager", "press Canvas/BuildHouse", "mouse Terrain/Tile_2_5", "frames 1");
		Vector3 tile = Position("Terrain/Tile_2_5");
		// The house keeps y 0 and takes the tile's x and z; after the click it stays put when the
		// pointer moves to another tile.
		Assert.Equal(new Vector3(tile.x, 0, tile.z), Position("House(Clone)"));
		Host.Execute("click");
		Host.Execute("mouse Terrain/Tile_6_1");
		Host.Execute("frames 1");
		Assert.Equal(new Vector3(tile.x, 0, tile.z), Position("House(Clone)"));
		Host.Execute("scroll 1");
		// One scroll step sets the orthographic size to 9.
		Assert.Equal(9f, Camera.main.orthographicSize);
		Host.Execute("mouse -1000 0");
		Host.Execute("frames 5");
		// Holding the pointer far to the left for 5 frames pans the camera to x −0.5.
		Assert.Equal(-0.5f, Camera.main.transform.position.x, 3);
	}

	[Fact]
	public void StorageClickShowsItsContentAgainAfterHiding()
	{
		Run("BuildingUIManager", "mouse Storage", "click");
		Assert.True(Host.Find("Canvas/InventoryUI").activeSelf);
		// The first storage click shows Copper 20 in Slot2; after the workshop click hides the
		// panel, a second storage click shows it again with Iron 30 in Slot0.
		Assert.Equal("Copper\n20", Host.Find("Canvas/InventoryUI/Slot2").GetComponent<UnityEngine.UI.Text>().text);
		Host.Execute("mouse Workshop");
		Host.Execute("click");
		Assert.False(Host.Find("Canvas/InventoryUI").activeSelf);
		Host.Execute("mouse Storage");
		Host.Execute("click");
		Assert.True(Host.Find("Canvas/InventoryUI").activeSelf);
		Assert.Equal("Iron\n30", Host.Find("Canvas/InventoryUI/Slot0").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void TestPathPrintsPathBetweenHousesAndSpawnWalksToGoal()
	{
		string output = Run("TestPath", "press Canvas/BuildHouse", "mouse 0.5 0.5", "frames 1", "click",
			"mouse 2.5 0.5", "frames 1", "click", "click 1", "press Canvas/TestPath");
		// Houses are built at (0.5, 0.5) and (2.5, 0.5) before TestPath is pressed; the printed
		// path must contain (57, 70) and no exception.
		Assert.DoesNotContain("Exception", output);
		Assert.Contains("(57, 70)", output);
		Host.Execute("mouse 0.5 1.5");
		Host.Execute("press Canvas/Spawn");
		Host.Execute("frames 90");
		// After 90 frames the spawned walker stands at (1.5, 0.5, 0).
		Assert.Equal(new Vector3(1.5f, 0.5f, 0), Position("Walker(Clone)"));
	}

	[Fact]
	public void GuiTestHidesAndShowsThePanel()
	{
		Run("GUITest", "press Canvas/HidePanel");
		Assert.False(Host.Find("Canvas/Panel").activeSelf);
		Host.Execute("press Canvas/ShowPanel");
		Assert.True(Host.Find("Canvas/Panel").activeSelf);
	}
}
