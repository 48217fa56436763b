using UnityEngine;
using UnityEngine.UI;

public class OverlayPanelManager : MonoBehaviour {

  public static OverlayPanelManager instance;
  public ScrollRect MainScrollRect;

  //to check if all the overlay panels are done initializing
  bool itemsPanelDoneInit = false;
  bool techTreePanelDoneInit = false;

  bool isDeactivated = false;

  void Awake() {
    if (instance == null) {
      instance = this;
    }
  }
  // Use this for initialization
  void Start() {
  }

  // Update is called once per frame
  void Update() {
    //if all the panels are done initializing, then deactivate the entier overlay panel
    if (itemsPanelDoneInit && techTreePanelDoneInit && !isDeactivated) {
      this.gameObject.SetActive(false);
      // Stays true, so when ShowTechTree reactivates this panel, Update never hides it again.
      isDeactivated = true;
    }
  }

  void ItemsPanelDoneInitializing() {
    itemsPanelDoneInit = true;
  }

  /// <summary>
  /// Called by name through SendMessageUpwards from TechTreeUIManager.Start, so renaming it breaks
  /// that call without a compile error.
  /// </summary>
  void TechTreeDoneInitializing() {
    techTreePanelDoneInit = true;
  }


}
