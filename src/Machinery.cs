/*
 * Base class for placed machines. Unity's Awake and Start call the virtual AwakeInit and
 * StartInit, which subclasses override and chain back to base. It provides default status, content
 * acceptance and save state, plus the handler hooks that subclasses override to pass items to and
 * from handlers.
 */
using UnityEngine;
using System.Collections.Generic;


public class Machinery : MonoBehaviour , IHandler {

    #region Public Members
    /// <summary>
    /// AwakeInit replaces this with an empty list, so any entries must be added after Awake.
    /// </summary>
    public List<string> AcceptedItems;
    protected float Speed;
    protected bool isBusy;
    public int ProcessCost;
    public string[] RequiredResearches;
    #endregion


    #region Private Members
    [HideInInspector]
    protected bool canAcceptContent;
    Placeable myPlaceable;

    #endregion
    #region Getter Setters
    public Placeable MyPlaceable
    {
        get
        {
            return myPlaceable;
        }
    }

    #endregion
    void Awake () {
        AwakeInit ();
    }

    void Start () {
        StartInit ();
    }

    protected virtual void AwakeInit () {

        // Subclasses read MyPlaceable in their own AwakeInit and Update, so overrides call
        // base.AwakeInit first.
        myPlaceable = GetComponent<Placeable> ();
        AcceptedItems = new List<string> ();
    }


    protected virtual void StartInit () {

    }


    public virtual string GetMachineStatus () {
        return "Ready";
    }

    public virtual Sprite GetMachineCraftItemSprite () {
        return null;
    }

    public virtual string GetMachineCurrentItem () {
        return null;
    }

    /// <summary>
    /// Returns the stored flag whichever placeable asks. Subclasses can override this to look at
    /// the asker.
    /// </summary>
    public virtual bool CanAcceptContent (Placeable AskPlaceable) {
        return canAcceptContent;
    }

    /// <summary>
    /// Subtracts the per-process cost from the shared money total.
    /// </summary>
    protected void ProcessDone()
    {
        GameDataManager.instance.Money -= ProcessCost;
    }

    public virtual MachineryState SaveState () {
        return new MachineryState {
            PositionInGrid = GetComponent<Placeable>().PositionInGrid
        };
    }

    public virtual void LoadState (MachineryState s) {

    }
    //IHandler
        public virtual List<string> HandlerWantToKnowMyNeeds () { // source asks

            // The default need list is the wildcard "Any", which Miner treats as accepting any
            // item.
            return new List<string> { "Any"};
        }

        public virtual void HandlerIsArrivingWithItem () {

        }

        public virtual ItemData HandlerAskForItem () {
            return null;
        }
        
        public virtual ItemData HandlerAskForItem (List < string > destinationNeeds) {
            return null;
        }

        public virtual void HandlerWillLeaveWithItem () {

        }

    public virtual void HandlerWillLeaveWithItem(ItemData Item)
    {

    }

    public virtual void HandlerDidArriveWithItem(ItemData item, Vector3 deliveryPosition, Machinery hndlr)
    {

    }

    /// <summary>
    /// The machine is locked while any listed research is unfinished. An empty list never locks it.
    /// </summary>
    public bool IsLockedByResearch()
    {
        foreach (string researchID in RequiredResearches)
        {
            if (!ResearchDB.instance.GetResearchByID(researchID).isResearched)
                return true;

        }
        return false;
    }

}
