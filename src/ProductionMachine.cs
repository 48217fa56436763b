/*
 * Crafts one recipe item from ingredients delivered by handlers, then holds the product until a
 * handler collects it. SetProductionItem builds one input slot per recipe ingredient, in the same
 * order as the ingredients. The crafting, acceptance and consumption loops all index InputSlots
 * and Ingredients together. Each frame, MachineUpdate runs only once the Placeable is placed:
 * while every ingredient is present and the output is empty it advances a timer, then adds
 * CraftQuantity units to the output and subtracts the ingredients. Handlers learn which
 * ingredients are still wanted through HandlerWantToKnowMyNeeds and take the output one unit at a
 * time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductionMachine : Machinery {

	private List<StorageSlot> InputSlots;
	private StorageSlot OutputSlot;

	private ItemData ProductionItem ;
	private ParticleSystem machineParticle ;
	private int ProductionCounter;
	float progress;
	float timeLapsed;
	protected override void AwakeInit()
	{
		base.AwakeInit();
		Speed = 1;
		OutputSlot = new StorageSlot();
		InputSlots = new List<StorageSlot>();
		// Stays false until MachineUpdate sees that the entity is placed.
		canAcceptContent = false;
		timeLapsed = 0 ;
		machineParticle = GetComponentInChildren<ParticleSystem>();
		if(machineParticle != null)
		{
			machineParticle.gameObject.SetActive(false);
		}
	}
	private void Update()
	{
		MachineUpdate();
	}

	public string GetCurrentProductionItem()
	{
		if(ProductionItem == null)
		{
			return string.Empty;
		}
		return ProductionItem.ID;
	}






	public void SetProductionItem( string item)
	{		
		// Changing the recipe drops all held ingredients, any finished product and the timer
		// progress.
		InputSlots.Clear();
		OutputSlot.ClearSlot();
		progress = 0;
		timeLapsed = 0;

		if(item == string.Empty )
		{
			ProductionItem = null;
		}
		else
		{
			ProductionItem = ItemDB.instance.getItemByID(item);
			
			// Slot j holds ingredient j. CanProduce, GetAcceptedItem and the crafting step all
			// depend on this order.
			for(int j=0 ; j< ProductionItem.Ingredients.Count ; j++)
			{
				
				StorageSlot slot = new StorageSlot();
				slot.ItemID =  ProductionItem.Ingredients[j].ItemID;
				InputSlots.Add(slot);
			}
		}
		GetAcceptedItem();
	}





	private List<string> GetAcceptedItem()
	{
		AcceptedItems.Clear();
		
		if(ProductionItem != null)
		{
			for(int i=0;i<ProductionItem.Ingredients.Count ; i++)
			{
				//foreach ingredient in production add to accepted items
				if(InputSlots[i].ItemQuantity < ProductionItem.Ingredients[i].Quantity && OutputSlot.ItemQuantity < 1 )
				{
					AcceptedItems.Add( ProductionItem.Ingredients[i].ItemID);
				}
			}	
		}
		return AcceptedItems;
	}




	protected void MachineUpdate()
	{
		if(MyPlaceable.IsPlaced )
		{

			canAcceptContent = true;
			
			//process
			Animator animator = null;
			AudioSource audio = GetComponent<AudioSource>();
			// Only NoRotation and HorizontalVerticalMode get an animator. Other modes run without
			// animation.
			if(MyPlaceable.RotationMode == MachineSpriteRotationMode.NoRotation )
			{
				animator = GetComponentInChildren<Animator>();
			}
			else if(MyPlaceable.RotationMode == MachineSpriteRotationMode.HorizontalVerticalMode)
			{
				if(MyPlaceable.EntityDirection == Direction.North || MyPlaceable.EntityDirection == Direction.South)
				{
					animator = transform.Find("Sprite_Horizontal").GetComponent<Animator>();
				}
				else
				{
					animator = transform.Find("Sprite_Vertical").GetComponent<Animator>();
				}
				
			}
			
			
			if(ProductionItem != null && CanProduce() && OutputSlot.ItemQuantity == 0 )
			{
				
				if(animator != null )
				{
					animator.SetBool("Working" , true );
				}
				if(machineParticle != null)
				{
					machineParticle.gameObject.SetActive(true);
				}
				
				if(audio != null && !audio.isPlaying)
				{
					audio.Play();
				}
				
				// The completion threshold is CraftTime divided by Speed. This check runs before
				// the frame's time is added, so crafting completes on the frame after the timer
				// reaches the threshold.
				if(timeLapsed >= 1/Speed * ProductionItem.CraftTime)
				{
					if(OutputSlot.ItemID != ProductionItem.ID.ToString())
					{
						OutputSlot.ItemID = ProductionItem.ID.ToString();
					}
					// The product is added, and each ingredient's amount is subtracted from the
					// slot with the same index.
					OutputSlot.ItemQuantity += ProductionItem.CraftQuantity ;
					for(int i=0 ; i<InputSlots.Count ; i++)
					{
						
						InputSlots[i].ItemQuantity -= ProductionItem.Ingredients[i].Quantity ;
					}
					ProductionCounter++;
					ProcessDone();
					
					if(animator != null )
					{
						animator.SetBool("Working" , false );
					}
					
					if(machineParticle != null)
					{
						machineParticle.gameObject.SetActive(false);
					}
					
					if(audio != null && audio.isPlaying)
					{
						audio.Stop();
					}
					progress = 0 ;
					timeLapsed = 0 ;
				}

				// The timer advances only while the output is empty, so a finished product pauses
				// it. Example: CraftTime 4 at Speed 1 gives progress 50 after 2 seconds.
				if(OutputSlot.ItemQuantity == 0 ){
					timeLapsed += Time.deltaTime ;
					progress = (  timeLapsed / (1/Speed * ProductionItem.CraftTime)) * 100;
				}
				
			}
			// Nothing to craft, e.g. a recipe cleared or changed mid-craft, so the effects stop
			else
			{
				if(animator != null) animator.SetBool("Working" , false );
				if(machineParticle != null) machineParticle.gameObject.SetActive(false);
				if(audio != null && audio.isPlaying) audio.Stop();
			}
			
		}
	}
	private bool CanProduce()
	{
		for(int i=0 ; i<ProductionItem.Ingredients.Count ; i++)
		{
			if(InputSlots[i].ItemQuantity < ProductionItem.Ingredients[i].Quantity )
			{
				return false;
			}
		}
		return true;
	}



	public override string GetMachineStatus(){
		// A waiting product takes priority over progress. Otherwise progress is floored, so 37.8
		// shows as "Working: 37 %".
		if(OutputSlot.ItemQuantity > 0)
		{
			return "Item Ready";
		}
		else if(progress == 0)
		{
			return "Idle";
		}
		return "Working: " + Mathf.Floor(progress) + " %";
	}

	public override Sprite GetMachineCraftItemSprite(){

		if(ProductionItem == null){
			return null;
		}
		
		return ItemDB.instance.getSpriteOfItem(ProductionItem.ID);
	}

	public override string GetMachineCurrentItem(){

		if(ProductionItem == null){
			return null;
		}

		return ProductionItem.ID;
	}




	public int addContent(string itemID , int quantity)
	{
		int failed = 0 ;
		// Each unit increments every slot whose ID matches and lowers quantity once per match. A
		// unit that matches no slot is counted as failed and dropped, and slots are not capped
		// here. Example: 3 units of an item with no slot return 3.
		while(quantity > 0 )
		{
			int currentAmountInStorage = quantity ;
			for(int i=0 ; i < InputSlots.Count; i++)
			{
				if(InputSlots[i].ItemID == itemID )
				{
					InputSlots[i].ItemQuantity ++ ;
					quantity --;
				}
			}
			if(currentAmountInStorage == quantity)
			{
				quantity -- ;
				failed ++  ;
			}
		}
		return failed;
	}

			





	public override ItemData HandlerAskForItem(){
		if(OutputSlot.ItemQuantity > 0)
		{
			return ItemDB.instance.getItemByID(OutputSlot.ItemID);
		}
		return null;
	}




	public override ItemData HandlerAskForItem(List<string> destinationNeeds){

		// "Any" matches whatever is in the output; otherwise the output's ID must appear in the
		// list.
		if(destinationNeeds.Contains("Any")){
			if(OutputSlot.ItemQuantity > 0)
			{
				return ItemDB.instance.getItemByID(OutputSlot.ItemID);
			}
		}
		else{
			foreach(string item in destinationNeeds){
				if(OutputSlot.ItemID == item && OutputSlot.ItemQuantity > 0)
				{
					return ItemDB.instance.getItemByID(OutputSlot.ItemID);
				}
			}
		}
		return null;
	}





	public override void HandlerWillLeaveWithItem(){
		// One unit leaves per collection, and the quantity is not lowered below zero here.
		if(OutputSlot.ItemQuantity > 0)
		{
			OutputSlot.ItemQuantity --;		
		}
	}







	public override void HandlerDidArriveWithItem( ItemData item , Vector3 deliveryPosition , Machinery hndlr)
	{
		// The failure count is ignored, so an item with no matching slot is lost.
		addContent(item.ID.ToString() , 1);
	}

	public override List<string> HandlerWantToKnowMyNeeds()
	{
		return GetAcceptedItem();
	}
	




	public override MachineryState SaveState()
	{

		ProductionMachineState state = new ProductionMachineState();
		state.PositionInGrid = GetComponent<Placeable>().PositionInGrid;
		// The state holds the same list object as this machine, not a copy of it.
		state.InputSlots = InputSlots;
		state.ProductionCounter = ProductionCounter;
		state.OutputSlot = OutputSlot ;
		if(ProductionItem != null)
		{
			state.ProductionItem = ProductionItem.ID ;
		}
		else
		{
			state.ProductionItem = string.Empty ;
		}
		state.progress = progress ;
		state.timeLapsed = timeLapsed ;
		return state;
	}




	public override void LoadState(MachineryState s)
	{
		ProductionMachineState state = (ProductionMachineState)s;
		
		InputSlots = state.InputSlots ;
		OutputSlot = state.OutputSlot ;
		// An empty saved ID leaves ProductionItem as it was.
		if(state.ProductionItem != string.Empty )
		{
			ProductionItem = ItemDB.instance.getItemByID(state.ProductionItem);
		}
		ProductionCounter = state.ProductionCounter ;
		
		progress = state.progress;
		timeLapsed = state.timeLapsed ;
	}
}
