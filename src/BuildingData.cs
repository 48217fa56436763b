using System.Collections.Generic;
using UnityEngine;
using Gamelogic;

public class BuildingData : MonoBehaviour {

    public string Name;
    public int CreditCost;
    public int ToolsCost;
    public int MaterialCost;
    public Vector2 Dimension;
    
    private List<GridPointData> tilesOfTheBuilding;
    public List<GridPointData> TilesOfTheBuilding
    {
        get { return tilesOfTheBuilding; }
        set { tilesOfTheBuilding = value; }
    }


    /// <summary>
    /// Shared list of every awake building. It is created on the first Awake and reset to null when
    /// the last building is destroyed.
    /// </summary>
    private static List<BuildingData> allBuidlings;

	private void Awake()
	{
        if (allBuidlings == null)
        {
            allBuidlings = new List<BuildingData>();
        }
        allBuidlings.Add(this);
	}

	protected void OnDestroy()
	{
        allBuidlings.Remove(this);
        if (allBuidlings.Count == 0)
        {
            allBuidlings = null;
        }
	}

	// Use this for initialization
	void Start () {
        // The tiles its Placeable covers, shared from Start on; the list is null for code that reads it earlier.
        this.TilesOfTheBuilding = GetComponent<Placeable>().pointsOccubiedByEntity;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
