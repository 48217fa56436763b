/*
 * Places a spawned building. BuildHouse instantiates the prefab and turns on build mode. While
 * build mode lasts, Update snaps the building to the collider under the mouse on layer 11. A left
 * click ends build mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour {

	bool buildMode;
	GameObject currentBuilding;

	public Transform terrain ;

	// Use this for initialization
	void Start() {
		
	}
	
	// Update is called once per frame
	void Update() {
		if (Input.GetMouseButtonDown(0)) {
			buildMode = false;
		}
		if (buildMode) {
			Vector3 v3 = Input.mousePosition;
			v3 = Camera.main.ScreenToWorldPoint(v3);

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			RaycastHit hit;
			// Only bit 11 is set, so the raycast ignores colliders on every other layer.
			int orLayerMask = 1 << 11;
			
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, orLayerMask)) {
				// Uses the hit object's own x and z rather than the hit point, so the building
				// jumps from one object centre to the next.
				currentBuilding.transform.position = new Vector3(hit.collider.transform.position.x,0, hit.collider.transform.position.z);
			}

		}
	}

	public void BuildHouse(GameObject house) {
		buildMode = true;
		Vector3 v3 = Input.mousePosition;
		v3 = Camera.main.ScreenToWorldPoint(v3);

		GameObject h = Instantiate(house);

		h.transform.position = new Vector3(v3.x, 0, v3.z);

		currentBuilding = h;
	}
}
