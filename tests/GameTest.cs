using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scripts keep their globals for the life of the process, as they do in Unity, so every test
/// starts from an empty roster and an empty profile folder, and builds its scenes with the
/// example's builders.
/// </summary>
public abstract class GameTest
{
	protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));

	static GameTest()
	{
		// Before anything reads Globals, whose profile folder is fixed when it is first used.
		Scenes.Setup(DataPath);
		Host.scenes[-1] = delegate { };
	}

	protected GameTest()
	{
		Host.LoadLevel(-1);
		Globals._players.Clear();
		Globals.ResetColors();
		Globals._isGamePaused = false;
		Time.timeScale = 1;
		Host.errors = 0;
		if (Directory.Exists(Globals._gamedataPath))
			Directory.Delete(Globals._gamedataPath, true);
	}

	protected static bool OnScreen(string text)
	{
		return Host.Objects().Any(go => go.active && go.GetComponent<GUIText>() && go.GetComponent<GUIText>().text == text);
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Host.Frame();
	}
}
