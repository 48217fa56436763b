/*
 * Removes items sitting on this machine's cell, one per interval, but only when a neighbouring
 * conveyor points into it. Update picks a mode from type: exporter mode sells finished products
 * for money and records each sale by day, terminator mode deletes any item, and global-inventory
 * mode stores items the inventory accepts. All three modes share one timer, timeLapsed, and
 * SaveState and LoadState carry that timer across saves.
 */
using System.Collections.Generic;
using Gamelogic.Grids;
using UnityEngine;

public class Exporter : Machinery {

    public ExporterType type;

    #region Private Variables
   
    private Conveyor convNeighbor;

    /// <summary>
    /// Seconds since the last consume attempt. All three modes share it, so changing type keeps the
    /// time already elapsed.
    /// </summary>
    private float timeLapsed;
    #endregion


    #region Public Members
    /// <summary>
    /// Seconds between consume attempts for each mode. At these defaults the terminator can act six
    /// times as often as the exporter (0.5 s against 3 s).
    /// </summary>
    public float WaitTimeExporter = 3f;
    public float WaitTimeTermnator = 0.5f;
    public float WaitTimeGlobalInventoryInput = 2f;
    #endregion


    protected override void AwakeInit()
    {
        base.AwakeInit();
        timeLapsed = 0f;
    }



