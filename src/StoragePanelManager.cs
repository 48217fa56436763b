using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
//displays the content of a machine's storage
public class StoragePanelManager : MonoBehaviour {

	public static StoragePanelManager instance;

	public Image[] ImageSlots;
	private List<StorageSlot> currentContent;

	// Use this for initialization
	void Awake()
	{
		if (instance == null) {
			instance = this;		
		}

		// Registers the instance first, then hides the panel until ShowStorageContent opens it.
		gameObject.SetActive (false);
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Refreshed every frame while visible, so quantities follow the shared storage list.
		UpdateContent ();
	}

	public void ShowStorageContent(List<StorageSlot> storageContent)
	{
		// Keeps a reference to the caller's list, not a copy.
		currentContent = storageContent;
		//set that panel to active
		instance.gameObject.SetActive (true);

		//update content
		UpdateContent ();

	}

	//update machine content UI, call when open storage panel
	void UpdateContent ()
	{
		for (int i = 0; i < ImageSlots.Length; i++) {

			// Slots past the content count are hidden. Content past the slot count is not shown.
			if(i < currentContent.Count)
			{
				ImageSlots[i].gameObject.SetActive(true);
				//get item quantity first
				Text txtQuantity = ImageSlots[i].GetComponentInChildren<Text>();
				Image imgSpriteSlot = ImageSlots[i].transform.Find ("imgItemSpt").GetComponent<Image>();
		
				//get item quatity
				if(currentContent[i].ItemQuantity > 0)
				{
					txtQuantity.text = currentContent[i].ItemQuantity.ToString();
					imgSpriteSlot.sprite = ItemDB.instance.getSpriteOfItem (currentContent[i].ItemID);
				}
				else
				{
					txtQuantity.text = string.Empty;
					imgSpriteSlot.sprite = null;
				}
			}
			else
			{
				ImageSlots[i].gameObject.SetActive(false);
			}

		}
		        
	}

	void ClearUIContent()
	{
		foreach (Image imgSlot in ImageSlots)
		{
			imgSlot.transform.Find("imgItem").gameObject.SetActive(false);
			imgSlot.GetComponentInChildren<Text>().text = string.Empty;
		}
	}
}
