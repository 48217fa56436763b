using UnityEngine;
using UnityEngine.UI;

public class WorldUIManager : MonoBehaviour {

  public static WorldUIManager instance;

  public Button[] UnlockBlockButtons;

  // Use this for initialization
  void Awake() {
    if (instance == null) {
      instance = this;
    }
  }

  void Start() {
    UpdateButtonLabels();
  }

  // Update is called once per frame
  void Update() {
  }

  /// <summary>
  /// The index selects both the button and the map block, so button order must match block indices.
  /// Nothing happens when money is short.
  /// </summary>
  public void btnUnlockPressed(int index) {
    if (GameDataManager.instance.Money >= GameDataManager.instance.CurrentBlockPrice) {
      GameMapManager_2d.instance.UnlockBlock(index);
      UnlockBlockButtons[index].gameObject.SetActive(false);

      //deduct the money from thge player and update the block price
      GameDataManager.instance.Money -= GameDataManager.instance.CurrentBlockPrice;
      GameDataManager.instance.UpdateBlockPrice();

      UpdateButtonLabels();
    }
  }

  void UpdateButtonLabels() {
    foreach (Button eachButton in this.UnlockBlockButtons) {
      eachButton.GetComponentInChildren<Text>().text = "Unlock\n" + GameDataManager.instance.CurrentBlockPrice + " $";
    }
  }

  //this function is called when deserializing the data
  public void UpdateButtonActiveState(int[] btnIndex) {
    foreach (int eachBtnIndex in btnIndex) {
      // Every index must be within UnlockBlockButtons, or this throws.
      UnlockBlockButtons[eachBtnIndex].gameObject.SetActive(false);
    }

    UpdateButtonLabels();
  }

}
