/*
 * Shows an info panel for a buyable placeable entity, hidden from Start until btnEntityEnter fills
 * in its name, icon, price, wall or floor placement and stored quantity and then shows it.
 * btnEntityExit hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class EntityBuyingInfoUIManager : MonoBehaviour {

	public Text txtName;
	public Image imgEnt;
	public Text txtPrice;
	public Text txtPositioning;
	public Text txtStoredQuantity;

	// Use this for initialization
	void Start () {
		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void btnEntityEnter(Placeable p) {
		// Entities still locked by research get no panel, so whatever it showed before is left as
		// it was.
		if (p.gameObject.GetComponent<Machinery> ().IsLockedByResearch ()) {
			return;
		}

		txtName.text = p.Name;
		imgEnt.sprite = p.Icon;
		txtPrice.text = "Price: " + p.Price + "$";
		if (p.isWallPlacebale) {
			txtPositioning.text = "Location: Wall";
		}
		else {
			txtPositioning.text = "Location: Floor";
		}
		// The stored count comes from the first GameDataManager stored-entity record whose ItemID
		// equals the placeable's ID.
		IDQuantityRecord rec = GameDataManager.instance.StoredEntities.Find (rec1 => rec1.ItemID == p.ID);
		txtStoredQuantity.text = "Stored Quantity: " + rec.Quantity;
		gameObject.SetActive (true);
	}

	public void btnEntityExit () {
		gameObject.SetActive (false);
	}
}
