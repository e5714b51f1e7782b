using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the player's scene with a fresh preferences file and plays it as a player would.</summary>
public static class Game
{
	public static Main Start(params (string key, int value)[] prefs)
	{
		string path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		PlayerPrefs.path = path;
		foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
		return Restart();
	}

	/// <summary>Builds the scene again on the same preferences file, as a new start of the game.</summary>
	public static Main Restart()
	{
		Main main = Program.BuildScene(PlayerPrefs.path);
		Program.Run(0.5f);
		return main;
	}

	public static void Click(float x, float y)
	{
		Input.SetButton(new Vector3(x, y), true);
		Program.Run(0);
		Input.SetButton(new Vector3(x, y), false);
		Program.Run(0.1f);
	}

	public static void Wait(float seconds) { Program.Run(seconds); }
}
