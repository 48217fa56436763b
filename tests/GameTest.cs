using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the tests that play the player's scenes behind the licence check: a fresh host with
/// the player's scenes, a seeded Random so the map repeats, output captured, saves under a
/// temporary home folder.
/// </summary>
public abstract class HostTest : IDisposable
{
	protected readonly StringWriter Output = new StringWriter();
	protected readonly string Home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

	protected HostTest()
	{
		// On Linux the documents folder is HOME/Documents when it exists
		Directory.CreateDirectory(Path.Combine(Home, "Documents"));
		Environment.SetEnvironmentVariable("HOME", Home);
		Host.Reset();
		UnityEngine.Random.InitState(7);
		Host.Output = Output;
		Program.RegisterScenes();
	}

	public void Dispose()
	{
		Host.Reset();
		Host.Output = Console.Out;
		Environment.SetEnvironmentVariable("HOME", oldHome);
		Directory.Delete(Home, true);
	}

	protected string SaveFile(string name, string extension = ".fes")
	{
		return Path.Combine(Home, "Documents", "My Games", "Factory Engineer", name + extension);
	}

	protected static void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			Host.Execute(command);
		}
	}

	protected static string Label(string path)
	{
		return Host.Find(path).GetComponent<Text>().text;
	}

	protected static bool Active(string path)
	{
		return Host.Find(path).activeInHierarchy;
	}
}

/// <summary>Starts each test in the Game scene, loaded directly.</summary>
public abstract class GameTest : HostTest
{
	protected GameTest()
	{
		Host.LoadScene("Game");
		Run("frames 10");
	}

	protected static int Money
	{
		get { return GameDataManager.instance.Money; }
	}

	// Buys the researches through the tech tree
	protected static void Buy(params string[] ids)
	{
		Run("press Canvas/ControlBar/TechTreeButton");
		foreach (string id in ids)
		{
			Run("press Canvas/OverlayPanel/ScrollView/TechTree/Content/Research_" + id + "/btnResearch", "press Canvas/OverlayPanel/InfoAreaTech/btnResearch");
		}
		Run("press Canvas/OverlayPanel/InfoAreaTech/CloseButton");
	}
}
