/*
 * Consumes one item at a time for research. When idle it asks handlers for Any item, and the
 * delivered item becomes the current research item. While the lab is placed and holds an item,
 * Update plays the animation and sound. After ResearchInterval seconds it credits research points
 * for that item to GameDataManager, clears the item and signals ProcessDone.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResearchLab : Machinery {

	ItemData CurrentResearchItem;

	public float ResearchInterval = 10f;
	float timeLapsed;
	float progress;

	protected override void AwakeInit ()
	{
		base.AwakeInit ();
		CurrentResearchItem = null;
		canAcceptContent = true;

		timeLapsed = 0f;
		progress = 0f;
	}

	private void Update()
	{
		if(MyPlaceable.IsPlaced && CurrentResearchItem != null)
		{
			Animator anim = null;
			// The Animator is looked up only for machines whose sprite is not rotated; otherwise
			// no animation flag is set.
			if(MyPlaceable.RotationMode == MachineSpriteRotationMode.NoRotation)
			{
				anim = GetComponentInChildren<Animator>();
				
			}
			if(anim != null)
			{
				anim.SetBool("Working",true);
			}

			AudioSource aud = GetComponent<AudioSource>();
			if(aud != null && !aud.isPlaying)
			{
				aud.Play();
			}

			// With the default interval of 10 seconds at 60 frames per second, this fires after
			// about 600 frames. The check runs before this frame's time is added.
			if(timeLapsed >= ResearchInterval)
			{
				GameDataManager.instance.UpdateResearchPointUsingItem(CurrentResearchItem.ID);
				CurrentResearchItem = null;

				timeLapsed = 0;
				progress = 0f;
				ProcessDone();

				if(anim != null)
				{
					anim.SetBool("Working",false);
				}

				if(aud != null && aud.isPlaying)
				{
					aud.Stop();
				}

			}

			timeLapsed += Time.deltaTime;
			progress = (timeLapsed/ResearchInterval)*100;
		}
	}
	
	private List<string> GetAcceptedItem()
	{
		AcceptedItems.Clear ();
		
		if(CurrentResearchItem == null)
		{
			AcceptedItems.Add("Any");
		}
		
		
		return AcceptedItems;
	}
	
	public int addContent(string itemID, int quantity)
	{
		// The quantity is ignored and 0 is returned, so a second delivery replaces the current
		// item rather than queuing behind it.
		CurrentResearchItem = ItemDB.instance.getItemByID (itemID);
		
		return 0;
	}

	public override void HandlerDidArriveWithItem (ItemData item, Vector3 deliveryPosition, Machinery hndlr)
	{
		addContent (item.ID.ToString(), 1);
	}

	public override List<string> HandlerWantToKnowMyNeeds ()
	{
		return GetAcceptedItem ();
	}

	public override MachineryState SaveState()
	{
		ResearchLabState s = new ResearchLabState ();
		
		s.PositionInGrid = GetComponent<Placeable>().PositionInGrid;
		
		s.progress = progress;
		s.timeLapsed = timeLapsed;
		
		if(CurrentResearchItem != null)
		{
			s.CurrentResearchItem = CurrentResearchItem.ID;
		}
		else
		{
			s.CurrentResearchItem = string.Empty;
		}
		
		return s;
	}
	
	public override void LoadState(MachineryState s)
	{
		ResearchLabState rs = (ResearchLabState)s;
		
		// An empty saved ID leaves the current item as it is.
		if(rs.CurrentResearchItem != string.Empty)
		{
			CurrentResearchItem = ItemDB.instance.getItemByID(rs.CurrentResearchItem);	
		}		
		
		progress = rs.progress;
		timeLapsed = rs.timeLapsed;	
	}

	public override string GetMachineStatus ()
	{
		// A progress of 42.7 shows as Working: 42 %.
		if (CurrentResearchItem == null || progress == 0) {
			return "Idle";
		} 

		return "Working: " + Mathf.Floor (progress) + " %"; 
	}

	public override Sprite GetMachineCraftItemSprite ()
	{
		if (CurrentResearchItem == null) {
			return null;
		} else {
			return ItemDB.instance.getSpriteOfItem(CurrentResearchItem.ID);
		}
	}

	public ItemData getCurrentResearchItem()
	{
		return CurrentResearchItem;
	}


	public override string GetMachineCurrentItem ()
	{
		if (CurrentResearchItem == null) {
			return null;
		} else {
			return CurrentResearchItem.ID;
		}
	}
}
