using System;
using UnityEngine;

/// <summary>The game's start: registers the scenes and runs the host loop from the main menu.</summary>
public static class Program
{
	public static void RegisterScenes()
	{
		Host.SetLayer(8, "Tile");
		Host.SetLayer(9, "Item");
		Host.SetLayer(10, "PlacedEntity");
		Host.RegisterScene("MainMenu", MenuScene.Build);
		Host.RegisterScene("Game", GameScene.Build);
	}

	static void Main(string[] args)
	{
		RegisterScenes();
		Host.Run("MainMenu", Console.In);
	}
}
