/*
 * Shows a panel for one selected placed machine and lets the player act on it. showPanel stores
 * the entity and its Machinery, fills the static fields and reveals the panel. Update then
 * refreshes status and the crafted-item icon every frame and handles the R key. The single action
 * button toggles: it clears a chosen item or opens the item picker, or it rotates conveyors and
 * handlers. An item info panel shows a recipe and can drill into non-raw ingredients.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EntityUIManager : MonoBehaviour
{
    public static EntityUIManager instance;

    /// <summary>
    /// Set by showPanel and cleared by CLosePanel; Update does nothing while it is null.
    /// </summary>
    [HideInInspector] public Placeable currentEntity;
    /// <summary>
    /// Machinery found on currentEntity; the action and label logic picks its branch from this
    /// object's runtime type.
    /// </summary>
    [HideInInspector] public Machinery currentMachinery;

    public Button btnAction;

    public Text txtName, txtBtnTitle, txtStatus, txtProcessCost, lblCrafting;

    public Image imgEnt, imgCraftItem;

    public GameObject ItemInfoPanel;
    public Button BtnItemInfoDisplay;
    public Text txtItemName;
    public Image imgItemInfoPanel;
    public Image imgMachineInfoPanel;
    public Image[] imgIngredients;

    /// <summary>
    /// Fields are filled before UpdateLabels, and the panel is activated last, so Update only
    /// starts on a fully prepared panel.
    /// </summary>
    public void showPanel(Placeable ent)
    {
        currentEntity = ent;

        currentMachinery = ent.GetComponent<Machinery>();

        txtName.text = currentEntity.Name;

        imgEnt.sprite = currentEntity.Icon;

        txtProcessCost.text = ent.GetComponent<Machinery>().ProcessCost.ToString() + "$";
            
        // The item info panel and its button start hidden for every newly selected entity; Update
        // shows the button again once a non-raw item is being made.
        ItemInfoPanel.SetActive(false);
        BtnItemInfoDisplay.gameObject.SetActive(false);

        UpdateLabels();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the first instance becomes the static instance, and the panel starts hidden until
    /// showPanel is called.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        gameObject.SetActive(false);
    }


    /// <summary>
    /// Acts as a toggle: if the machine already has an item, the item is cleared ("Stop");
    /// otherwise the item picker opens. The picker's second argument is true for
    /// GlobalInventoryOutput importers and selector storage, and false for normal importers and
    /// production machines.
    /// </summary>
    public void EntityButtonClicked()
    {
		if (currentMachinery is Importer)
        {
			Importer importer = (Importer)currentMachinery;

            if (importer.supplyItem != string.Empty)
            {
				importer.supplyItem = string.Empty;
            }
			else if (importer.type == ImporterType.NormalInput)
            {
                ItemUIPanelManager.instance.ShowPanel(currentEntity, false);
            }
			else if (importer.type == ImporterType.GlobalInventoryOutput)
            {
                ItemUIPanelManager.instance.ShowPanel(currentEntity, true); 
            }
        }
		else if (currentMachinery is ProductionMachine)
        {
			ProductionMachine prodMachine = (ProductionMachine)currentMachinery;

			if (prodMachine.GetCurrentProductionItem() != string.Empty)
            {
				prodMachine.SetProductionItem(string.Empty);
            }
            else
            {
                ItemUIPanelManager.instance.ShowPanel(currentEntity, false);
            }
        }
		else if (currentMachinery is Storage && currentEntity.ID == "SelectorStorage")
        {
			Storage selectorStorage = (Storage)currentMachinery;

			if (selectorStorage.GetCurrentSelectedItem() != string.Empty)
            {
				selectorStorage.SetCurrentSelectedItem(string.Empty);
            }
            else
            {
                ItemUIPanelManager.instance.ShowPanel(currentEntity, true);
            }
        }
		else if (currentMachinery is Conveyor)
        {
			Conveyor conveyor = (Conveyor)currentMachinery;

			conveyor.Rotate();
		}
        else if (currentMachinery is Handler)
        {
            Handler handler = (Handler)currentMachinery;

            handler.Rotate();
        }

        // Refreshes the button caption, so after a clear it reads "Import", "Produce" and so on
        // instead of "Stop".
        UpdateLabels();
    }

    /// <summary>
    /// Runs each frame while an entity is selected, polling the machine's status text and the
    /// sprite of the item it is working on.
    /// </summary>
    void Update()
    {
        if (currentEntity != null)
        {
            txtStatus.text = currentEntity.GetComponent<Machinery>().GetMachineStatus();

            if (currentEntity.GetComponent<Machinery>().GetMachineCraftItemSprite() == null)
            {
                lblCrafting.text = string.Empty;
                imgCraftItem.enabled = false;
                BtnItemInfoDisplay.gameObject.SetActive(false);
            }
            else
            {
                // Labels are recomputed every frame here, so a research lab's value text stays
                // current.
                UpdateLabels();

                imgCraftItem.enabled = true;
                imgCraftItem.sprite = currentEntity.GetComponent<Machinery>().GetMachineCraftItemSprite();

                // Raw resources have no recipe, so the info button is only shown for other item
                // types.
                if (ItemDB.instance.getItemByID(currentMachinery.GetMachineCurrentItem()).itemType != ItemType.RawResource)
                {
                    BtnItemInfoDisplay.gameObject.SetActive(true);
                }
            }

            if (currentMachinery is Conveyor)
            {
                Conveyor conveyor  = (Conveyor)currentMachinery;

                // While the panel shows a conveyor or handler, releasing R rotates it just as the
                // action button does.
                if (Input.GetKeyUp(KeyCode.R))
                {
                    conveyor.Rotate();
                }
            }

            if (currentMachinery is Handler)
            {
                Handler handler  = (Handler)currentMachinery;

                if (Input.GetKeyUp(KeyCode.R))
                {
                    handler.Rotate();
                }
            }
        }
    }

    /// <summary>
    /// The ID checks come before the general ProductionMachine check, so "IntermediateAssembly"
    /// reads "Produce" and "Smelter" reads "Smelt". Any other production machine reads "Make". The
    /// button is visible by default and hidden only for research labs and unlisted machines.
    /// </summary>
    void UpdateLabels()
    {
        btnAction.gameObject.SetActive(true);

        if (currentEntity.ID == "Importer" || currentEntity.ID == "GlobalInventoryOutput")
        {
			// The cast relies on these two IDs always belonging to Importer components.
			Importer importer = (Importer)currentMachinery;
            lblCrafting.text = "Importing:";

			if (importer.supplyItem != string.Empty)
            {
                txtBtnTitle.text = "Stop";
            }
            else
            {
                txtBtnTitle.text = "Import";
            }
        }
        else if (currentEntity.ID == "IntermediateAssembly")
        {
			ProductionMachine productionMachine = (ProductionMachine)currentMachinery;

            lblCrafting.text = "Crafting:";

			if (productionMachine.GetCurrentProductionItem() != string.Empty)
            {
                txtBtnTitle.text = "Stop";
            }
            else
            {
                txtBtnTitle.text = "Produce";
            }
        }
        else if (currentEntity.ID == "Smelter")
        {
			ProductionMachine productionMachine = (ProductionMachine)currentMachinery;

            lblCrafting.text = "Crafting:";

			if (productionMachine.GetCurrentProductionItem() != string.Empty)
            {
                txtBtnTitle.text = "Stop";
            }
            else
            {
                txtBtnTitle.text = "Smelt";
            }
        }
		else if (currentMachinery is ProductionMachine)
        {
			ProductionMachine productionMachine = (ProductionMachine)currentMachinery;

            lblCrafting.text = "Crafting:";

			if (productionMachine.GetCurrentProductionItem() != string.Empty)
            {
                txtBtnTitle.text = "Stop";
            }
            else
            {
                txtBtnTitle.text = "Make";
            }
        }
		else if (currentMachinery is Storage && currentEntity.ID == "SelectorStorage")
        {
			Storage selectorStorage = (Storage)currentMachinery;
            lblCrafting.text = "Storing:";

			if (selectorStorage.GetCurrentSelectedItem() != string.Empty)
            {
                txtBtnTitle.text = "Stop";
            }
            else
            {
                txtBtnTitle.text = "Select";
            }
        }
		else if (currentMachinery is Conveyor || currentMachinery is Handler)
        {
			txtBtnTitle.text = "Rotate";
		}
		else if (currentMachinery is ResearchLab)
		{
			ResearchLab rlab = (ResearchLab)currentMachinery;

            if (rlab.getCurrentResearchItem() != null)
            {
                // Shows the research value of the lab's current item, e.g. "Research  +" followed
                // by what CalculateResearchValue returns.
                lblCrafting.text = "Research  +" + rlab.getCurrentResearchItem().CalculateResearchValue();
            }
            else
            {
                lblCrafting.text = string.Empty;
            }

			btnAction.gameObject.SetActive(false);
		}
        else
        {
            lblCrafting.text = string.Empty;

            btnAction.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unhighlights the selected entity before dropping it, so closing the panel also removes the
    /// world highlight.
    /// </summary>
    public void CLosePanel()
    {
        if (currentEntity != null)
        {
            currentEntity.Unhighlight();

            currentEntity = null;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the recipe view for whatever item the current machine is producing.
    /// </summary>
    public void BtnShowItemInfo()
    {
        ItemInfoPanel.gameObject.SetActive(true);

        LoadItemInfoPanelWithData(currentMachinery.GetMachineCurrentItem());
    }

    /// <summary>
    /// Fills the recipe view for one item: its craft quantity and name, its sprite, the machine
    /// that makes it, and one slot per ingredient. For example, with 4 slots and 2 ingredients,
    /// slots 0 and 1 are shown and slots 2 and 3 are hidden. Ingredients beyond the slot count are
    /// not shown.
    /// </summary>
    void LoadItemInfoPanelWithData(string ItemID)
    {
        ItemData item = ItemDB.instance.getItemByID(ItemID);

        txtItemName.text = item.CraftQuantity + " x " + item.Name;
        imgItemInfoPanel.sprite = ItemDB.instance.getSpriteOfItem(item.ID);
        imgMachineInfoPanel.sprite = EntityDB.instance.getEntityByID(item.ItemMakingMachineID).Icon;

        for (int i = 0; i < imgIngredients.Length; i++)
        {
            if (item.Ingredients.Count > i)
            {
                imgIngredients[i].gameObject.SetActive(true);

                Button btn = imgIngredients[i].GetComponentInChildren<Button>(true);
                // This method is called again from ingredient buttons, so old listeners must be
                // removed or one click would load several items.
                btn.onClick.RemoveAllListeners();

                if (ItemDB.instance.getItemByID(item.Ingredients[i].ItemID).itemType == ItemType.RawResource)
                {
                    // A raw ingredient has no recipe to drill into, so its button is hidden.
                    btn.gameObject.SetActive(false);
                }
                else
                {
                    btn.gameObject.SetActive(true);
                    // Copying the ID into a local means each lambda keeps its own ingredient;
                    // capturing i would read its final value, equal to the slot count, by the time
                    // the button is clicked.
                    string ItemID2 = item.Ingredients[i].ItemID;
                    btn.onClick.AddListener(() => LoadItemInfoPanelWithData(ItemID2));
                }

                imgIngredients[i].sprite = ItemDB.instance.getSpriteOfItem(item.Ingredients[i].ItemID);

                imgIngredients[i].GetComponentInChildren<Text>().text = item.Ingredients[i].Quantity.ToString() + " x " + ItemDB.instance.getItemByID(item.Ingredients[i].ItemID).Name;
            }
            else
            {
                imgIngredients[i].gameObject.SetActive(false);
            }
        }
    }
}
