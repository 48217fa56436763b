using UnityEngine;

[System.Serializable]
public class ResearchData {
	public string ID;
	public string Name;
	public string Description;
	public Sprite sptResearch;
	public int ResearchCost;
    public bool isResearched;
    public string[] RequiredResearches;

    // Returns true if this research can be researched (i.e. all the required researches are done)
    public bool CanBeResearched()
    {
        foreach (var req in RequiredResearches)
        {
            if (!ResearchDB.instance.GetResearchByID(req).isResearched)
            {
                // If we don't find one of the required researches then we can't research this!
                return false;
            }
        }

        return true;
    }
}
