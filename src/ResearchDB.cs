using UnityEngine;
using System.Collections.Generic;

public class ResearchDB : MonoBehaviour {

	public static ResearchDB instance;
	public List<ResearchData> AllResearches;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
	}

	public ResearchData GetResearchByID(string ID)
	{
		return AllResearches.Find (research => research.ID == ID);
	}

	//The root of the tech tree: the research that requires no other
	public ResearchData GetMainParentResearch()
	{
		return AllResearches.Find (research => research.RequiredResearches == null || research.RequiredResearches.Length == 0);
	}
}
