/*
 * Builds a hidden grid of item tiles once in Start and shows a subset of them on request. One tile
 * set is made per production machine or importer, holding the items that machine makes. A second
 * catalogue set is grouped by item type name. ShowPanel hides every tile, shows the requested set,
 * sizes the scroll content to fit and shows details for the first tile. Clicking a tile passes its
 * item ID to the current machine and closes the panel. Start must run before ShowPanel and
 * DeactivateAll, because both dictionaries are created there.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemUIPanelManager : MonoBehaviour {

	public RectTransform SingleItemUI;
	public RectTransform ContentHolder;
	public Transform InfoAreaItems;

	//Item info area 
	public Text txtInfoItemName;
	public Text txtInfoItemType;
	public Text txtInfoResearchValue;
	public Text txtInfoCraftQuantity;
	public Text txtInfoCaftTime;
	public Text txtInfoImportCost;
	public Text txtInfoResearchDecayRate;
	public Text txtInfoPrice;
	public Text txtInfoSaturation;
	public Text txtInfoResearchMinimum;
	public Image imgItem;
	public Image imgItemMachine;
	/// <summary>
	/// Awake sets this only while it is still null, so a later second manager does not replace the
	/// first.
	/// </summary>
	public static ItemUIPanelManager instance;

	[HideInInspector]
	public Placeable currentEntity;
	public bool PanelDisplayed = false;

	/// <summary>
	/// Keyed by placeable ID. Each list holds that machine's own tiles.
	/// </summary>
	Dictionary<string, List<Transform>> EntityItemsUI;
	/// <summary>
	/// Keyed by the ItemType name, such as "RawResource". These tiles are separate objects from the
	/// per-machine ones, so one item can have two tiles.
	/// </summary>
	Dictionary<string, List<Transform>> ItemsDBUI;


	private void Awake () {
		
		if (instance == null) {
			instance = this;
		}

	}

	// Use this for initialization
	void Start () {

		EntityItemsUI = new Dictionary<string, List<Transform>> ();
		foreach (Placeable p in EntityDB.instance.getAllEntities ()) {
			// Only ProductionMachine and Importer entities get an entry, so non-catalogue
			// ShowPanel only has tiles for those IDs.
			if (p.gameObject.GetComponent<Machinery> () is ProductionMachine || p.gameObject.GetComponent<Machinery> () is Importer) {
				List<Transform> itemList = new List<Transform> ();
				List<ItemData> items = ItemDB.instance.getItemsMadeInMachine (p.ID);
				foreach (ItemData d in items) {
					Transform t = GetUIForItem (d);
					itemList.Add (t);
					t.gameObject.SetActive (false);
				}
				EntityItemsUI.Add (p.ID, itemList);
			}
		}


		ItemsDBUI = new Dictionary<string, List<Transform>>();
		// Each of the four loops differs only in the type it reads. It creates the list for a type
		// on that type's first item and appends to it afterwards.
		foreach (ItemData d in ItemDB.instance.getItemsOfType(ItemType.RawResource)) {
			if (!ItemsDBUI.ContainsKey (d.itemType.ToString ())) {
				List<Transform> l = new List<Transform>();
				Transform t = GetUIForItem (d);
				l.Add (t);
				t.gameObject.SetActive (false);
				ItemsDBUI.Add (d.itemType.ToString (), l);
			} else {
				List<Transform> l = ItemsDBUI [d.itemType.ToString()];
				Transform t = GetUIForItem (d);
				l.Add (t);
				t.gameObject.SetActive (false);
			}
		}
		foreach (ItemData d in ItemDB.instance.getItemsOfType(ItemType.Special)) {
			if (!ItemsDBUI.ContainsKey (d.itemType.ToString ())) {
				List<Transform> l = new List<Transform>();
				Transform t = GetUIForItem (d);
				l.Add (t);
				t.gameObject.SetActive (false);
				ItemsDBUI.Add (d.itemType.ToString (), l);
			} else {
				List<Transform> l = ItemsDBUI [d.itemType.ToString()];
				Transform t = GetUIForItem (d);
				l.Add (t);
				t.gameObject.SetActive (false);
			}
		}
		foreach (ItemData d in ItemDB.instance.getItemsOfType(ItemType.Intermediate)) {
			if (!ItemsDBUI.ContainsKey (d.itemType.ToString ())) {
				List<Transform> l = new List<Transform>();
				Transform t = GetUIForItem (d);
				l.Add (t);
				t.gameObject.SetActive (false);
				ItemsDBUI.Add (d.itemType.ToString (), l);
			} else {
				List<Transform> l = ItemsDBUI [d.itemType.ToString()];
				Transform t = GetUIForItem (d);
				l.Add (t);
				t.gameObject.SetActive (false);
			}
		}
		foreach (ItemData d in ItemDB.instance.getItemsOfType(ItemType.FinishedProduct)) {
			if (!ItemsDBUI.ContainsKey (d.itemType.ToString ())) {
				List<Transform> l = new List<Transform>();
				Transform t = GetUIForItem (d);
				l.Add (t);
				t.gameObject.SetActive (false);
				ItemsDBUI.Add (d.itemType.ToString (), l);
			} else {
				List<Transform> l = ItemsDBUI [d.itemType.ToString()];
				Transform t = GetUIForItem (d);
				l.Add (t);
				t.gameObject.SetActive (false);
			}
		}



		// Hiding happens after all tiles are built. While the object is inactive Update does not
		// run, so Escape is only handled while the panel is shown.
		gameObject.SetActive (false);
		InfoAreaItems.gameObject.SetActive (false);

		// Calls ItemsPanelDoneInitializing on components of this object and its parents,
		// signalling that the tiles now exist.
		SendMessageUpwards ("ItemsPanelDoneInitializing");
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp (KeyCode.Escape)) {
			CloseThis ();
			UIAudioManager.instance.PlayClick ();
			EventSystem.current.SetSelectedGameObject (null);
		}
	}

	public void ShowPanel(Placeable ent, bool DBMode) {
		DeactivateAll ();
		currentEntity = ent;
		float height = 0;
		var first = true;
		if (DBMode) {
			foreach (string d in ItemsDBUI.Keys) {
				// The grid is taken as four columns wide. For example, 10 tiles give
				// CeilToInt(2.5) = 3 rows; with a 100 cell height and 10 spacing that adds 330.
				height += Mathf.CeilToInt(ItemsDBUI [d].Count / 4f) * (GetComponent<GridLayoutGroup> ().cellSize.y + GetComponent<GridLayoutGroup> ().spacing.y);
				foreach (Transform t in ItemsDBUI[d]) {
					// Only the first tile shown has its details filled in the info area.
					if (first) {
						DisplayInfo (t.GetComponent<ItemUIData> ().ItemId);
						first = false;
					}
					ManageLockedStatus (t.gameObject);
					t.gameObject.SetActive (true);
					// With no entity the catalogue is browse-only. Hiding each tile's Button keeps
					// ItemsButtonClicked from running without a currentEntity.
					if (ent == null) {
						var btn = t.transform.Find("Button");
						btn.gameObject.SetActive(false);
					}
					else {
						var btn = t.transform.Find("Button");
						btn.gameObject.SetActive(true);
					}
				}
			}
			// The 100 is added once after all type groups, not once per group.
			height += 100;
		}
		else {
			// Same row formula as catalogue mode, applied to the single machine's list.
			height = Mathf.CeilToInt (EntityItemsUI [ent.ID].Count / 4f) * (GetComponent<GridLayoutGroup> ().cellSize.y + GetComponent<GridLayoutGroup> ().spacing.y) + 100;
			foreach (Transform t in EntityItemsUI[ent.ID]) {
				if (first) {
					DisplayInfo (t.GetComponent<ItemUIData> ().ItemId);
					first = false;
				}
				ManageLockedStatus (t.gameObject);
				t.gameObject.SetActive (true);
			}
		}


		// Only the height changes; the current width is kept.
		ContentHolder.GetComponent<RectTransform>().sizeDelta = new Vector2 (ContentHolder.GetComponent<RectTransform>().rect.width, height);
		// A y of 0 puts the content back at its top anchor, so every opening starts unscrolled.
		// The Vector3 becomes a Vector2 and its z is dropped.
		ContentHolder.anchoredPosition = new Vector3 (ContentHolder.anchoredPosition.x, 0, ContentHolder.position.z);

		gameObject.SetActive (true);
		InfoAreaItems.gameObject.SetActive (true);
		OverlayPanelManager.instance.gameObject.SetActive (true);
		PanelDisplayed = true;
	}

	public void ItemsButtonClicked(string itemID) {
		// The branch is chosen by the machine component's runtime type. If none matches, nothing
		// is assigned but the panel still closes.
		if (currentEntity.gameObject.GetComponent<Machinery> () is Importer) {
			Importer machine = (Importer)currentEntity.gameObject.GetComponent<Machinery> ();
			machine.SupplyItem = itemID;
		}
		else if (currentEntity.gameObject.GetComponent<Machinery> () is ProductionMachine) {
			ProductionMachine machine = (ProductionMachine)currentEntity.gameObject.GetComponent<Machinery> ();
			machine.SetProductionItem (itemID);
		}
		else if (currentEntity.gameObject.GetComponent<Machinery> () is Storage) {
			Storage machine = (Storage)currentEntity.gameObject.GetComponent<Machinery> ();
			machine.SetCurrentSelectedItem (itemID);
		}
		CloseThis ();
	}

	/// <summary>
	/// Hides tiles from both sets, so tiles left from an earlier showing in the other mode do not
	/// remain visible.
	/// </summary>
	void DeactivateAll() {
		foreach (string d in EntityItemsUI.Keys) {
			foreach (Transform t in EntityItemsUI[d]) {
				t.gameObject.SetActive (false);
			}
		}
		foreach (string d in ItemsDBUI.Keys) {
			foreach (Transform t in ItemsDBUI[d]) {
				t.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Every optional field is first turned on, then the switch turns off the ones that do not
	/// apply to the item's type. The minimum research line is never hidden.
	/// </summary>
	void DisplayInfo(string itemID) {
		var item = ItemDB.instance.getItemByID (itemID);

		//Activate everything first
		txtInfoItemType.gameObject.SetActive (true);
		txtInfoResearchValue.gameObject.SetActive (true);
		txtInfoResearchDecayRate.gameObject.SetActive (true);
		txtInfoCaftTime.gameObject.SetActive (true);
		txtInfoCraftQuantity.gameObject.SetActive (true);
		txtInfoImportCost.gameObject.SetActive (true);
		txtInfoPrice.gameObject.SetActive (true);
		txtInfoSaturation.gameObject.SetActive (true);

		txtInfoItemName.text = item.Name;
		txtInfoResearchValue.text = "Research Value: " + item.CalculateResearchValue ().ToString();
		txtInfoResearchDecayRate.text = "Research Decay: " + item.ResearchDecayRate.ToString() + " per Research";
		txtInfoResearchMinimum.text = "Min Research Value: " + item.CalculateMinimumResearchValue ().ToString();
		txtInfoCraftQuantity.text = "Output Quantity: " + item.CraftQuantity;
		txtInfoCaftTime.text = "Craft Time: " + item.CraftTime.ToString () + " S";
		imgItem.sprite = ItemDB.instance.getSpriteOfItem (itemID);
		// Shows the icon of the entity whose ID is stored as the item's making machine.
		imgItemMachine.sprite = EntityDB.instance.getEntityByID (item.ItemMakingMachineID).Icon;
		switch (item.itemType) {
		case ItemType.RawResource:
			txtInfoItemType.text = "Type: Raw Resource";
			txtInfoImportCost.text = "Import Cost: " + item.BuyPrice.ToString () + " $";
			txtInfoCaftTime.gameObject.SetActive (false);
			txtInfoCraftQuantity.gameObject.SetActive (false);
			txtInfoPrice.gameObject.SetActive (false);
			txtInfoSaturation.gameObject.SetActive (false);
			break;
		case ItemType.FinishedProduct:
			txtInfoItemType.text = "Type: Finished Product";
			txtInfoPrice.text = "Price: " + item.CalculateItemPrice ().ToString () + " $";
			// The saturation fraction is scaled to a percentage and rounded; for example 0.456
			// becomes 46 %.
			txtInfoSaturation.text = "Market Saturation: " + Mathf.RoundToInt (item.CalculateMarketSaturation () * 100).ToString () + " %";
			txtInfoImportCost.gameObject.SetActive (false);
			break;
		case ItemType.Intermediate:
			txtInfoItemType.text = "Type: Intermediate Product";
			txtInfoImportCost.gameObject.SetActive (false);
			txtInfoPrice.gameObject.SetActive (false);
			txtInfoSaturation.gameObject.SetActive (false);
			break;
		case ItemType.Special:
			txtInfoItemType.text = "Type: Recycled Resource";
			txtInfoCaftTime.gameObject.SetActive (false);
			txtInfoCraftQuantity.gameObject.SetActive (false);
			txtInfoImportCost.gameObject.SetActive (false);
			txtInfoPrice.gameObject.SetActive (false);
			txtInfoSaturation.gameObject.SetActive (false);
			break;
		}

	}

	public void btnClosePanel() {
		CloseThis ();
	}

	void CloseThis() {
		gameObject.SetActive (false);
		InfoAreaItems.gameObject.SetActive (false);
		OverlayPanelManager.instance.gameObject.SetActive (false);
		PanelDisplayed = false;
	}

	/// <summary>
	/// Instantiates the tile template, parents it to this object so the GridLayoutGroup places it,
	/// and fills in its sprite, name, click handler and ingredient slots.
	/// </summary>
	Transform GetUIForItem(ItemData item) {
		var TransformItemUI = Instantiate<Transform> (SingleItemUI);
		var itemData = TransformItemUI.GetComponentInChildren<ItemUIData>();
		itemData.ItemId = item.ID;
		// Passing false keeps the template's local layout values rather than its world position.
		TransformItemUI.SetParent (transform, false);
		TransformItemUI.transform.FindChild ("itemSpt").GetComponent<Image> ().sprite = ItemDB.instance.getSpriteOfItem (item.ID);
		//Clicking Items
		string tmpItem = item.ID;
		TransformItemUI.GetComponentInChildren<Button> ().onClick.AddListener (() => {
			ItemsButtonClicked (tmpItem);
		});
		//Setting ingredients:
		itemData.txtItemName.text = item.Name;
		// Ingredient slots are children named ImgIng0, ImgIng1 and so on, so the template needs
		// one per ingredient. Slots past the ingredient count keep the template's state.
		for (int i = 0; i < item.Ingredients.Count; i++) {
			var img = TransformItemUI.transform.FindChild ("IngredientsPanel/ImgIng" + i.ToString ()).GetComponent<Image> ();
			img.gameObject.SetActive (true);
			img.sprite = ItemDB.instance.getSpriteOfItem (item.Ingredients [i].ItemID);
			// Each label reads as quantity, then " x ", then the ingredient's name.
			img.GetComponentInChildren<Text> ().text = item.Ingredients[i].Quantity.ToString() + " x " + ItemDB.instance.getItemByID (item.Ingredients [i].ItemID).Name;
		}

		return TransformItemUI;

	}

	/// <summary>
	/// The lock icon is set again on every showing, so it follows the item's current research
	/// state.
	/// </summary>
	void ManageLockedStatus(GameObject itemUI) {
		var item = ItemDB.instance.getItemByID (itemUI.GetComponent<ItemUIData>().ItemId);
		if (item.IsLockedByResearch ()) {
			itemUI.transform.FindChild ("imgLocked").gameObject.SetActive (true);
		}
		else {
			itemUI.transform.FindChild ("imgLocked").gameObject.SetActive (false);
		}
	}
}
