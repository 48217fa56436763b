/*
 * Outside the editor, removes steam_appid.txt and quits if it cannot be removed. It then quits
 * when Steam asks for a relaunch through the client for SteamAppId.
 */
using UnityEngine;
using System.IO;

public class SteamChecker : MonoBehaviour {

	const uint SteamAppId = 0u;

	void Start () 
	{
		if(Application.isEditor)
			return;

		if (File.Exists("steam_appid.txt"))
		{
			try{ File.Delete("steam_appid.txt"); } catch (System.Exception e){ print(e.Message); }
			if (File.Exists("steam_appid.txt")){
				Debug.LogError("Cannot delete steam_appid.txt. Quitting...");
				Application.Quit();
			}
		}
		// RestartAppIfNecessary returns true when the game must be restarted through Steam.
		if (Steamworks.SteamAPI.RestartAppIfNecessary(new Steamworks.AppId_t(SteamAppId)))
		{
			Application.Quit();
		}
	}
	void Update () 
	{
		
	}
}
