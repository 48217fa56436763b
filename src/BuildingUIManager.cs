/*
 * Shows the contents of a clicked Storage in the inventory panel. Each frame Update raycasts from
 * the mouse against the "PlacedEntity" layer. A left click either selects the Storage hit or hides
 * the panel. While something is selected, ShowInventoryDetails rewrites the panel's text fields
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;
public class BuildingUIManager : MonoBehaviour {

	public GameObject InventoryUI;
	private bool entitySelected;
	private Machinery currentEntity;
	void Start () 
	{
		
	}
	
	void Update () 
	{		
		Ray ray =new Ray(Camera.main.ScreenToWorldPoint(Input.mousePosition),Vector3.forward);
		RaycastHit2D hit = Physics2D.GetRayIntersection(ray,float.PositiveInfinity,LayerMask.GetMask("PlacedEntity"));



		if (Input.GetMouseButtonDown(0)) {
			// Anything that is not a Storage, or a click on empty space, counts as a deselect.
			if (hit.collider != null && hit.collider.GetComponent<Machinery> () is Storage) {
				currentEntity = hit.collider.GetComponent<Machinery> ();
				entitySelected = true;
			} else {
				InventoryUI.SetActive (false);
				entitySelected = false;
				currentEntity = null;
			}
		}

		if (entitySelected && currentEntity!=null) {
			ShowInventoryDetails (currentEntity);
		}
	}
	void ShowInventoryDetails(Machinery e)
	{
		if (e is Storage) {
			Storage S =(Storage)e;
			// Passing true also collects Text components on inactive children, so the fields can
			// be filled before the panel is shown.
			Text[] textFields = InventoryUI.GetComponentsInChildren<Text> (true);

			// Clears every field first, so that slots left over from a larger inventory read "0".
			for (int i = 0; i < textFields.Length; i++) {
				textFields [i].text = "0";
			}
			for (int i = 0; i < S.storageContent.Count; i++) {
				textFields [i].text = S.storageContent [i].ItemID + "\n" + S.storageContent [i].ItemQuantity.ToString ();
			}


			InventoryUI.SetActive (true);
		}
	}
}
