/*
 * Drives the research panel. It shows one ResearchDB entry at a time, colors its cost and
 * prerequisites against the player's research points in GameDataManager, and enables the research
 * button only when that entry can be bought. Buying deducts the cost, marks the entry researched
 * and sends an analytics event. Start hides the panel and then signals the OverlayPanelManager
 * flag. ShowTechTree reopens both this panel and the overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

public class TechTreeUIManager : MonoBehaviour {

  public static TechTreeUIManager instance;
  public Transform InfoAreaTech;
  public Image imgResearch;
  public Text txtResearchName;
  public Button btnResearch;
  public RectTransform ContentHolder;

  public Text txtDescription;
  public Text txtPoints;
  public Text txtPrerequisites;
  ResearchData currentResearchDisplayed;
  // Use this for initialization
  void Awake() {
    if (instance == null) {
      instance = this;
    }
  }

  void Start() {
    this.gameObject.SetActive(false);
    InfoAreaTech.gameObject.SetActive(false);
    // Reaches the ancestor OverlayPanelManager, which deactivates the whole overlay once this and
    // the items panel have both reported.
    SendMessageUpwards("TechTreeDoneInitializing");
  }

  // Update is called once per frame
  void Update() {
    // Update runs only while this GameObject is active, so Escape is handled only when the panel
    // is open.
    if (Input.GetKeyUp(KeyCode.Escape)) {
      CloseThis();
      UIAudioManager.instance.PlayClick();
      EventSystem.current.SetSelectedGameObject(null);
    }
  }

  public void Highlight(Image spt) {
    spt.color = Color.red;
  }

  public void Unhighlight(Image spt) {
    spt.color = Color.white;
  }

  public void ShowTechTree() {
    this.gameObject.SetActive(true);
    InfoAreaTech.gameObject.SetActive(true);
    // Resizes the content to a fixed 5000 height and sets its anchored y to 2500, half of that, so
    // every opening starts at the same scroll position.
    ContentHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(ContentHolder.GetComponent<RectTransform>().rect.width, 5000f);
    ContentHolder.anchoredPosition = new Vector3(ContentHolder.anchoredPosition.x, 2500f, ContentHolder.position.z);
    // Each opening shows the root research, not the last entry viewed.
    DisplayInfo(ResearchDB.instance.GetMainParentResearch().ID);
    // The overlay may have deactivated itself after startup, so it is switched back on here.
    OverlayPanelManager.instance.gameObject.SetActive(true);
  }

  public void btnClosePanel() {
    CloseThis();
  }

  void CloseThis() {
    this.gameObject.SetActive(false);
    InfoAreaTech.gameObject.SetActive(false);
    OverlayPanelManager.instance.gameObject.SetActive(false);
  }

  void DisplayInfo(string ResearchID) {
    ResearchData theData = ResearchDB.instance.GetResearchByID(ResearchID);
    // btnResearchClicked acts on this stored entry.
    currentResearchDisplayed = theData;

    imgResearch.sprite = theData.sptResearch;
    txtResearchName.text = theData.Name;
    txtDescription.text = theData.Description;
    txtPoints.text = theData.ResearchCost.ToString();

    // The comparison uses >=, so with 10 points and a cost of 10 the cost shows black.
    if (GameDataManager.instance.ResearchPoints >= theData.ResearchCost) {
      this.txtPoints.color = Color.black;
    }
    else {
      this.txtPoints.color = Color.red;
    }

    //check prerequisites, and green out the ones that are researched already
    string prerequisites = "Prerequisites: \n";
    // The color tags render only when the Text component has rich text enabled.
    foreach (string eachID in theData.RequiredResearches) {
      ResearchData researchData = ResearchDB.instance.GetResearchByID(eachID);
      if (researchData.isResearched) {
        prerequisites += "     <color=green>" + ResearchDB.instance.GetResearchByID(eachID).Name + "</color>" + "\n"; ;
      }
      else {
        prerequisites += "     <color=red>" + ResearchDB.instance.GetResearchByID(eachID).Name + "</color>" + "\n"; ;
      }
    }

    txtPrerequisites.text = prerequisites;

    //activate/deactivate button icon according to if its researched and if your research points are enough
    bool requirementsMet = true;
    // With no prerequisites the flag stays true, so only the cost and researched state decide.
    foreach (string eachID in theData.RequiredResearches) {
      if (!ResearchDB.instance.GetResearchByID(eachID).isResearched) {
        requirementsMet = false;
      }
    }

    if (requirementsMet && !theData.isResearched && (GameDataManager.instance.ResearchPoints >= theData.ResearchCost)) {
      this.btnResearch.interactable = true;
    }
    else {
      this.btnResearch.interactable = false;
    }
  }

  /// <summary>
  /// Nothing is re-checked here. The button was interactable only when DisplayInfo found the entry
  /// unlocked and affordable.
  /// </summary>
  public void btnResearchClicked() {
    //deduct research point
    GameDataManager.instance.ResearchPoints -= currentResearchDisplayed.ResearchCost;
    currentResearchDisplayed.isResearched = true;
    // Disabling the button stops a second deduction for the same entry.
    btnResearch.interactable = false;

    //record the event to analytics
    string eventName = "Research Unlocked";
    Dictionary<string, object> index = new Dictionary<string, object>();
    index.Add("Research", currentResearchDisplayed.ID);
    index.Add("Days", GameDataManager.instance.DayCount);
    // This value is logged after the deduction.
    index.Add("ReserachPoints", GameDataManager.instance.ResearchPoints);
    index.Add("Money", GameDataManager.instance.Money);
    Analytics.CustomEvent(eventName, index);
  }
}
