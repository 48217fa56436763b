/*
 * Adds one to the Steam user stat ItemsSold on each PlayerSoldItem call: it reads the stat, sets
 * the new value and stores the stats.
 */
using UnityEngine;
using Steamworks;

public class SteamStatsAndAchievements : MonoBehaviour {

	public static SteamStatsAndAchievements instance;

	const string StatItemsSold = "ItemsSold";

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
	}

	//Called by the exporter on each sale
	public void PlayerSoldItem(string itemID)
	{
		int sold;
		SteamUserStats.GetStat (StatItemsSold, out sold);
		SteamUserStats.SetStat (StatItemsSold, sold + 1);
		SteamUserStats.StoreStats ();
	}
}
