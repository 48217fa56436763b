/*
 * Plays a click sound when the Button on this object is clicked, and a hover sound when the
 * pointer enters it while it is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonAudio : MonoBehaviour, IPointerEnterHandler{
	
	void Start () {
		GetComponent<Button>().onClick.AddListener(() => 
		{
			UIAudioManager.instance.PlayClick();
		});

	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		
		Button thisB = GetComponent<Button>();
		if(thisB.interactable)
			UIAudioManager.instance.PlayHover();

	}

}
