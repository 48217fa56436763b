/*
 * Drives the 2D grid game's mouse and keyboard input and refreshes the money, day and research
 * readouts every frame. The guiState value selects the mode. Layout mode highlights a rectangle of
 * tiles under the cursor and buys them on click. Entities mode holds a preview object that follows
 * the cursor, can be rotated and cancelled, and is placed and paid for on click. A new preview is
 * then started from the same prefab. The panel buttons and the size setters switch between these
 * modes, and the tile validity check colours the preview and gates placement.
 */
using Gamelogic.Grids;
using Gamelogic.Grids.GridBuilders;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIManager2d : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to wake. Later instances leave it unchanged and are not destroyed.
    /// </summary>
    public static GUIManager2d instance;
    [SerializeField]
    public GUIState guiState;
    [SerializeField]
    public GameObject LayoutPanel;
    [SerializeField]
    public GameObject MachineryPanel;
    /// <summary>
    /// True while a preview object follows the cursor. It is cleared on placement and on cancel.
    /// </summary>
    bool buildMode = false;
    GameObject currentBuilding = null;
    /// <summary>
    /// The grid point under the cursor in the last preview update. Placement uses this point, not a
    /// fresh lookup.
    /// </summary>
    RectPoint currentBuidlingPoint;
    GameObject currentBuildingPrefab = null;

    GameMapManager_2d gridRoot;
    public PoolManager poolMgr;
    public GameObject ConveyorPrefab;


    public Text txtMoney;
    public Text txtDays;
    public Text txtResearchPoints;

    public Material selectionBox;

    /// <summary>
    /// Cost per bought tile. Buying a 3 by 2 area at 160 costs 3 * 2 * 160 = 960.
    /// </summary>
    public int TilePrice = 160;

    bool dragStarted;
    Vector3 start;
    /// <summary>
    /// Tiles highlighted in the previous layout frame, kept so their highlight can be removed
    /// before the next rectangle is drawn.
    /// </summary>
    List<Collider2D> selectedCells;

    /// <summary>
    /// Layout rectangle size in tiles. Each defaults to 0 until set through the size setters.
    /// </summary>
    public int AreaWidth;
    public int AreaHeight;

    /// <summary>
    /// Rotation given to each new preview, so consecutive placements keep the last chosen facing.
    /// </summary>
    Direction lastUsedDirection;

    void Awake() {
        if (instance == null) {
            instance = this;
        }
    }

    void Start() {
        // Entities is the starting mode, so build previews work before any panel button is used.
        guiState = GUIState.Entites;
        gridRoot = GameMapManager_2d.instance;
        selectedCells = new List<Collider2D>();
        lastUsedDirection = Direction.North;
    }

    void Update() {

        // The money label also carries a line with the day count, separate from the day label.
        txtMoney.text = GameDataManager.instance.Money + " \nDay  " + GameDataManager.instance.DayCount;
        txtDays.text = GameDataManager.instance.DayCount.ToString();
        txtResearchPoints.text = GameDataManager.instance.ResearchPoints.ToString();

        // None and any other state only refresh the labels and ignore input.
        switch (guiState) {
            case GUIState.Layout:
                UpdateLayoutState();
                break;
            case GUIState.Entites:
                UpdateEntityState();
                break;
            default:
                break;
        }
    }

    void UpdateLayoutState() {
        // If the player cannot afford the whole rectangle, layout mode ends immediately, before
        // any highlighting.
        if (GameDataManager.instance.Money < AreaHeight * AreaWidth * TilePrice) {
            guiState = GUIState.None;
            return;
        }

        Vector3 mousePointInWorldSpace = GridBuilderUtils.ScreenToWorld(gridRoot.gameObject, Input.mousePosition);
        RectPoint startPosition = gridRoot.Map[mousePointInWorldSpace];

        if (gridRoot.Grid.Contains(startPosition) == true) {

            // The rectangle is centred on the hovered tile and shifted half a tile down-left. With
            // AreaWidth 4 and a tile at x = 10, it spans x from 7.5 to 11.5.
            float minPointX = gridRoot.Grid[startPosition].transform.position.x - AreaWidth / 2f - 0.5f;
            float minPointY = gridRoot.Grid[startPosition].transform.position.y - AreaHeight / 2f - 0.5f;
            float maxPointX = gridRoot.Grid[startPosition].transform.position.x + AreaWidth / 2f - 0.5f;
            float maxPointY = gridRoot.Grid[startPosition].transform.position.y + AreaHeight / 2f - 0.5f;

            Collider2D[] selectedColliders = Physics2D.OverlapAreaAll(new Vector2(minPointX, minPointY), new Vector2(maxPointX, maxPointY), LayerMask.GetMask("Tile"));

            // Unhighlight last frame's tiles first, so tiles that left the rectangle lose their
            // highlight.
            foreach (Collider2D c in selectedCells) {
                GridPointData gd = c.GetComponent<GridPointData>();
                gd.UnHighLight();
            }
            selectedCells.Clear();
            selectedCells.AddRange(selectedColliders);

            foreach (Collider2D c in selectedColliders) {
                GridPointData gd = c.GetComponent<GridPointData>();
                gd.Highlight();
            }

            // Clicks over a UI element are ignored, so pressing a panel button does not buy land
            // behind it.
            if (Input.GetMouseButtonDown(0) && EventSystem.current.IsPointerOverGameObject() == false) {

                // If any tile in the rectangle is already owned, the purchase is abandoned. No
                // money is spent and layout mode stays active.
                foreach (Collider2D c in selectedColliders) {
                    if (c.GetComponent<GridPointData>().IsOwnedByPlayer == true) {
                        return;
                    }
                }

                foreach (Collider2D c in selectedColliders) {
                    GridPointData gd = c.GetComponent<GridPointData>();
                    // Bought tiles become open, owned and unlocked, and layout mode ends.
                    gd.IsWall = false;
                    gd.IsOwnedByPlayer = true;
                    gd.IsLocked = false;
                    selectedCells.Clear();
                    guiState = GUIState.None;
                }
                // Walls and sprites are refreshed after ownership changes, so the border of the
                // owned area is redrawn.
                GameMapManager_2d.instance.UpdateMapWallsAndSprites();

                GameDataManager.instance.Money -= AreaHeight * AreaWidth * TilePrice;
            }
        }
    }

    void UpdateEntityState() {
        // Right click drops an unplaced preview and leaves build mode.
        if (Input.GetMouseButtonDown(1)) {
            if (buildMode == true) {
                CancelCurrentBuilding();
            }
        }

        // Space starts a conveyor preview only when nothing is being held, and closes the entity
        // panel first if one exists.
        if (Input.GetKeyUp(KeyCode.Space)) {
            if (buildMode == false) {
                if (EntityUIManager.instance != null) {
                    EntityUIManager.instance.CLosePanel();
                }
                BuildHouse(ConveyorPrefab);
            }
        }

        if (Input.GetKeyUp(KeyCode.R)) {
            if (buildMode == true) {
                // R rotates the held preview through North, West, South, East and back to North.
                // Any other value resets to North. The result is remembered for the next preview.
                switch (currentBuilding.GetComponent<Placeable>().EntityDirection) {
                    case (Direction.North): {
                            currentBuilding.GetComponent<Placeable>().EntityDirection = Direction.West;
                            lastUsedDirection = Direction.West;
                            break;
                        }
                    case (Direction.South): {
                            currentBuilding.GetComponent<Placeable>().EntityDirection = Direction.East;
                            lastUsedDirection = Direction.East;
                            break;
                        }
                    case (Direction.East): {
                            currentBuilding.GetComponent<Placeable>().EntityDirection = Direction.North;
                            lastUsedDirection = Direction.North;
                            break;
                        }
                    case (Direction.West): {
                            currentBuilding.GetComponent<Placeable>().EntityDirection = Direction.South;
                            lastUsedDirection = Direction.South;
                            break;
                        }
                    default: {
                            currentBuilding.GetComponent<Placeable>().EntityDirection = Direction.North;
                            lastUsedDirection = Direction.North;
                            break;
                        }
                }
            }
        }

        if (Input.GetMouseButtonDown(0)) {

            //Abfrage ob geplaceder Machine außerhalb erlaubtem gebiet liegt -> kasu abfrage nicht in UI

            if (IsInvalidArea() == false && buildMode == true && EventSystem.current.IsPointerOverGameObject() == false) {
                buildMode = false;
                EntityBuildingMode = false;
                if (currentBuilding) {

                    Vector3 mousePointInWorldSpace = GridBuilderUtils.ScreenToWorld(gridRoot.gameObject, Input.mousePosition);
                    RectPoint clickedPosition = gridRoot.Map[mousePointInWorldSpace];

                    // The preview is committed at the point stored during the last preview update.
                    currentBuilding.GetComponent<Placeable>().PlaceEntity(currentBuidlingPoint);

                    IDQuantityRecord record = GameDataManager.instance.StoredEntities.Find(
                        delegate (IDQuantityRecord rec) { return rec.ItemID == currentBuilding.GetComponent<Placeable>().GetComponent<Placeable>().ID; }
                    );

                    // A stored copy is used first: one is taken from stock and only 10% of the
                    // price is charged, rounded. For a price of 250 that is 25. Without stock, the
                    // full price is paid.
                    if (record != null && record.Quantity > 0) {
                        record.Quantity -= 1;
                        GameDataManager.instance.Money -= Mathf.RoundToInt(currentBuilding.GetComponent<Placeable>().GetComponent<Placeable>().Price * 0.1f);
                    }
                    else {
                        GameDataManager.instance.Money -= currentBuilding.GetComponent<Placeable>().GetComponent<Placeable>().Price;
                    }
                }
                // Another preview of the same prefab starts at once, so several objects can be
                // placed in a row. It only appears if the player can still afford it.
                BuildHouse(currentBuildingPrefab);
            }
        }

        // Each frame the preview snaps to the hovered tile and its colour is updated.
        if (buildMode == true && currentBuilding != null) {
            EntityBuildingMode = true;

            Vector3 mousePointInWorldSpace = GridBuilderUtils.ScreenToWorld(gridRoot.gameObject, Input.mousePosition);
            RectPoint point = gridRoot.Map[mousePointInWorldSpace];
            currentBuidlingPoint = point;

            if (gridRoot.Grid.Contains(point) == true) {

                float posX;
                // An even collider size is shifted half a tile so the footprint lines up with tile
                // edges. Odd sizes stay centred on the tile.
                if (currentBuilding.GetComponent<BoxCollider2D>().size.x % 2 == 0) {
                    posX = gridRoot.Grid[point].transform.position.x + 0.5f;
                }
                else {
                    posX = gridRoot.Grid[point].transform.position.x;
                }
                float posY;
                if (currentBuilding.GetComponent<BoxCollider2D>().size.y % 2 == 0) {
                    posY = gridRoot.Grid[point].transform.position.y + 0.5f;
                }
                else {
                    posY = gridRoot.Grid[point].transform.position.y;
                }

                // z is set from the grid coordinates, point.X + point.Y, so objects further along
                // the grid get a larger depth value.
                currentBuilding.transform.position = new Vector3(posX, posY, point.X + point.Y);

                // A red tint shows the footprint would be rejected on click, and a white tint
                // shows it is accepted.
                if (IsInvalidArea() == true) {
                    currentBuilding.GetComponentInChildren<SpriteRenderer>().color = Color.red;
                }
                else {
                    currentBuilding.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Starts a preview of the given prefab, dropping any unplaced one first. The preview is
    /// created only if the player can afford it: either a stored copy plus at least 10% of the
    /// price, or the full price.
    /// </summary>
    public void BuildHouse(GameObject MachinePrefab) {

        guiState = GUIState.Entites;
        currentBuildingPrefab = MachinePrefab;

        CancelCurrentBuilding();
        if(guiState != GUIState.Entites) { return; }

        IDQuantityRecord record = GameDataManager.instance.StoredEntities.Find(
            delegate (IDQuantityRecord rec) { return rec.ItemID == MachinePrefab.GetComponent<Placeable>().ID; }
        );
        
        if ((record != null && record.Quantity > 0 && GameDataManager.instance.Money >= (MachinePrefab.GetComponent<Placeable>().Price * 0.1f))
            || (GameDataManager.instance.Money >= (MachinePrefab.GetComponent<Placeable>().Price))) {
            
            buildMode = true;
            Vector3 mousePosition = Input.mousePosition;
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);

            GameObject buildiMachine = Instantiate(MachinePrefab);
            // This start position is temporary. The next entity update snaps the preview to the
            // hovered tile.
            buildiMachine.transform.position = new Vector3(mousePosition.x, 0, mousePosition.z);
            currentBuilding = buildiMachine;
            currentBuilding.GetComponent<Placeable>().EntityDirection = lastUsedDirection;

        }
    }

    /// <summary>
    /// Button entry for the conveyor preview.
    /// </summary>
    public void BuildConveyor() {
        BuildHouse(ConveyorPrefab);
    }

    /// <summary>
    /// Marks every tile of each House-tagged building as a connection and logs an A* route between
    /// the first tiles of the first two buildings found. It needs at least two such buildings, each
    /// with a tile. A* uses grid distance as the heuristic, a cost of 1 per step, and only tiles
    /// flagged IsConnection as passable.
    /// </summary>
    public void TestPath() {
        GameObject[] houses = GameObject.FindGameObjectsWithTag("House");
        List<BuildingData> buildings = new List<BuildingData>();

        foreach (GameObject g in houses) {
            buildings.Add(g.GetComponent<BuildingData>());
        }

        foreach (BuildingData b in buildings) {
            foreach (GridPointData g in b.TilesOfTheBuilding) {
                g.IsConnection = true;
            }
        }

        RectPoint start = gridRoot.Map[buildings[0].TilesOfTheBuilding[0].transform.position];
        RectPoint end = gridRoot.Map[buildings[1].TilesOfTheBuilding[0].transform.position];

        IEnumerable<RectPoint> pathTo = gridRoot.Grid.AStar(start, end,
                                                      (p, q) => p.DistanceFrom(q),
                                                      c => c.GetComponentInChildren<GridPointData>().IsConnection,
                                                      (p, q) => 1);
        if (pathTo != null) {
            foreach (RectPoint p in pathTo) {
                Debug.Log(p.ToString());
            }
        }

    }

    /// <summary>
    /// Spawns the object on the tile under the mouse. It then walks the object along an A* route
    /// over connection tiles to the tile at world point (1.5, 0.5), if a route exists.
    /// </summary>
    public void testSpawn(GameObject spawnObject) {
        //Vorbereitung des Spawnings
        Vector3 mousePosition = Input.mousePosition;
        mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);

        GameObject spawner = Instantiate(spawnObject);
        RectPoint spawnPoints = gridRoot.Map[mousePosition];
        spawner.transform.position = new Vector3(gridRoot.Grid[spawnPoints].transform.position.x, gridRoot.Grid[spawnPoints].transform.position.y, 0);

        RectPoint start = spawnPoints;
        RectPoint end = gridRoot.Map[new Vector3(1.5f, 0.5f, 0)];


        IEnumerable<RectPoint> pathTo = gridRoot.Grid.AStar(start, end,
                                                      (p, q) => p.DistanceFrom(q),
                                                      c => c.GetComponentInChildren<GridPointData>().IsConnection,
                                                      (p, q) => 1);
        if (pathTo != null)
            StartCoroutine(moveInPath(pathTo, spawner.transform));

    }
    /// <summary>
    /// Waits half a second before each step, so the first move happens 0.5 s after the start. Each
    /// step puts the object at the tile's x and y with z = 0.
    /// </summary>
    System.Collections.IEnumerator moveInPath(IEnumerable<RectPoint> pathTo, Transform moveable) {

        foreach (RectPoint p in pathTo) {
            yield return new WaitForSeconds(.5f);
            Debug.Log(p.ToString());

            moveable.position = new Vector3(gridRoot.Grid[p].transform.position.x, gridRoot.Grid[p].transform.position.y, 0);
        }
    }


    /// <summary>
    /// Only the exact strings "Structures" and "Entities" change the state. Any other value leaves
    /// it as it is.
    /// </summary>
    public void SetGuiMode(string Mode) {

        if (Mode == "Structures") {
            guiState = GUIState.Layout;
        }
        else if (Mode == "Entities") {
            guiState = GUIState.Entites;
        }
    }

    /// <summary>
    /// Public mirror of the preview state. It is set true on every frame a preview is shown and
    /// false on placement or cancel.
    /// </summary>
    public bool EntityBuildingMode = false;
    /// <summary>
    /// Opening layout mode drops the held object, ends build mode and hides the machinery panel.
    /// The state stays None until a layout size is chosen.
    /// </summary>
    public void ToogleLayoutPanel() {
        CancelCurrentBuilding();

        guiState = GUIState.None;
        MachineryPanel.SetActive(false);
        // Each call flips the layout panel's visibility.
        LayoutPanel.SetActive(!LayoutPanel.activeSelf);
    }

    /// <summary>
    /// Switches between Entities and None and drives the panel's "Show" animator flag to match. The
    /// layout panel is always hidden.
    /// </summary>
    public void ToogleMachineryPanel() {
        if (guiState != GUIState.Entites) {
            guiState = GUIState.Entites;
            MachineryPanel.GetComponent<Animator>().SetBool("Show", true);
        }
        else {
            guiState = GUIState.None;
            MachineryPanel.GetComponent<Animator>().SetBool("Show", false);
        }
        LayoutPanel.SetActive(false);
    }

    //Count of layoutfields in x and y axis
    public void SetLayoutSizeWidth(int width) {
        guiState = GUIState.Layout;
        AreaWidth = width;
    }
    public void SetLayoutSizeHeight(int heigt) {
        guiState = GUIState.Layout;
        AreaHeight = heigt;
    }

    void CancelCurrentBuilding(){
        EntityBuildingMode = false;
        // Only an unplaced preview is destroyed. A placed object stays in the scene, and only the
        // reference to it is dropped.
        if (currentBuilding != null && currentBuilding.GetComponent<Placeable>().IsPlaced == false) {
            Destroy(currentBuilding);
        }

        currentBuilding = null;
        buildMode = false;
    }

    /// <summary>
    /// Checks every tile under the preview's collider bounds. With no preview, or no tiles under
    /// it, the footprint counts as valid.
    /// </summary>
    private bool IsInvalidArea() {

        if (currentBuilding == null) {
            return false;
        }
        
        bool isInvalid = false;
        Collider2D[] collider = Physics2D.OverlapAreaAll(currentBuilding.GetComponent<BoxCollider2D>().bounds.min, currentBuilding.GetComponent<BoxCollider2D>().bounds.max, LayerMask.GetMask("Tile"));
     
        foreach (Collider2D col in collider) {

            //Trifft zu egal ob wall or nowall
            if(col.gameObject.GetComponentInChildren<GridPointData>().IsOccupied || col.gameObject.GetComponentInChildren<GridPointData>().IsLocked) {
                isInvalid = true;
            }
            else if (currentBuilding.GetComponent<Placeable>().isWallPlacebale && !col.gameObject.GetComponentInChildren<GridPointData>().IsWall) {
                isInvalid = true;
            }
            //Trifft zu wenn eigentlich selbe Wand aber falsches Tile
            else if (currentBuilding.GetComponent<Placeable>().isWallPlacebale && col.gameObject.GetComponentInChildren<GridPointData>().IsWall && 
                (col.gameObject.GetComponentInChildren<GridPointData>().WallPositionInGrid != WallPosition.North &&
                col.gameObject.GetComponentInChildren<GridPointData>().WallPositionInGrid != WallPosition.South &&
                col.gameObject.GetComponentInChildren<GridPointData>().WallPositionInGrid != WallPosition.West &&
                col.gameObject.GetComponentInChildren<GridPointData>().WallPositionInGrid != WallPosition.East)){
                isInvalid = true;
            }

            //Trifft zu wenn keine Wand auf nicht Wand setzungsfeld geschmissen wird
            else if (!currentBuilding.GetComponent<Placeable>().isWallPlacebale && col.gameObject.GetComponentInChildren<GridPointData>().IsWall) {
                isInvalid = true;
            }
        }
        return isInvalid;
    }

}
