/*
 * Shows one objective at a time from itemsObjectives in the text, and moves on to the next one
 * when the active objective reports done. The array, the active objective and its index are saved
 * and restored together, so they stay in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectivesManager : MonoBehaviour {

	public static ObjectivesManager instance;

	public ItemObjective[] itemsObjectives;
	public Text txtObjective;//in the control bar's ObjectivePanel

	ItemObjective activeItemObjective;
	int currentActiveItemObjectiveIndex;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
	}

	void Start()
	{
		currentActiveItemObjectiveIndex = 0;
		// An empty array leaves no active objective, so Update shows the all-done text from the
		// first frame.
		activeItemObjective = itemsObjectives.Length > 0 ? itemsObjectives[0] : null;
	}

	void Update()
	{
		// Advances at most one step per frame; if the next objective is already done, it is passed
		// on the following frame.
		if(activeItemObjective != null && activeItemObjective.isObjectiveDone())
		{
			currentActiveItemObjectiveIndex++;
			// Past the last index no active objective is left.
			activeItemObjective = currentActiveItemObjectiveIndex < itemsObjectives.Length ? itemsObjectives[currentActiveItemObjectiveIndex] : null;
		}

		if(activeItemObjective != null)
		{
			txtObjective.text = activeItemObjective.Title + "\n" + activeItemObjective.Description + "\n" + activeItemObjective.getCurrentDoneQuantity() + "/" + activeItemObjective.RequiredQuantity;
		}
		else
		{
			txtObjective.text = "All objectives done";
		}
	}

	public ObjectiveState SaveState()
	{
		ObjectiveState state = new ObjectiveState();
		state.itemsObjectives = itemsObjectives;
		state.activeItemObjective = activeItemObjective;
		state.currentActiveItemObjectiveIndex = currentActiveItemObjectiveIndex;
		return state;
	}

	public void LoadState(ObjectiveState state)
	{
		itemsObjectives = state.itemsObjectives;
		activeItemObjective = state.activeItemObjective;
		currentActiveItemObjectiveIndex = state.currentActiveItemObjectiveIndex;
	}
}
