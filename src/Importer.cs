/*
 * Puts a chosen item onto a neighbouring conveyor once every WaitTime seconds while the importer
 * is placed and has an item set. In Templates mode each supply takes the item from ItemDB and
 * subtracts its buy price from money. In the other mode it draws the item from the global
 * inventory and supplies nothing when that returns null. ReadyToSupply picks the conveyor and
 * stores it in convNeighbor for Update to use.
 */
using Gamelogic.Grids;
using UnityEngine;

public class Importer : Machinery {

    public string supplyItem;

    public ImporterType type;

    #region Private Variables

    /// <summary>
    /// Update uses this only after ReadyToSupply has returned true and set it, so it holds the
    /// conveyor that was just found.
    /// </summary>
    private Conveyor convNeighbor;

    private float timeLapsed;
    #endregion


    #region Public Members
    public float WaitTime = 3f;

  
    #endregion


    #region Getter Setters

    public string SupplyItem {
        get {
            return supplyItem;
        }
        set {
            supplyItem = value;
        }
    }


    #endregion




    protected override void AwakeInit()
    {
        base.AwakeInit();
        timeLapsed = 0f;
    }

    private void Start()
    {

    }

    private void Update()
    {
        {

            // An empty supplyItem leaves the importer idle and stops the timer from advancing.
            if (MyPlaceable.IsPlaced && supplyItem != string.Empty)
            {
                // Time beyond WaitTime keeps adding up until a conveyor is ready, and the supply
                // then happens at once.
                if (timeLapsed >= WaitTime && ReadyToSupply())
                {
                    AudioSource source = GetComponent<AudioSource>();
                   // The sound is started only when it is not already playing, so quick repeated
                   // supplies don't restart it.
                   if(source!=null && !source.isPlaying) source.Play();
                    ItemData itemToSupply;
                    if (type == ImporterType.Templates)
                    {
                            itemToSupply = ItemDB.instance.getItemByID(SupplyItem);
                            convNeighbor.ImporterWantToConveyItem(itemToSupply, this);
                        // Each supply in Templates mode charges the item's BuyPrice to the shared
                        // money total.
                        GameDataManager.instance.Money -= itemToSupply.BuyPrice;

                    }
                        
                    else
                    {
                        itemToSupply = GameDataManager.instance.SupplyItemToOutput(SupplyItem);
                        if (itemToSupply != null)
                        {
                            convNeighbor.ImporterWantToConveyItem(itemToSupply, this);
                        }
                    }

                    // The timer resets even when the inventory supplied nothing, so an empty
                    // inventory is tried again only every WaitTime seconds.
                    timeLapsed = 0;
                }

                timeLapsed += Time.deltaTime;
            }
        }
    }
        

  


    /// <summary>
    /// Checks north, south, east, then west and stops at the first conveyor that will accept
    /// content from this importer. When several qualify, north wins.
    /// </summary>
    private bool ReadyToSupply () {
        if (SupplyItem != string.Empty) {
            RectPoint point;
            Machinery machNeighbor;

            // Check North
            point = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.MoveBy(RectPoint.North);
            machNeighbor = GameMapManager_2d.instance.Grid[point].GetComponent<GridPointData>().PlacedEntity;

            if (machNeighbor != null && machNeighbor is Conveyor && machNeighbor.CanAcceptContent(MyPlaceable))
            {
                convNeighbor = (Conveyor)machNeighbor;
                return true;
            }

            // Check South
            point = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.MoveBy(RectPoint.South);
            machNeighbor = GameMapManager_2d.instance.Grid[point].GetComponent<GridPointData>().PlacedEntity;

            if (machNeighbor != null && machNeighbor is Conveyor && machNeighbor.CanAcceptContent(MyPlaceable))
            {
                convNeighbor = (Conveyor)machNeighbor;
                return true;
            }

            // Check East
            point = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.MoveBy(RectPoint.East);
            machNeighbor = GameMapManager_2d.instance.Grid[point].GetComponent<GridPointData>().PlacedEntity;

            if (machNeighbor != null && machNeighbor is Conveyor && machNeighbor.CanAcceptContent(MyPlaceable))
            {
                convNeighbor = (Conveyor)machNeighbor;
                return true;
            }

            // Check West
            point = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.MoveBy(RectPoint.West);
            machNeighbor = GameMapManager_2d.instance.Grid[point].GetComponent<GridPointData>().PlacedEntity;

            if (machNeighbor != null && machNeighbor is Conveyor && machNeighbor.CanAcceptContent(MyPlaceable))
            {
                convNeighbor = (Conveyor)machNeighbor;
                return true;
            }

        }
        return false;
    }



    /// <summary>
    /// Status, sprite and current item all treat an empty supplyItem as meaning no item has been
    /// set.
    /// </summary>
    public override string GetMachineStatus () {
        if (supplyItem == string.Empty) return "Idle";
        return "Working";
    }

    public override Sprite GetMachineCraftItemSprite () {
        if (supplyItem == string.Empty) return null;
        return ItemDB.instance.getSpriteOfItem(SupplyItem);
    }

    public override string GetMachineCurrentItem () {
        if (supplyItem == string.Empty) return null;
        return SupplyItem;
    }

    public override MachineryState SaveState () {
        return new ImporterState() {
            PositionInGrid = GetComponent<Placeable>().PositionInGrid,
            timeLapsed = this.timeLapsed,
            supplyItem = this.supplyItem
        };
    }

    /// <summary>
    /// Restores the timer and the item. The type is not in the saved state, so it keeps its scene
    /// value.
    /// </summary>
    public override void LoadState (MachineryState s) {
        ImporterState state = (ImporterState)s;
        timeLapsed = state.timeLapsed;
        supplyItem = state.supplyItem;
    }

}
