using System;
using System.Collections.Generic;
using Gamelogic.Grids;
using Gamelogic.Grids.Examples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The grid library's example scenes and the prototype scenes, built in code: `examples NAME`, then typed commands.
/// </summary>
public static class ExampleScenes
{
	/// <summary>Inspector value of the path example (`examples PathFindingRectGrid EuclideanPath`).</summary>
	public static PathMode PathMode = PathMode.GridPath;

	public static void Register()
	{
		Host.SetLayer(8, "Tile");
		Host.SetLayer(9, "Item");
		Host.SetLayer(10, "PlacedEntity");
		Host.RegisterScene("MainGrid", MainGrid);
		Host.RegisterScene("HexWorld", HexWorld);
		Host.RegisterScene("DiffusionHex", DiffusionHex);
		Host.RegisterScene("PrimsAlgorithmHex", PrimsAlgorithmHex);
		Host.RegisterScene("FlatBrickTest", FlatBrickTest);
		Host.RegisterScene("FlatHexTest", FlatHexTest);
		Host.RegisterScene("FlatRhombTest", FlatRhombTest);
		Host.RegisterScene("PathFindingRectGrid", PathFinding);
		Host.RegisterScene("GameMapManager", DiamondMap);
		Host.RegisterScene("GUIManager", BuildMode3D);
		Host.RegisterScene("BuildingUIManager", StorageClick);
		Host.RegisterScene("TestPath", TestPath);
		Host.RegisterScene("GUITest", PanelTest);
	}

