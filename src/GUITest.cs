using UnityEngine;

public class GUITest : MonoBehaviour  {

    // Use this for initialization
    void Start()  {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Taking the panel as an argument lets one component show or hide any panel.
    /// </summary>
    public void showPanel(GameObject panel) {
        panel.SetActive(true);
    }

    public void HidePanel(GameObject panel) {
        panel.SetActive(false);
    }

}
