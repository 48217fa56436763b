/*
 * Produces a random item from ItemDB after a short job and holds it until a handler takes it.
 * Update starts the mining coroutine every frame while no job is running; the coroutine returns at
 * once if an item is still waiting.
 */
using UnityEngine;
using System.Collections;

public class Miner : Machinery {

    #region Public Members
    public Transform[] ironPrefab;

    #endregion

    #region Private Members

    ItemData MinedItem;
    /// <summary>
    /// Stops a second job from starting while a coroutine is counting.
    /// </summary>
    bool busy;

    #endregion



    protected override void AwakeInit()
    {
        base.AwakeInit();
        canAcceptContent = false;
    }



    private void Update()
    {
        {
            if (MyPlaceable.IsPlaced)
            {
                Mine();
            }
        }
    }

    private void Mine()
    {
        if (!busy)
        {
            StartCoroutine(StartMineJob());
        }
    }

    IEnumerator StartMineJob()
    {

        if(MinedItem != null)
        {
            yield break;
        }

        busy = true;

        float progress = 0f;

        // 100 waits of 0.01 s each take about one second at least, and longer when frames last
        // more than 10 ms.
        while (progress < 100f)
        {
            yield return new WaitForSeconds(0.01f);

            progress++;
        }
            
        // Random.Range with int bounds excludes the upper value, so any index from 0 to Count-1
        // can be picked.
        MinedItem = ItemDB.instance.getAllItems()[Random.Range(0, ItemDB.instance.getAllItems().Count)];
        busy = false;
    }

    public override ItemData HandlerAskForItem()
    {
        return MinedItem;
    }

    public override ItemData HandlerAskForItem(System.Collections.Generic.List<string> destinationNeeds)
    {
        if(MinedItem == null)
        {
            return null;
        }

        if (destinationNeeds.Contains("Any"))
        {
            return MinedItem;
        }

        if (destinationNeeds.Contains(MinedItem.ID.ToString()))
        {
            return MinedItem;
        }

        return null;
    }

    /// <summary>
    /// Clearing MinedItem lets the next Update start a new job.
    /// </summary>
    public override void HandlerWillLeaveWithItem()
    {
        MinedItem = null;
    }
}
