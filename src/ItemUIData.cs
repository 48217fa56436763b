using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ItemUIData : MonoBehaviour
{
	[HideInInspector] public string ItemId;

    public Text txtItemName;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void btnInfoClicked()
    {
        // The item ID goes to every DisplayInfo(string) handler on this object or its ancestors.
        SendMessageUpwards("DisplayInfo", ItemId);
    }
}
