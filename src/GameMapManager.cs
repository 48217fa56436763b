using Gamelogic.Grids;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameMapManager : MonoBehaviour {

    public GameObject cellPrefab;

    public int width = 5;
    public int length = 5;

    GameObject gridRoot;
    DiamondGrid<GameObject> grid;

    IMap3D<DiamondPoint> map;

    public DiamondGrid<GameObject> Grid { get {return grid; } }

    public IMap3D<DiamondPoint> Map { get {return map; } }

    public void Awake() {
        gridRoot = this.gameObject;
    }

    public void Start() {
        BuildGrid();
    }

    private void BuildGrid() {
        // Diamond grid of size 50. Diagonal cells count as neighbours.
        grid = DiamondGrid<GameObject>.Diamond(50);
        grid.SetNeighborsMainAndDiagonals();


        // Map the grid to the screen
        map = new DiamondMap(new Vector2(1f, 0.5f))
            .WithWindow(ScreenRect)
            .AlignMiddleCenter(grid)
            .To3DXY();

        var cellMap = map.To2D();
        cellMap.AnchorCellBottomCenter();

        // Each cell is named after its point, and that name is written to a child named "txt", so
        // the prefab needs a TextMesh there.
        foreach (DiamondPoint p in grid) {
            GameObject cell = Instantiate(cellPrefab);
            Vector3 pos = map[p];
            cell.transform.parent = gridRoot.transform;
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = pos;
            cell.name = p.ToString();
            cell.transform.Find("txt").GetComponent<TextMesh>().text = cell.name;
            grid[p] = cell;
        }
    }


    // Update is called once per frame
    void Update() {

        if (Input.GetMouseButtonDown(0)) {
            Vector3 pointer = GridBuilderUtils.ScreenToWorld(gridRoot, Input.mousePosition);
            // World position is converted to a grid point. Clicks outside the grid are ignored.
            DiamondPoint p = map[pointer];

            // point in grid
            if (grid.Contains(p)) {
                grid[p].GetComponentInChildren<SpriteRenderer>().color = Color.green;
                SelectGridArea(width, length, p);
            }
        }
    }

    /// <summary>
    /// This paints a row of width cells and a column of length cells from p, then repeats from p +
    /// (1,1) with both reduced by one. Equal sizes fill the square: 5 and 5 colour a 5x5 block. The
    /// recursion stops once both reach 0; cells past the grid's edge are left out.
    /// </summary>
    void SelectGridArea(int width, int length, DiamondPoint p) {
        // for width
        for (int i = 0; i < width && grid.Contains(p.MoveBy(new DiamondPoint(i,0))); i++) {
            grid[p.MoveBy(new DiamondPoint(i,0))].GetComponentInChildren<SpriteRenderer>().color = Color.green;
        }

        for (int i = 0; i < length && grid.Contains(p.MoveBy(new DiamondPoint(0,i))); i++) {
            grid[p.MoveBy(new DiamondPoint(0,i))].GetComponentInChildren<SpriteRenderer>().color = Color.green;
        }

        DiamondPoint np = p.MoveBy(new DiamondPoint(1, 1));


        if (width == 0 && length == 0) {

            return;
        }

        SelectGridArea(Mathf.Max(0,width-1),Mathf.Max(0,length-1),np);

    }


    /// <summary>
    /// A screen-sized rectangle centred on the origin. Example: 1920x1080 gives (-960, -540, 1920,
    /// 1080).
    /// </summary>
    public Rect ScreenRect { get { return new Rect(-Screen.width/2f, -Screen.height/2f, Screen.width, Screen.height); } }
}
