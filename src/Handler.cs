/*
 * Moves one item at a time from the cell behind it to the cell in front, using a three-stage loop
 * in Update. Stage one takes an item from the source, spawns a copy in the hand and starts the
 * swing animation. Stage two waits for the arm's rotation callback and passes the item's data to
 * the destination. Stage three waits for the arm to come back. Conveyor destinations take whatever
 * the source offers; other destinations first state their needs and must accept content. The
 * facing comes from MyPlaceable.EntityDirection, which Rotate changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Gamelogic.Grids;

    public class Handler : Machinery
    {
        /// <summary>
        /// The current stage of the transfer loop. It is saved and restored together with the
        /// animator, so a save made mid-swing resumes from that point.
        /// </summary>
        private HandlerCoroutineState handlerState;

        public Transform handlerHand;
        /// <summary>
        /// Set by ArmFinishedRotating and cleared when stage two uses it, so each swing delivers
        /// only once.
        /// </summary>
        private bool armFinishedRotating;
        public Animator handAnimator;
        int handStateHash;
        float handPlayTime;
        #region Public Members
        public float ItemYPosInTheHand = 0.75f;
        #endregion

        protected override void AwakeInit()
        {
            base.AwakeInit();
            handlerState = HandlerCoroutineState.FirstStage;
            handAnimator = handlerHand.GetComponent<Animator>();
        }

        private void Update()
        {
            // The loop runs only while the handler is placed, not busy and has a machine in front.
            // If the front cell is empty or off the grid, the handler stays in its current stage.
            if (MyPlaceable.IsPlaced && !isBusy && getDestinationEntity() != null)
            {
                // Conveyors take any item the source offers, while the else branch filters by what
                // the destination needs.
                if (getDestinationEntity() is Conveyor)
                {
                    switch (handlerState)
                    {
                        case HandlerCoroutineState.FirstStage:
                            // IsSourceItemReady runs twice, once for the test and once for the
                            // value, so the source is asked twice per pickup.
                            if (IsSourceItemReady() != null)
                            {
                                ItemData item = IsSourceItemReady();

                                // The source is told before the copy is made. The handler carries
                                // a fresh instance from ItemDB, not the source's own object.
                                getSourceEntity().HandlerWillLeaveWithItem(); 

                                Collider2D itemInHand = ItemDB.instance.getNewItemInstance(item.ID.ToString()).GetComponent<Collider2D>();
                                itemInHand.transform.parent = handlerHand;
                                // Moving the copy off the Item layer keeps Item-layer overlap
                                // queries, such as the exporter's, from seeing an item that is in
                                // the hand.
                                itemInHand.gameObject.layer = LayerMask.NameToLayer("Default");
                                itemInHand.transform.localPosition = new Vector3(0f, ItemYPosInTheHand, 0f);

                                handlerHand.GetComponent<Animator>().SetBool("Handle", true);
                                handlerState = HandlerCoroutineState.SecondStage;
                            }
                            break;
                        case HandlerCoroutineState.SecondStage:
                            // For a conveyor destination, readiness is checked only here at
                            // delivery, so the arm keeps holding the item until the conveyor can
                            // accept content.
                            if (armFinishedRotating && IsDestinationEntityReady())
                            {
                                armFinishedRotating = false;
                                // The carried item is found as the first ItemData in this object's
                                // hierarchy, which is the copy parented to the hand.
                                ItemData item = GetComponentInChildren<ItemData>();
                                Collider2D itemInHand = item.GetComponent<Collider2D>();

                                // The destination receives the item data, the item's world
                                // position at delivery and this handler, and then the copy in the
                                // hand is destroyed.
                                getDestinationEntity().HandlerDidArriveWithItem(itemInHand.GetComponent<ItemData>(), itemInHand.transform.position, this);
                                Destroy(itemInHand.gameObject);

                                handlerHand.GetComponent<Animator>().SetBool("Handle", false);
                                handlerState = HandlerCoroutineState.ThirdStage;
                            }
                            break;
                        case HandlerCoroutineState.ThirdStage:
                            // The return trip counts as done when the hand's local z angle reads
                            // exactly 180. After that a new pickup can begin.
                            if (handlerHand.transform.localRotation.eulerAngles.z == 180f)
                            {
                                handlerState = HandlerCoroutineState.FirstStage;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (handlerState)
                    {
                        case HandlerCoroutineState.FirstStage:
                            if (IsSourceEntityHasAnyDestinationNeeds() != null)
                            {
                                ItemData item = IsSourceEntityHasAnyDestinationNeeds();

                                getSourceEntity().HandlerWillLeaveWithItem();
                                // Unlike the conveyor branch, this one notifies the destination at
                                // pickup. IsSourceEntityHasAnyDestinationNeeds has already checked
                                // that the destination accepts content, which is why stage two
                                // only needs it to be non-null.
                                getDestinationEntity().HandlerIsArrivingWithItem();
                                Collider2D itemInHand = ItemDB.instance.getNewItemInstance(item.ID.ToString()).GetComponent<Collider2D>();
                                itemInHand.transform.parent = handlerHand;
                                itemInHand.gameObject.layer = LayerMask.NameToLayer("Default");
                                itemInHand.transform.localPosition = new Vector3(0f, ItemYPosInTheHand, 0f);

                                handlerHand.GetComponent<Animator>().SetBool("Handle", true);
                                handlerState = HandlerCoroutineState.SecondStage;
                            }
                            break;
                        case HandlerCoroutineState.SecondStage:
                            if (armFinishedRotating && getDestinationEntity() != null)
                            {
                                armFinishedRotating = false;
                                ItemData item = GetComponentInChildren<ItemData>();
                                Collider2D itemInHand = item.GetComponent<Collider2D>();

                                getDestinationEntity().HandlerDidArriveWithItem(itemInHand.GetComponent<ItemData>(), itemInHand.transform.position, this);
                                Destroy(itemInHand.gameObject);

                                handlerHand.GetComponent<Animator>().SetBool("Handle", false);
                                handlerState = HandlerCoroutineState.ThirdStage;
                            }
                            break;
                        case HandlerCoroutineState.ThirdStage:
                            if (handlerHand.transform.localRotation.eulerAngles.z == 180f)
                            {
                                handlerState = HandlerCoroutineState.FirstStage;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

    /// <summary>
    /// Returns whatever the source offers, without regard to the destination, or null when no
    /// machine is behind.
    /// </summary>
    public ItemData IsSourceItemReady()
    {
        Machinery mach = getSourceEntity();

        ItemData item = null;

        if (mach != null)
        {
            // asking source for item
            item = mach.HandlerAskForItem();
        }

        return item;
    }

    /// <summary>
    /// Returns the source's item only when the destination can accept content and the source holds
    /// something on the destination's need list. Update has already made sure the destination is
    /// non-null.
    /// </summary>
    ItemData IsSourceEntityHasAnyDestinationNeeds () {
        Machinery destination = getDestinationEntity ();
        if (!destination.CanAcceptContent (MyPlaceable)) {
            return null;
        }

        List<string> destinationNeeds = destination.HandlerWantToKnowMyNeeds ();
        Machinery mach = getSourceEntity ();
        ItemData item = null;

        if (mach != null) {
            // asking source for item

            item = mach.HandlerAskForItem (destinationNeeds);
        }

        return item;
    }

    bool IsDestinationEntityReady () {

        Machinery machNeighbor = this.getDestinationEntity ();

        if (machNeighbor != null && machNeighbor.CanAcceptContent(MyPlaceable)) {
            return true;
        } else {
            return false;
        }

    }

    /// <summary>
    /// Filters the source's offer against the destination's AcceptedItems. An empty list rejects
    /// everything and "Any" accepts everything; otherwise the item's ID must be listed. Example:
    /// with ["Any"] the item is returned, and with ["X"] it is returned only when its ID is X.
    /// </summary>
    ItemData IsSourceAndDestinationReady () {
        Machinery destination = getDestinationEntity ();

        ItemData item = IsSourceItemReady ();

        if (item != null) {
            ItemData destinationNeededItem = item;
            if (destination == null || !destination.CanAcceptContent (MyPlaceable)) {
                return null;
            } else {

                if (destination.AcceptedItems.Count == 0) {
                    return null;
                }

                if (destination.AcceptedItems.Contains ("Any")) {
                    return item;
                }

                if (destination.AcceptedItems.Contains (destinationNeededItem.ID.ToString ())) {
                    return item;
                } else {
                    return null;
                }
            }
        } else {
            return null;
        }

    }

    /// <summary>
    /// The source is the cell behind the facing direction: facing North reads the south neighbour,
    /// and facing East reads the west one. Any other direction value behaves like North.
    /// </summary>
    public Machinery getSourceEntity () {
        RectPoint point;

        Machinery machNeighbor = null;

        switch (this.MyPlaceable.EntityDirection)
        {   
            case Direction.North:
                point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.South);
            	break;

            case Direction.South:
                point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.North);
            break;

            case Direction.East:
            point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.West);
            break;

            case Direction.West:
            point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.East);
            break;
            default:
                point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.South);
            break;
        }

        // Grid.Contains guards the map edge, so a handler on the border gets null instead of a
        // lookup outside the grid.
        if (MyPlaceable.MapGridRoot.Grid.Contains (point)) {
            machNeighbor = MyPlaceable.MapGridRoot.Grid[point].GetComponent<GridPointData> ().PlacedEntity;
        }

        if (machNeighbor != null) {
            return machNeighbor;
        } else {
            return null;
        }

    }

    /// <summary>
    /// The destination is the cell in the facing direction, the mirror of getSourceEntity. Any
    /// other direction value uses North.
    /// </summary>
    public Machinery getDestinationEntity () {
        RectPoint point;
        Machinery machNeighbor = null;

        switch (this.MyPlaceable.EntityDirection)
        {   
            case Direction.North:
                point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.North);
            	break;

            case Direction.South:
                point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.South);
            break;

            case Direction.East:
            point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.East);
            break;

            case Direction.West:
            point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.West);
            break;
            default:
                point = MyPlaceable.MapGridRoot.Map[transform.position].MoveBy(RectPoint.North);
            break;
        }

        if (MyPlaceable.MapGridRoot.Grid.Contains (point)) {
            machNeighbor = MyPlaceable.MapGridRoot.Grid[point].GetComponent<GridPointData> ().PlacedEntity;
        }

        if (machNeighbor != null) {
            return machNeighbor;
        } else {
            return null;
        }

    }

    /// <summary>
    /// Receives the message that HandlerArmController sends up the hierarchy.
    /// </summary>
    public void ArmFinishedRotating()
    {
        armFinishedRotating = true;
    }

    /// <summary>
    /// Starts the arm swing at a normalized point of armAnim on layer 0. For example, 0.5 begins
    /// halfway through.
    /// </summary>
    public void startFrom (float pos) {
        handlerHand.GetComponent<Animator>().SetBool("Handle", true);

        handlerHand.GetComponent<Animator>().Play("armAnim",0,pos);

    }

    /// <summary>
    /// Records the animator's current state hash and normalized time on layer 0, along with the
    /// stage and the rotation flag.
    /// </summary>
    public override MachineryState SaveState () {
        return new HandlerState {
            PositionInGrid = GetComponent<Placeable> ().PositionInGrid,
            handlerState = this.handlerState,
            handStateHash = handAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash,
            handPlayTime = handAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime,
            AnimatorBool = handAnimator.GetBool("Handle"),
            armFinishedRotating = armFinishedRotating
        };
    }

    public override void LoadState (MachineryState s) {
        HandlerState state = (HandlerState) s;
        handlerState = state.handlerState;
        handAnimator.SetBool("Handle", state.AnimatorBool);
        // Replays the saved animator state at its saved normalized time, so an arm saved mid-swing
        // continues from that point.
        handAnimator.Play(state.handStateHash, 0, state.handPlayTime);
        armFinishedRotating = state.armFinishedRotating;
    }

    /// <summary>
    /// Resets the transfer before turning: stage, animation and rotation flag go back to their
    /// start values and any carried item is destroyed, so an unfinished transfer is never delivered
    /// to the new front cell. Each call turns the facing counterclockwise: North, West, South,
    /// East, then North again.
    /// </summary>
    public void Rotate () {
        handlerState = HandlerCoroutineState.FirstStage;
        handAnimator.SetBool("Handle", false);
        handAnimator.Play("defaultState",0,0f);
        armFinishedRotating = false;
        foreach (ItemData item in handlerHand.GetComponentsInChildren<ItemData>())
        {
            Destroy(item.gameObject);
        }

        switch (MyPlaceable.EntityDirection)
        {   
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