	static void Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.WriteLine("usage: examples SCENE [PathMode]");
			return;
		}
		if (args.Length > 1) PathMode = (PathMode) Enum.Parse(typeof(PathMode), args[1]);
		Register();
		Host.Run(args[0], Console.In);
	}

	// J1: 50x50 cells on the ground plane under Root
	static void MainGrid()
	{
		TopCamera(new Vector3(0, 50, 0), 30);
		MainGrid grid = Obj("MainGrid").AddComponent<MainGrid>();
		grid.cellPrefab = Prefab("Cell");
		grid.cellPrefab.AddComponent<SpriteRenderer>().sprite = Sprite("cell", 1, 1);
		grid.road = Prefab("Road");
		grid.root = Obj("Root");
	}

	// J2: flat hexes on the ground, each as high as the red of its pixel in a left-to-right ramp
	static void HexWorld()
	{
		TopCamera(new Vector3(0, 50, 0), 12);
		GameObject world = Obj("HexWorld");
		FlatHexTileGridBuilder builder = world.AddComponent<FlatHexTileGridBuilder>();
		builder.cellPrefab = Cell<SpriteCell>("Hex", Sprite("hex", 100, 87, 100));
		builder.size = 6;
		builder.plane = MapPlane.XZ;
		Texture2D heights = new Texture2D(64, 64);
		for (int x = 0; x < 64; x++)
			for (int y = 0; y < 64; y++) heights.SetPixel(x, y, new Color(x / 63f, 0, 0));
		world.AddComponent<HexWorld>().heightMap = heights;
	}

	// J3: a held click puts gas in a hex; it spreads to the neighbours frame by frame
	static void DiffusionHex()
	{
		FlatCamera(8);
		GameObject grid = Obj("DiffusionHex");
		PointyHexTileGridBuilder builder = grid.AddComponent<PointyHexTileGridBuilder>();
		builder.cellPrefab = Cell<SpriteCell>("Hex", Sprite("hex", 100, 115, 100));
		builder.size = 6;
		grid.AddComponent<DiffusionHex>();
	}

	// J4: a hex maze of rooms, passages and walls (frame 0)
	static void PrimsAlgorithmHex()
	{
		FlatCamera(10);
		GameObject grid = Obj("PrimsAlgorithmHex");
		PointyHexTileGridBuilder builder = grid.AddComponent<PointyHexTileGridBuilder>();
		SpriteCell cell = Cell<SpriteCell>("Hex", Sprite("wall", 100, 115, 100));
		cell.sprites = new[] { Sprite("wall", 100, 115, 100), Sprite("room", 100, 115, 100), Sprite("passage1", 100, 115, 100),
			Sprite("passage2", 100, 115, 100), Sprite("passage3", 100, 115, 100) };
		builder.cellPrefab = cell;
		builder.size = 6;
		grid.AddComponent<PrimsAlgorithmHex>();
	}

	// J5-J7: coloured cells in pixel units under Root; a click toggles a cell's highlight
	static void FlatBrickTest()
	{
		FlatCamera(400);
		FlatBrickTest test = Obj("FlatBrickTest").AddComponent<FlatBrickTest>();
		test.cellPrefab = Cell<SpriteCell>("Cell", Sprite("brick", 100, 50, 1));
		test.root = Obj("Root");
	}

	static void FlatHexTest()
	{
		FlatCamera(800);
		FlatHexTest test = Obj("FlatHexTest").AddComponent<FlatHexTest>();
		test.cellPrefab = Cell<SpriteCell>("Cell", Sprite("hex", 239, 206, 1));
		test.root = Obj("Root");
	}

	static void FlatRhombTest()
	{
		FlatCamera(1000);
		FlatRhombTest test = Obj("FlatRhombTest").AddComponent<FlatRhombTest>();
		test.cellPrefab = Cell<SpriteCell>("Cell", Sprite("rhomb", 350, 400, 1));
		test.root = Obj("Root");
	}

	// J8: left click toggles a wall, right click sets start or goal; the path is drawn under PathRoot
	static void PathFinding()
	{
		FlatCamera(6);
		GameObject grid = Obj("PathFinding");
		RectTileGridBuilder builder = grid.AddComponent<RectTileGridBuilder>();
		builder.cellPrefab = Cell<WalkableCell>("Cell", Sprite("cell", 100, 100, 100));
		builder.dimensions = new RectPoint(10, 8);
		PathFindingRectGrid path = grid.AddComponent<PathFindingRectGrid>();
		path.pathMode = PathMode;
		path.pathPrefab = Cell<SpriteCell>("PathMarker", Sprite("marker", 100, 100, 100));
		path.pathRoot = Obj("PathRoot");
		path.weightGradient = new Gradient();
		path.weightGradient.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(new Color(0.4f, 0.3f, 0.2f), 1) },
			new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
	}

	// J9: a diamond grid; a click colours a 5x5 area from the clicked cell green
	static void DiamondMap()
	{
		FlatCamera(15);
		GameObject cell = Prefab("Cell");
		cell.AddComponent<SpriteRenderer>().sprite = Sprite("diamond", 100, 50, 100);
		Obj("txt", cell.transform).AddComponent<TextMesh>();
		Obj("GameMapManager").AddComponent<GameMapManager>().cellPrefab = cell;
	}

	// J10: a button starts 3D build mode; the house snaps to the layer-11 tile under the pointer; wheel zoom and edge pan
	static void BuildMode3D()
	{
		Camera camera = TopCamera(new Vector3(0, 20, 0), 10);
		camera.gameObject.AddComponent<CamControl>().camTarget = camera.transform;
		Transform terrain = Obj("Terrain").transform;
		for (int x = 0; x < 8; x++)
		{
			for (int z = 0; z < 8; z++)
			{
				GameObject tile = Obj("Tile_" + x + "_" + z, terrain, new Vector3(x - 3.5f, 0, z - 3.5f));
				tile.layer = 11;
				tile.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
			}
		}
		GUIManager gui = Obj("GUIManager").AddComponent<GUIManager>();
		gui.terrain = terrain;
		GameObject house = Prefab("House");
		Transform canvas = Canvas();
		Button("BuildHouse", canvas, () => gui.BuildHouse(house));
	}

	// J11: a click on a storage shows its slots in the inventory panel; a click elsewhere hides it
	static void StorageClick()
	{
		FlatCamera(5);
		Obj("EventSystem").AddComponent<EventSystem>();
		Storage storage = Building("Storage", new Vector3(-2, 0, 0)).AddComponent<Storage>();
		Obj("Stock").AddComponent<Stock>().storage = storage;
		Building("Workshop", new Vector3(2, 0, 0));
		Transform canvas = Canvas();
		GameObject panel = UI("InventoryUI", canvas);
		for (int i = 0; i < 4; i++) UI("Slot" + i, panel.transform).AddComponent<Text>();
		panel.SetActive(false);
		Obj("BuildingUIManager").AddComponent<BuildingUIManager>().InventoryUI = panel;
	}

	// J12: two houses placed with GUIManager2d on the map; TestPath prints the path between them, Spawn walks a marker along one
	static void TestPath()
	{
		FlatCamera(8).transform.position = new Vector3(1, 1, -10);
		Obj("EventSystem").AddComponent<EventSystem>();
		GameDataManager data = Obj("GameDataManager").AddComponent<GameDataManager>();
		data.Money = 10000;
		data.SecondsPerDay = 100000;
		Obj("EntityDB").AddComponent<EntityDB>().AllEntities = new List<Placeable>();
		Obj("ItemDB").AddComponent<ItemDB>().AllItems = new List<ItemData>();
		List<ResearchData> researches = new List<ResearchData>();
		foreach (string id in new[] { "AreaOptimization1", "AreaOptimization2", "AreaOptimization3", "AdvancedStacking1", "AdvancedStacking2", "AdvancedStacking3" })
			researches.Add(new ResearchData { ID = id });
		Obj("ResearchDB").AddComponent<ResearchDB>().AllResearches = researches;
		GameObject audio = Obj("UIAudioManager");
		audio.AddComponent<AudioSource>();
		audio.AddComponent<UIAudioManager>().EntityPlacement = AudioClip.Create("place", 4410, 1, 44100, false);

		GameObject cell = Prefab("Cell");
		cell.layer = 8;
		cell.AddComponent<SpriteRenderer>();
		cell.AddComponent<BoxCollider2D>().size = Vector2.one;
		cell.AddComponent<GridPointData>();
		GameMapManager_2d map = Obj("GridRoot").AddComponent<GameMapManager_2d>();
		map.cellPrefab = cell;
		map.gridWidth = 110;
		map.gridHeight = TestPathMapHeight;
		map.FloorStuff = new[] { Sprite("stuff", 1, 1) };

		GameObject house = Prefab("House");
		house.tag = "House";
		house.layer = 10;
		Obj("Sprite", house.transform).AddComponent<SpriteRenderer>().sprite = Sprite("house", 100, 100, 50);
		house.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
		Placeable placeable = house.AddComponent<Placeable>();
		placeable.ID = "House";
		placeable.Price = 500;
		placeable.pointsOccubiedByEntity = new List<GridPointData>();
		house.AddComponent<BuildingData>().Name = "House";
		GameObject walker = Prefab("Walker");
		walker.AddComponent<SpriteRenderer>().sprite = Sprite("walker", 50, 50, 100);

		Transform canvas = Canvas();
		GUIManager2d gui = Obj("GUIManager2d").AddComponent<GUIManager2d>();
		gui.txtMoney = UI("Money", canvas).AddComponent<Text>();
		gui.txtDays = UI("Days", canvas).AddComponent<Text>();
		gui.txtResearchPoints = UI("Research", canvas).AddComponent<Text>();
		Button("BuildHouse", canvas, () => gui.BuildHouse(house));
		Button("TestPath", canvas, gui.TestPath);
		Button("Spawn", canvas, () => gui.testSpawn(walker));
	}

	/// <summary>Map height that puts the tile at world (1.5, 0.5), the goal of testSpawn, inside block 7, the unlocked one.</summary>
	const int TestPathMapHeight = 140;

	// J13: buttons show and hide a panel
	static void PanelTest()
	{
		FlatCamera(5);
		Transform canvas = Canvas();
		GameObject panel = UI("Panel", canvas);
		UI("Label", panel.transform).AddComponent<Text>().text = "Panel";
		GUITest test = Obj("GUITest").AddComponent<GUITest>();
		Button("ShowPanel", canvas, () => test.showPanel(panel));
		Button("HidePanel", canvas, () => test.HidePanel(panel));
	}

	/// <summary>Fills a storage once it is awake, standing in for the items handlers brought it.</summary>
	class Stock : MonoBehaviour
	{
		public Storage storage;

		void Start()
		{
			storage.addContent("Iron", 30);
			storage.addContent("Copper", 120);
		}
	}

	static GameObject Building(string name, Vector3 position)
	{
		GameObject building = Obj(name, null, position);
		building.layer = 10;
		building.AddComponent<SpriteRenderer>().sprite = Sprite(name, 100, 100, 50);
		building.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
		building.AddComponent<Placeable>().pointsOccubiedByEntity = new List<GridPointData>();
		building.AddComponent<BuildingData>().Name = name;
		return building;
	}

	static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		return go;
	}

	static GameObject Prefab(string name) { return Host.CreatePrefab(name); }

	static T Cell<T>(string name, Sprite sprite) where T : SpriteCell
	{
		GameObject cell = Prefab(name);
		cell.AddComponent<SpriteRenderer>().sprite = sprite;
		return cell.AddComponent<T>();
	}

	/// <summary>A blank sprite of width x height pixels.</summary>
	static Sprite Sprite(string name, float width, float height, float pixelsPerUnit = 100)
	{
		Sprite sprite = UnityEngine.Sprite.Create(new Texture2D((int) width, (int) height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
		sprite.name = name;
		return sprite;
	}

	/// <summary>Orthographic main camera looking along +z at the XY plane.</summary>
	static Camera FlatCamera(float size)
	{
		GameObject go = Obj("Main Camera", null, new Vector3(0, 0, -10));
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = size;
		return camera;
	}

	/// <summary>Orthographic main camera looking down at the XZ ground plane.</summary>
	static Camera TopCamera(Vector3 position, float size)
	{
		Camera camera = FlatCamera(size);
		camera.transform.position = position;
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		return camera;
	}

	static Transform Canvas()
	{
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
		return canvas.transform;
	}

	static GameObject UI(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return go;
	}

	static void Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		GameObject go = UI(name, parent);
		go.AddComponent<Image>();
		go.AddComponent<Button>().onClick.AddListener(onClick);
		UI("Text", go.transform).AddComponent<Text>().text = name;
	}
}
