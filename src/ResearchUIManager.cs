/*
 * Shows one research entry from ResearchDB looked up by ResearchID, dims its icon until researched
 * while the tech tree is open, and passes its ID upward on info clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResearchUIManager : MonoBehaviour {
	public string ResearchID;
	public Image ResearchSprite;
	public Text txtResearchName;
	public Button btnResearch;
	public Text txtResearchCost;

	private ResearchData research;
	// Use this for initialization
	void Start () {
		research = ResearchDB.instance.GetResearchByID (ResearchID);
		ResearchSprite.sprite = research.sptResearch;
		txtResearchName.text = research.Name;
		txtResearchCost.text = research.ResearchCost.ToString ();

	}
	
	// Update is called once per frame
	void Update () {
		//check is research
		if (TechTreeUIManager.instance.gameObject.activeSelf) {
			// Researched shows full colour, otherwise near-black.
			if (research.isResearched) {
				ResearchSprite.color = Color.white;
			} else {
				ResearchSprite.color = new Color32(25,25,25,255);
			}
		}

	}

	public void btnInfoClicked()
	{
		SendMessageUpwards ("DisplayInfo", ResearchID);
	}
}