    private void Update()
    {
        {

            // Nothing is consumed while the machine is unplaced or busy. The timer also stops
            // then, because only the consume methods add deltaTime.
            if (MyPlaceable.IsPlaced && !isBusy) {
                switch (type) {
                    case ExporterType.Exporter:
                        ConsumeItemsExporter();
                        break;
                    case ExporterType.Terminator:
                        ConsumeItemsTerminator();
                        break;
                    case ExporterType.GlobalInventoryInput:
                        ConsumeItemsGlobalInventory();
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void ConsumeItemsExporter () {
        // After the interval passes, the timer keeps growing until ReadyToConsume succeeds, so the
        // first frame that has a feeding conveyor and an item consumes at once. Resetting to 0 and
        // then adding deltaTime starts the next interval at one frame's time.
        if (timeLapsed >= WaitTimeExporter && ReadyToConsume()) {
            Vector2 position = (Vector2)transform.position;
            // The overlap radius is half the box collider's width, and the query looks only at the
            // Item layer. Items a handler holds in its hand are on the Default layer and are not
            // found.
            Collider2D[] cols = Physics2D.OverlapCircleAll (position, GetComponent<BoxCollider2D> ().size.x / 2, LayerMask.GetMask ("Item"));

            if (cols.Length > 0) {

                for (int i = 0; i < cols.Length; i++) {
                    // Only finished products are sold and other types stay where they are. The
                    // break means at most one item leaves per interval.
                    if (cols[i].GetComponent<ItemData>().itemType == ItemType.FinishedProduct)
                    {
                        GameDataManager.instance.Money += cols[i].GetComponent<ItemData>().CalculateItemPrice();
                        // Send to steam
                        if(SteamStatsAndAchievements.instance != null) SteamStatsAndAchievements.instance.PlayerSoldItem(cols[i].GetComponent<ItemData>().ID);

                        //ItemsDayTable
                        List<IDQuantityRecord> RecordsList = null;
                        // ItemsDayTable maps a day number to per-item sale counts. When that day
                        // has no entry yet, RecordsList stays null.
                        GameDataManager.instance.ItemsDayTable.TryGetValue(GameDataManager.instance.DayCount, out RecordsList);

                        IDQuantityRecord idQuantity = null;
                        // The first sale of a day creates the list with a count of 1. Example:
                        // selling A, A, then B on day 4 ends with [A:2, B:1]; A's record is
                        // incremented in place and B's record is appended.
                        if (RecordsList == null) {
                            RecordsList = new List<IDQuantityRecord>();
                            idQuantity = new IDQuantityRecord();
                            idQuantity.ItemID = cols[i].GetComponent<ItemData>().ID;
                            idQuantity.Quantity = 1;
                            RecordsList.Add(idQuantity);
                            GameDataManager.instance.ItemsDayTable.Add(GameDataManager.instance.DayCount, RecordsList);
                        }
                        else
                        {
                            idQuantity = RecordsList.Find(item => item.ItemID == cols[i].GetComponent<ItemData>().ID);
                            if (idQuantity != null) idQuantity.Quantity++;
                            else
                            {
                                idQuantity = new IDQuantityRecord();
                                idQuantity.ItemID = cols[i].GetComponent<ItemData>().ID;
                                idQuantity.Quantity = 1;
                                GameDataManager.instance.ItemsDayTable[GameDataManager.instance.DayCount].Add(idQuantity);
                            }
                        }
                        Destroy(cols[i].gameObject);
                        break;
                    }
                }

            }
            timeLapsed = 0;
        }

        timeLapsed += Time.deltaTime;
    }


    private void ConsumeItemsGlobalInventory () {
        if (timeLapsed >= WaitTimeGlobalInventoryInput && ReadyToConsume()) {
            Vector2 position = (Vector2)transform.position;
            Collider2D[] cols = Physics2D.OverlapCircleAll (position, GetComponent<BoxCollider2D> ().size.x / 2, LayerMask.GetMask ("Item"));

            if (cols.Length > 0) {

                for (int i = 0; i < cols.Length; i++) {

                    // Items the global inventory refuses are skipped, so a later item in the
                    // overlap can still be taken. Only one unit is stored per interval.
                    if (CanConsumeItemToGlobalInventory (cols[i].GetComponent<ItemData> ().ID)) {
                        GameDataManager.instance.AddContentToGlobalInventory (cols[i].GetComponent<ItemData> ().ID, 1);
                        Destroy (cols[i].gameObject);
                        break;
                    }
                }

            }
            timeLapsed = 0;
        }

        timeLapsed += Time.deltaTime;
    }

    private void ConsumeItemsTerminator () {
        if (timeLapsed >= WaitTimeTermnator && ReadyToConsume()) {
            Vector2 position = (Vector2)transform.position;
            Collider2D[] cols = Physics2D.OverlapCircleAll (position, GetComponent<BoxCollider2D> ().size.x / 2, LayerMask.GetMask ("Item"));

            if (cols.Length > 0) {

                for (int i = 0; i < cols.Length; i++) {
                                
                    // Terminator mode destroys the first overlapping item of any type, with no
                    // payment and no record.
                    Destroy (cols[i].gameObject);
                    break;

                }

            }
            timeLapsed = 0;
        }

        timeLapsed += Time.deltaTime;
    }


    /// <summary>
    /// Returns true only when some side of the first occupied cell holds a conveyor facing into
    /// this machine and an item overlaps it. All four sides are checked, so if several conveyors
    /// qualify, convNeighbor ends as the last match in north, south, east, west order.
    /// </summary>
    private bool ReadyToConsume () {

        bool canConsume = false;
        RectPoint point;
        Machinery machNeighbor;

        // Check North
        point = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.MoveBy(RectPoint.North);
        machNeighbor = GameMapManager_2d.instance.Grid[point].GetComponent<GridPointData>().PlacedEntity;

        // A north neighbour must face South to feed this cell. The other sides likewise need the
        // opposite direction.
        if (machNeighbor != null && machNeighbor is Conveyor && machNeighbor.MyPlaceable.EntityDirection == Direction.South)
        {
            convNeighbor = (Conveyor)machNeighbor;
            canConsume = true;
        }

        // Check South
        point = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.MoveBy(RectPoint.South);
        machNeighbor = GameMapManager_2d.instance.Grid[point].GetComponent<GridPointData>().PlacedEntity;

        if (machNeighbor != null && machNeighbor is Conveyor && machNeighbor.MyPlaceable.EntityDirection == Direction.North)
        {
            convNeighbor = (Conveyor)machNeighbor;
            canConsume = true;
        }

        // Check East
        point = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.MoveBy(RectPoint.East);
        machNeighbor = GameMapManager_2d.instance.Grid[point].GetComponent<GridPointData>().PlacedEntity;

        if (machNeighbor != null && machNeighbor is Conveyor && machNeighbor.MyPlaceable.EntityDirection == Direction.West)
        {
            convNeighbor = (Conveyor)machNeighbor;
            canConsume = true;
        }

        // Check West
        point = MyPlaceable.pointsOccubiedByEntity[0].GridPoint.MoveBy(RectPoint.West);
        machNeighbor = GameMapManager_2d.instance.Grid[point].GetComponent<GridPointData>().PlacedEntity;

        if (machNeighbor != null && machNeighbor is Conveyor && machNeighbor.MyPlaceable.EntityDirection == Direction.East)
        {
            convNeighbor = (Conveyor)machNeighbor;
            canConsume = true;
        }


        bool hasItem = false;

        Vector2 position = (Vector2)transform.position;
        Collider2D[] cols = Physics2D.OverlapCircleAll (position, GetComponent<BoxCollider2D> ().size.x / 2, LayerMask.GetMask ("Item"));
        if (cols.Length >= 1) hasItem = true;


        return canConsume && hasItem;

    }

    private bool CanConsumeItemToGlobalInventory(string ItemID)
    {
        return GameDataManager.instance.CanGlobalInventoryAcceptItem(ItemID);
    }

    public override MachineryState SaveState ()
    {
        return new ExporterState() {
            PositionInGrid = GetComponent<Placeable> ().PositionInGrid,
            type = this.type,
            timeLapsed = this.timeLapsed
        };
    }

    public override void LoadState (MachineryState s)
    {
        // The cast assumes the state came from this class's SaveState. Only type and timer are
        // applied here.
        ExporterState state = (ExporterState)s;
        this.type = state.type;
        this.timeLapsed = state.timeLapsed;
    }

}
