using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the tests that play the Game scene behind the licence check: a fresh host, the
/// player's scenes, output captured, saves under a temporary home folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter Output = new StringWriter();
	readonly string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

	protected GameTest()
	{
		Directory.CreateDirectory(Path.Combine(home, "Documents"));
		Environment.SetEnvironmentVariable("HOME", home);
		Host.Reset();
		Host.Output = Output;
		Program.RegisterScenes();
		Host.LoadScene("Game");
		Run("frames 10");
	}

	public void Dispose()
	{
		Host.Reset();
		Host.Output = Console.Out;
		Environment.SetEnvironmentVariable("HOME", oldHome);
		Directory.Delete(home, true);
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

	protected static int Money
	{
		get { return GameDataManager.instance.Money; }
	}
}
