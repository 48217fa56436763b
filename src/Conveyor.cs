/*
 * Moves item objects along a grid-placed belt tile each frame and trades them with neighbouring
 * machines. Items are never held in a list: every method finds them with Physics2D queries on the
 * Item layer around the tile's position, so an item belongs to whichever conveyor's circle
 * currently overlaps it. Update drives Convey, which keeps each item on one of two lanes offset
 * sideways from the centre and pushes it along the facing when its front is clear. A handler first
 * calls a HandlerAskForItem overload, which remembers the chosen collider, then
 * HandlerWillLeaveWithItem destroys it; incoming items arrive through HandlerDidArriveWithItem,
 * which spawns a fresh object on a lane picked from the sender's grid position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gamelogic.Grids;

/// <summary>
/// Speed, isBusy, canAcceptContent and MyPlaceable are not declared here and come through
/// Machinery; the first grid point occupied by MyPlaceable serves as this tile's grid position
/// throughout.
/// </summary>
public class Conveyor : Machinery {

    // Conveyor Slots
    private Collider2D leftSlotCollider;
    /// <summary>
    /// Both slot colliders are children under Sprite, found in AwakeInit; CanAcceptContent uses
    /// their positions and box widths to test whether a lane entrance already holds an item.
    /// </summary>
    private Collider2D rightSlotCollider;


    /// <summary>
    /// Set by either HandlerAskForItem overload and consumed by HandlerWillLeaveWithItem, which
    /// destroys it and resets it to null, so the two calls must come in that order for the chosen
    /// item to vanish.
    /// </summary>
    private Collider2D itemWillBeHndled = null;

    // DEBUG
    private Collider2D colItemGizmo = null;

    // Conveyors movement related variables
    public float RayOffsetTest = 0.1f;
    /// <summary>
    /// Used twice: as the length of the sideways raycasts in Convey and as the gap beyond an item's
    /// front edge where Convey probes for a blocking item.
    /// </summary>
    private float ItemSeperationDistance = 0.02f;
    /// <summary>
    /// Reaches an item on either lane up to the tile's end (0.5 along the belt), so the next
    /// conveyor of a straight run picks up where this one lets go.
    /// </summary>
    private float conveyorSearchRadius = 0.4f;
    /// <summary>
    /// Sideways offset of each lane from the tile centre: Convey snaps drifting items onto plus or
    /// minus 0.25, and HandlerDidArriveWithItem spawns new items at that offset.
    /// </summary>
    private float adjustThereshold = 0.25f;
    /// <summary>
    /// Pulls each front probe 0.06 inward from the item's side edges, so the probes sample the
    /// space just ahead of the item's own width rather than its exact corners.
    /// </summary>
    private float tinyValue = 0.06f;

    /// <summary>
    /// Always reports CornerStatus.None; nothing in this class marks a tile as a corner.
    /// </summary>
    public CornerStatus ConveyorCornerStatus { get { return CornerStatus.None; } }



    // Start is called before the first frame update
    protected override void AwakeInit() {
        base.AwakeInit();

        // Convey multiplies Speed by Time.deltaTime, so at 1.0 an unblocked item advances one
        // world unit per second.
        Speed = 1.0f;

        // A conveyor starts open to deliveries; CanAcceptContent then decides per lane.
        canAcceptContent = true;

        // Slots Colliders
        leftSlotCollider = this.transform.Find("Sprite").Find("LeftSlot").GetComponent<Collider2D>();
        // Transform.Find walks the child paths Sprite/LeftSlot and Sprite/RightSlot, so both
        // children must exist with a Collider2D for the slot checks to work.
        rightSlotCollider = this.transform.Find("Sprite").Find("RightSlot").GetComponent<Collider2D>();

    }

    // Update is called once per frame

    private void Update() {

        // Items move only while the placeable is placed on the grid, so a conveyor still being
        // positioned leaves items where they are.
        if (MyPlaceable.IsPlaced && !isBusy) {
            // Conveyors actions
            Convey();
        }

    }



    /// <summary>
    /// Returns false only when the slot facing the asking placeable already overlaps an Item-layer
    /// collider; every other case, including an unknown facing, returns true.
    /// </summary>
    public override bool CanAcceptContent(Placeable AskPlaceable) {

        // Both points come from the first occupied cell, so for a multi-cell asker only that cell
        // decides which side it stands on.
        RectPoint askPlaceableGridPoint = AskPlaceable.pointsOccubiedByEntity[0].GridPoint;
        RectPoint myGridPoint = MyPlaceable.pointsOccubiedByEntity[0].GridPoint;

        // Occupancy is tested with a circle whose radius is half the slot box width, centred on
        // the slot transform, not with the box shape itself.
        BoxCollider2D leftSlotBoxCol = leftSlotCollider.gameObject.GetComponent<BoxCollider2D>();
        BoxCollider2D rightSlotBoxCol = rightSlotCollider.gameObject.GetComponent<BoxCollider2D>();

        // Every facing repeats the same two-way choice with axes swapped or signs flipped, and in
        // each one an asker off the conveyor's row or column falls into the right-slot branch.
        switch (MyPlaceable.EntityDirection) {

            case Direction.North:

                // Example with a North-facing conveyor at (5,5): askers at (4,5), (5,4) or (5,6)
                // take the right-slot test, one at (6,5) takes the left-slot test, and an asker on
                // (5,5) itself skips both and gets true.
                if (askPlaceableGridPoint.X < myGridPoint.X || askPlaceableGridPoint.Y != myGridPoint.Y) {
                    // Ask placeable is standing  on right conveyor corner

                    if (Physics2D.OverlapCircleAll(rightSlotCollider.transform.position, rightSlotBoxCol.size.x / 2, LayerMask.GetMask("Item")).Length >= 1)
                        return false;

                }
                else if (askPlaceableGridPoint.X > myGridPoint.X) {
                    // Ask placeable is standing  on left conveyor corner

                    if (Physics2D.OverlapCircleAll(leftSlotCollider.transform.position, leftSlotBoxCol.size.x / 2, LayerMask.GetMask("Item")).Length >= 1)
                        return false;


                }

                break;

            case Direction.South:


                // Mirror of North: an asker east of the conveyor, or off its row, is checked
                // against the right slot; one to the west against the left slot.
                if (askPlaceableGridPoint.X > myGridPoint.X || askPlaceableGridPoint.Y != myGridPoint.Y) {
                    // Ask placeable is standing  on right conveyor corner

                    if (Physics2D.OverlapCircleAll(rightSlotCollider.transform.position, rightSlotBoxCol.size.x / 2, LayerMask.GetMask("Item")).Length >= 1)
                        return false;

                }
                else if (askPlaceableGridPoint.X < myGridPoint.X) {
                    // Ask placeable is standing  on left conveyor corner

                    if (Physics2D.OverlapCircleAll(leftSlotCollider.transform.position, leftSlotBoxCol.size.x / 2, LayerMask.GetMask("Item")).Length >= 1)
                        return false;


                }

                break;

            case Direction.East:

                // The lane axis is y here: an asker north of the conveyor, or off its column, is
                // checked against the right slot; one to the south against the left slot.
                if (askPlaceableGridPoint.Y > myGridPoint.Y || askPlaceableGridPoint.X != myGridPoint.X) {
                    // Ask placeable is standing  on right conveyor corner

                    if (Physics2D.OverlapCircleAll(rightSlotCollider.transform.position, rightSlotBoxCol.size.x / 2, LayerMask.GetMask("Item")).Length >= 1)
                        return false;

                }
                else if (askPlaceableGridPoint.Y < myGridPoint.Y) {
                    // Ask placeable is standing  on left conveyor corner

                    if (Physics2D.OverlapCircleAll(leftSlotCollider.transform.position, leftSlotBoxCol.size.x / 2, LayerMask.GetMask("Item")).Length >= 1)
                        return false;


                }

                break;
            case Direction.West:

                // An asker south of the conveyor, or off its column, is checked against the right
                // slot; one to the north against the left slot.
                if (askPlaceableGridPoint.Y < myGridPoint.Y || askPlaceableGridPoint.X != myGridPoint.X) {
                    // Ask placeable is standing  on right conveyor corner

                    if (Physics2D.OverlapCircleAll(rightSlotCollider.transform.position, rightSlotBoxCol.size.x / 2, LayerMask.GetMask("Item")).Length >= 1)
                        return false;

                }
                else if (askPlaceableGridPoint.Y > myGridPoint.Y) {
                    // Ask placeable is standing  on left conveyor corner

                    if (Physics2D.OverlapCircleAll(leftSlotCollider.transform.position, leftSlotBoxCol.size.x / 2, LayerMask.GetMask("Item")).Length >= 1)
                        return false;


                }

                break;
            // An unknown facing tests no slot and accepts.
            default:
                break;
        }

        return true;
    }

    /// <summary>
    /// Each call handles every Item collider within conveyorSearchRadius of the centre once: an
    /// item more than adjustThereshold off centre sideways may be snapped onto its lane, otherwise
    /// it is moved along the facing if its front is clear. Snapping and moving never happen to the
    /// same item in the same frame.
    /// </summary>
    private void Convey() {

        // isBusy brackets the whole pass, and Update calls Convey only while it is false.
        isBusy = true;

        // Conveyor Sound
        AudioSource belt = GetComponent<AudioSource>();
        // Play is called only when the source exists, is enabled and is silent, so the belt sound
        // is not restarted every frame.
        if (belt != null && !belt.isPlaying && belt.enabled) {

            belt.Play();

        }


        // Conveyors movements
        Collider2D[] items = Physics2D.OverlapCircleAll(transform.position, conveyorSearchRadius, LayerMask.GetMask("Item"));


        foreach (Collider2D item in items) {

            switch (MyPlaceable.EntityDirection) {
                case Direction.North:
                    // Lateral offset is item x minus conveyor x. With the conveyor at x = 2, an
                    // item at 1.7 has offset -0.3, below -0.25, and is set to 1.75; on later
                    // frames its offset is -0.25, which fails both strict tests and lets the last
                    // branch move it.
                    if ((item).transform.position.x - transform.position.x < -adjustThereshold) {

                        // The ray starts RayOffsetTest to the right of the item centre and runs
                        // ItemSeperationDistance further right; the snap goes ahead only when it
                        // reports fewer than two Item hits, otherwise the item stays off lane and
                        // is tried again next frame.
                        RaycastHit2D[] leftCheck = Physics2D.RaycastAll((item).transform.position + new Vector3(RayOffsetTest, 0, 0), Vector2.right, ItemSeperationDistance, LayerMask.GetMask("Item"));
                        if (leftCheck.Length < 2) {
                            // We have no item to left, so we can fix item position on center
                            item.transform.position = new Vector3(transform.position.x - adjustThereshold, item.transform.position.y, item.transform.position.z);
                        }
                    }
                    else if ((item).transform.position.x - transform.position.x > adjustThereshold) {

                        // Same check on the other side: the ray starts RayOffsetTest left of the
                        // centre and is cast left.
                        RaycastHit2D[] rightCheck = Physics2D.RaycastAll((item).transform.position + new Vector3(-RayOffsetTest, 0, 0), Vector2.left, ItemSeperationDistance, LayerMask.GetMask("Item"));
                        if (rightCheck.Length < 2) {
                            // We have no item to right, so we can fix item position on center
                            item.transform.position = new Vector3(transform.position.x + adjustThereshold, item.transform.position.y, item.transform.position.z);
                        }
                    }
                    else {

                        // Get Original Object
                        BoxCollider2D boxCol = (BoxCollider2D)item;

                        // The cast requires every Item-layer collider to be a BoxCollider2D. Both
                        // probes sit ItemSeperationDistance above the item's top edge, each pulled
                        // tinyValue in from a side: for a 0.2 by 0.2 item at (2, 3) they are
                        // (2.04, 3.12) and (1.96, 3.12).
                        Vector2 leftTop = new Vector2(item.transform.position.x + (boxCol.size.x / 2 - tinyValue), item.transform.position.y + (boxCol.size.y / 2 + ItemSeperationDistance));
                        Collider2D leftTopObject = Physics2D.OverlapPoint(leftTop, LayerMask.GetMask("Item"));

                        Vector2 rightTop = new Vector2(item.transform.position.x - (boxCol.size.x / 2 - tinyValue), item.transform.position.y + (boxCol.size.y / 2 + ItemSeperationDistance));
                        Collider2D rightTopObject = Physics2D.OverlapPoint(rightTop, LayerMask.GetMask("Item"));

                        // The item's position in the conveyor's local space bounds movement: only
                        // an item whose local y lies within plus or minus 0.5 is advanced, so once
                        // it passes that bound this conveyor stops pushing it.
                        float inverseYpoz = transform.InverseTransformPoint(item.transform.position).y;

                        bool inverseYCheck = (inverseYpoz <= 0.5 && inverseYpoz >= -0.5) ? true : false;

                        // Movement needs both probes empty and the item inside the local bound;
                        // otherwise the item waits in place this frame.
                        if (leftTopObject == null && rightTopObject == null && inverseYCheck) {
                            // The step is taken in world space, so it is Speed * deltaTime along
                            // +y whatever the conveyor transform's rotation.
                            item.transform.Translate(0, Speed * Time.deltaTime, 0, Space.World);
                        }
                    }


                    break;
                // Lateral handling matches North; only the probes and the step are flipped toward
                // -y.
                case Direction.South:

                    if ((item).transform.position.x - transform.position.x < -adjustThereshold) {

                        RaycastHit2D[] leftCheck = Physics2D.RaycastAll((item).transform.position + new Vector3(RayOffsetTest, 0, 0), Vector2.right, ItemSeperationDistance, LayerMask.GetMask("Item"));
                        if (leftCheck.Length < 2) {
                            // We have no item to left, so we can fix item position on center
                            item.transform.position = new Vector3(transform.position.x - adjustThereshold, item.transform.position.y, item.transform.position.z);
                        }
                    }
                    else if ((item).transform.position.x - transform.position.x > adjustThereshold) {

                        RaycastHit2D[] rightCheck = Physics2D.RaycastAll((item).transform.position + new Vector3(-RayOffsetTest, 0, 0), Vector2.left, ItemSeperationDistance, LayerMask.GetMask("Item"));
                        if (rightCheck.Length < 2) {
                            // We have no item to right, so we can fix item position on center
                            item.transform.position = new Vector3(transform.position.x + adjustThereshold, item.transform.position.y, item.transform.position.z);
                        }
                    }
                    else {

                        // Get Original Object
                        BoxCollider2D boxCol = (BoxCollider2D)item;

                        // Probes sit below the item's bottom edge, because the item travels down.
                        Vector2 leftTop = new Vector2(item.transform.position.x + (boxCol.size.x / 2 - tinyValue), item.transform.position.y - (boxCol.size.y / 2 + ItemSeperationDistance));
                        Collider2D leftTopObject = Physics2D.OverlapPoint(leftTop, LayerMask.GetMask("Item"));

                        Vector2 rightTop = new Vector2(item.transform.position.x - (boxCol.size.x / 2 - tinyValue), item.transform.position.y - (boxCol.size.y / 2 + ItemSeperationDistance));
                        Collider2D rightTopObject = Physics2D.OverlapPoint(rightTop, LayerMask.GetMask("Item"));

                        float inverseYpoz = transform.InverseTransformPoint(item.transform.position).y;
                        bool inverseYCheck = (inverseYpoz <= 0.5 && inverseYpoz >= -0.5) ? true : false;

                        // Same rule as North with the step along -y in world space.
                        if (leftTopObject == null && rightTopObject == null && inverseYCheck)
                            item.transform.Translate(0, -Speed * Time.deltaTime, 0, Space.World);
                    }

                    break;
                case Direction.East:

                    // For East and West the lane axis is y: the offset is item y minus conveyor y,
                    // with the same plus or minus 0.25 snap.
                    if ((item).transform.position.y - transform.position.y < -adjustThereshold) {

                        // The ray starts RayOffsetTest above the item centre and is cast up; fewer
                        // than two hits allows the snap.
                        RaycastHit2D[] leftCheck = Physics2D.RaycastAll((item).transform.position + new Vector3(0, RayOffsetTest, 0), Vector2.up, ItemSeperationDistance, LayerMask.GetMask("Item"));
                        if (leftCheck.Length < 2) {
                            // We have no item to left, so we can fix item position on center
                            item.transform.position = new Vector3(item.transform.position.x, transform.position.y - adjustThereshold, item.transform.position.z);
                        }
                    }
                    else if ((item).transform.position.y - transform.position.y > adjustThereshold) {

                        // The ray starts RayOffsetTest below the item centre and is cast down.
                        RaycastHit2D[] rightCheck = Physics2D.RaycastAll((item).transform.position + new Vector3(0, -RayOffsetTest, 0), Vector2.down, ItemSeperationDistance, LayerMask.GetMask("Item"));
                        if (rightCheck.Length < 2) {
                            // We have no item to right, so we can fix item position on center
                            item.transform.position = new Vector3(item.transform.position.x, transform.position.y + adjustThereshold, item.transform.position.z);
                        }
                    }
                    else {

                        // Get Original Object
                        BoxCollider2D boxCol = (BoxCollider2D)item;

                        // Probes sit ItemSeperationDistance right of the item's right edge, inset
                        // tinyValue from its top and bottom.
                        Vector2 leftTop = new Vector2(item.transform.position.x + (boxCol.size.x / 2 + ItemSeperationDistance), item.transform.position.y + (boxCol.size.y / 2 - tinyValue));
                        Collider2D leftTopObject = Physics2D.OverlapPoint(leftTop, LayerMask.GetMask("Item"));

                        Vector2 rightTop = new Vector2(item.transform.position.x + (boxCol.size.x / 2 + ItemSeperationDistance), item.transform.position.y - (boxCol.size.y / 2 - tinyValue));
                        Collider2D rightTopObject = Physics2D.OverlapPoint(rightTop, LayerMask.GetMask("Item"));

                        // The bound is on local x here, since the item travels along x.
                        float inverseXpoz = transform.InverseTransformPoint(item.transform.position).x;
                        bool inverseXCheck = (inverseXpoz <= 0.5 && inverseXpoz >= -0.5) ? true : false;

                        if (leftTopObject == null && rightTopObject == null && inverseXCheck) {

                            // World-space step along +x.
                            item.transform.Translate(Speed * Time.deltaTime, 0, 0, Space.World);
                        }

                    }

                    break;
                case Direction.West:

                    if ((item).transform.position.y - transform.position.y < -adjustThereshold) {

                        RaycastHit2D[] leftCheck = Physics2D.RaycastAll((item).transform.position + new Vector3(0, RayOffsetTest, 0), Vector2.up, ItemSeperationDistance, LayerMask.GetMask("Item"));
                        if (leftCheck.Length < 2) {
                            // We have no item to left, so we can fix item position on center
                            item.transform.position = new Vector3(item.transform.position.x, transform.position.y - adjustThereshold, item.transform.position.z);
                        }
                    }
                    else if ((item).transform.position.y - transform.position.y > adjustThereshold) {

                        RaycastHit2D[] rightCheck = Physics2D.RaycastAll((item).transform.position + new Vector3(0, -RayOffsetTest, 0), Vector2.down, ItemSeperationDistance, LayerMask.GetMask("Item"));
                        if (rightCheck.Length < 2) {
                            // We have no item to right, so we can fix item position on center
                            item.transform.position = new Vector3(item.transform.position.x, transform.position.y + adjustThereshold, item.transform.position.z);
                        }
                    }
                    else {

                        // Same BoxCollider2D requirement as the other facings.
                        BoxCollider2D boxCol = (BoxCollider2D)item;

                        // Probes sit ItemSeperationDistance left of the item's left edge, inset
                        // tinyValue from its top and bottom.
                        Vector2 leftTop = new Vector2(item.transform.position.x - (boxCol.size.x / 2 + ItemSeperationDistance), item.transform.position.y + (boxCol.size.y / 2 - tinyValue));
                        Collider2D leftTopObject = Physics2D.OverlapPoint(leftTop, LayerMask.GetMask("Item"));

                        Vector2 rightTop = new Vector2(item.transform.position.x - (boxCol.size.x / 2 + ItemSeperationDistance), item.transform.position.y - (boxCol.size.y / 2 - tinyValue));
                        Collider2D rightTopObject = Physics2D.OverlapPoint(rightTop, LayerMask.GetMask("Item"));


                        float inverseXpoz = transform.InverseTransformPoint(item.transform.position).x;
                        bool inverseXCheck = (inverseXpoz <= 0.5 && inverseXpoz >= -0.5) ? true : false;


                        if (leftTopObject == null && rightTopObject == null && inverseXCheck) {

                            // World-space step along -x.
                            item.transform.Translate(-Speed * Time.deltaTime, 0, 0, Space.World);
                        }

                    }
                    break;
                default:
                    break;
            }

            // After the loop this holds the last collider handled in the pass, or keeps its
            // previous value when no item was found.
            colItemGizmo = item;
        }
        isBusy = false;
    }


    /// <summary>
    /// Maps the facing to a unit world vector; an unknown facing yields up, the same as North.
    /// </summary>
    private Vector2 GetMovementDirectionVector() {

        Vector2 movementDirectionVector;

        switch (MyPlaceable.EntityDirection) {

            case Direction.North:

                movementDirectionVector = new Vector2(0, 1);

                break;

            case Direction.South:

                movementDirectionVector = new Vector2(0, -1);

                break;

            case Direction.East:

                movementDirectionVector = new Vector2(1, 0);

                break;

            case Direction.West:

                movementDirectionVector = new Vector2(-1, 0);

                break;
            default:

                movementDirectionVector = new Vector2(0, 1);

                break;

        }

        return movementDirectionVector;
    }

    /// <summary>
    /// Every Item collider within 0.5 of the centre is destroyed along with the conveyor.
    /// </summary>
    private void OnDestroy() {

        // Destroy any item which is over or on this conveyor
        Collider2D[] items = Physics2D.OverlapCircleAll(this.transform.position, 0.5f, LayerMask.GetMask("Item"));
        foreach (Collider2D item in items) {

            Destroy(item.gameObject);

        }

    }


    /// <summary>
    /// Takes a single Item collider within 0.5 of the centre, a wider reach than
    /// conveyorSearchRadius, and remembers it for HandlerWillLeaveWithItem; with no item the field
    /// becomes null and null is returned.
    /// </summary>
    public override ItemData HandlerAskForItem() {
        // Get an item
        itemWillBeHndled = Physics2D.OverlapCircle(transform.position, 0.5f, LayerMask.GetMask("Item"));

        if (itemWillBeHndled != null)
            return itemWillBeHndled.GetComponent<ItemData>();
        else
            return null;
    }



    /// <summary>
    /// Finishes a hand-off by destroying the remembered item object; the receiving side builds a
    /// new object from the ItemData, as HandlerDidArriveWithItem does, and clearing the field makes
    /// a repeated call do nothing.
    /// </summary>
    public override void HandlerWillLeaveWithItem() {

        // We have to destroy item we just moved
        if (itemWillBeHndled != null)
            Destroy(itemWillBeHndled.gameObject);

        itemWillBeHndled = null;

    }


    /// <summary>
    /// This method act like conveyor AskForItem() method. But this version of HandlerAskForItem pass destination machine needs as parameter. 
    /// If any item in conveyor matches destination needs, conveyor grab that item. Else nothing is grabbed.
    /// </summary>
    /// <param name="destinationNeeds"> Destination machine needs  </param>
    /// <returns></returns>
    public override ItemData HandlerAskForItem(List<string> destinationNeeds) {

        // Same 0.5 reach as the parameterless overload.
        Collider2D[] itemsOnConveyor = Physics2D.OverlapCircleAll(transform.position, 0.5f, LayerMask.GetMask("Item"));

        // With no item in reach, null is returned and itemWillBeHndled is left as it was.
        if (itemsOnConveyor.Length != 0) {
            // If destination accept any type of item, just return first finded item
            if (destinationNeeds.Contains("Any")) {
                // "Any" is checked before the per-ID search, so the first collider in the query
                // result is taken whatever its ID.
                itemWillBeHndled = itemsOnConveyor[0];
                return itemWillBeHndled.GetComponent<ItemData>();
            }

            // Iterate through items on conveyor and return if any item is in destinations item needs list
            for (int i = 0; i < itemsOnConveyor.Length; i++) {
                // Matching is by the ItemData ID string, and the first match in query order wins;
                // when nothing matches, null is returned and itemWillBeHndled keeps whatever it
                // held before.
                if (destinationNeeds.Contains(itemsOnConveyor[i].GetComponent<ItemData>().ID)) {
                    itemWillBeHndled = itemsOnConveyor[i];
                    return itemWillBeHndled.GetComponent<ItemData>();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Spawns a fresh item object from the item's ID through ItemDB and places it on a lane chosen
    /// by where the delivering machine sits relative to this conveyor; the incoming ItemData is
    /// read only for its ID.
    /// </summary>
    public override void HandlerDidArriveWithItem(ItemData item, Vector3 deliveryPosition, Machinery hndlr) {


        GameObject newItem = ItemDB.instance.getNewItemInstance(item.ID.ToString());

        RectPoint deliveryHandlerGridPoint = hndlr.MyPlaceable.pointsOccubiedByEntity[0].GridPoint;
        RectPoint thisConveyorGridPoint = MyPlaceable.pointsOccubiedByEntity[0].GridPoint;


        // Every spawned item is placed at z = 0.
        float zPoz = 0;


        // Set item locations
        switch (MyPlaceable.EntityDirection) {

            case Direction.North:

                // North-facing conveyor at world (2,3): a sender to the west puts the item at
                // (2.25, 3), one to the east at (1.75, 3), one ahead or behind at (2.25, 2.75); a
                // sender on the same grid point matches no branch and the item keeps the position
                // ItemDB gave it.
                if (deliveryHandlerGridPoint.X < thisConveyorGridPoint.X) {

                    newItem.transform.position = new Vector3(transform.position.x + adjustThereshold, transform.position.y, zPoz);

                }
                else if (deliveryHandlerGridPoint.X > thisConveyorGridPoint.X) {

                    newItem.transform.position = new Vector3(transform.position.x - adjustThereshold, transform.position.y, zPoz);

                }
                else if (deliveryHandlerGridPoint.Y < thisConveyorGridPoint.Y) {

                    newItem.transform.position = new Vector3(transform.position.x + adjustThereshold, transform.position.y - adjustThereshold, zPoz);

                }
                else if (deliveryHandlerGridPoint.Y > thisConveyorGridPoint.Y) {

                    newItem.transform.position = new Vector3(transform.position.x + adjustThereshold, transform.position.y - adjustThereshold, zPoz);

                }

                break;
            case Direction.South:

                // South-facing: a west sender gives x + 0.25, an east sender x - 0.25, and a
                // sender ahead or behind gives (x - 0.25, y + 0.25).
                if (deliveryHandlerGridPoint.X < thisConveyorGridPoint.X) {

                    newItem.transform.position = new Vector3(transform.position.x + adjustThereshold, transform.position.y, zPoz);

                }
                else if (deliveryHandlerGridPoint.X > thisConveyorGridPoint.X) {

                    newItem.transform.position = new Vector3(transform.position.x - adjustThereshold, transform.position.y, zPoz);

                }
                else if (deliveryHandlerGridPoint.Y < thisConveyorGridPoint.Y) {

                    newItem.transform.position = new Vector3(transform.position.x - adjustThereshold, transform.position.y + adjustThereshold, zPoz);

                }
                else if (deliveryHandlerGridPoint.Y > thisConveyorGridPoint.Y) {

                    newItem.transform.position = new Vector3(transform.position.x - adjustThereshold, transform.position.y + adjustThereshold, zPoz);

                }

                break;
            case Direction.East:

                // East-facing: senders west or east both give (x - 0.25, y - 0.25); a sender to
                // the south gives y + 0.25, one to the north y - 0.25.
                if (deliveryHandlerGridPoint.X < thisConveyorGridPoint.X) {

                    newItem.transform.position = new Vector3(transform.position.x - adjustThereshold, transform.position.y - adjustThereshold, zPoz);

                }
                else if (deliveryHandlerGridPoint.X > thisConveyorGridPoint.X) {

                    newItem.transform.position = new Vector3(transform.position.x - adjustThereshold, transform.position.y - adjustThereshold, zPoz);

                }
                else if (deliveryHandlerGridPoint.Y < thisConveyorGridPoint.Y) {

                    newItem.transform.position = new Vector3(transform.position.x, transform.position.y + adjustThereshold, zPoz);

                }
                else if (deliveryHandlerGridPoint.Y > thisConveyorGridPoint.Y) {

                    newItem.transform.position = new Vector3(transform.position.x, transform.position.y - adjustThereshold, zPoz);

                }

                break;
            case Direction.West:

                // West-facing: senders west or east both give (x + 0.25, y + 0.25); a sender to
                // the south gives y + 0.25, one to the north y - 0.25.
                if (deliveryHandlerGridPoint.X < thisConveyorGridPoint.X) {

                    newItem.transform.position = new Vector3(transform.position.x + adjustThereshold, transform.position.y + adjustThereshold, zPoz);

                }
                else if (deliveryHandlerGridPoint.X > thisConveyorGridPoint.X) {

                    newItem.transform.position = new Vector3(transform.position.x + adjustThereshold, transform.position.y + adjustThereshold, zPoz);

                }
                else if (deliveryHandlerGridPoint.Y < thisConveyorGridPoint.Y) {

                    newItem.transform.position = new Vector3(transform.position.x, transform.position.y + adjustThereshold, zPoz);

                }
                else if (deliveryHandlerGridPoint.Y > thisConveyorGridPoint.Y) {

                    newItem.transform.position = new Vector3(transform.position.x, transform.position.y - adjustThereshold, zPoz);

                }

                break;

            default:
                break;
        }

        // Every Physics2D query in this class filters on the Item layer, so without this the new
        // item would never be moved, handed off or cleared by a conveyor.
        newItem.gameObject.layer = LayerMask.NameToLayer("Item");


    }


    ///<summary>
    ///This method called by importers, to convey items
    ///</summary>
    public void ImporterWantToConveyItem(ItemData item, Machinery importer) {

        // Importers go through the same placement logic, passing themselves as the sender and a
        // zero delivery position.
        HandlerDidArriveWithItem(item, new Vector3(), importer);
    }



    /// <summary>
    /// Clears items on the conveyor and turns it a quarter.
    /// </summary>
    public void Rotate() {

        // Radius 0.7 reaches further than the 0.5 used by OnDestroy and the hand-off queries, so
        // items near the tile edge are cleared as well.
        Collider2D[] items = Physics2D.OverlapCircleAll(transform.position, 0.7f, LayerMask.GetMask("Item"));
        foreach (Collider2D item in items) {

            Destroy(item.gameObject);

        }


        // Turns counter-clockwise: North to West, West to South, South to East, East to North; an
        // unknown facing resets to North. Only EntityDirection changes here.
        switch (MyPlaceable.EntityDirection) {

            case Direction.North:

                MyPlaceable.EntityDirection = Direction.West;

                break;

            case Direction.South:
                MyPlaceable.EntityDirection = Direction.East;

                break;

            case Direction.East:
                MyPlaceable.EntityDirection = Direction.North;

                break;

            case Direction.West:
                MyPlaceable.EntityDirection = Direction.South;

                break;

            default:
                MyPlaceable.EntityDirection = Direction.North;

                break;
        }
    }

}
