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
		Globals._dominantPlayer = 1;
		Globals.ResetColors();
		Globals._isGamePaused = false;
		Time.timeScale = 1;
		Host.errors = 0;
		Random.seed = 1;
		foreach (int i in Menu._controllerNumbers)
			foreach (string input in new[] { "A", "B", "X", "Y", "Start", "LStickX", "LStickY", "RStickXRaw", "RStickYRaw" })
				Host.SetInput(i + input, 0);
		if (Directory.Exists(Globals._gamedataPath))
			Directory.Delete(Globals._gamedataPath, true);
	}

	protected static bool OnScreen(string text)
	{
		return Host.Objects().Any(go => go.active && go.GetComponent<GUIText>() && go.GetComponent<GUIText>().text == text);
	}

	// Moves a player in hops short enough not to count as a catapult.
	protected static void MoveTo(Mover mover, float x, float y)
	{
		while (Mathf.Abs(mover.transform.position.x - x) > 0.01f)
		{
			float step = Mathf.Clamp(x - mover.transform.position.x, -8, 8);
			mover.transform.position = new Vector3(mover.transform.position.x + step, y, 0);
			Frames(2);
		}
	}

	protected static void Hold(string input, float value, int frames)
	{
		Host.SetInput(input, value);
		Frames(frames);
		Host.SetInput(input, 0);
		Host.Frame();
	}

	// The first object in the scene with a T, of those that match.
	protected static T Find<T>(System.Func<T, bool> which = null) where T : Component
	{
		return Host.Objects().Select(go => go.GetComponent<T>()).First(c => c && (which == null || which(c)));
	}

	// Every registered player has had each first-sighting tour.
	protected static void SeeTours()
	{
		foreach (string action in new[] { "seenTurret", "seenGenerator", "dazedGyrocopter" })
			PlayerProfile.DoAction(action);
	}

	// A tour that has paused the game runs to its end, which gives control back; true when the
	// caption was shown on the way.
	protected static bool TourShows(string caption)
	{
		Assert.True(Globals._isGamePaused);
		bool captioned = false;
		for (int i = 0; i < 900 && Globals._isGamePaused; i++, captioned |= OnScreen(caption))
			Host.Frame();
		Assert.False(Globals._isGamePaused);
		return captioned;
	}

	// A press, then time for the menus' input delay.
	protected static void Press(string button, float value = 1)
	{
		Host.SetInput(button, value);
		Frames(2);
		Host.SetInput(button, 0);
		Frames(40);
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Host.Frame();
	}
}
