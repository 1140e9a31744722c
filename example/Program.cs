using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Runs the game from its first scene, or the scene whose index is given after the input file, as
/// Unity's editor opens the scene in hand. Input comes from a text file, one change a line:
/// "frame name value", e.g. "10 1Start 1" holds player 1's Start from frame 10 and "12 1Start 0"
/// lets it go; an axis such as "1LStickX" takes the value as it is. The run ends after the last
/// frame the file names, or at Application.Quit.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length < 1 || args.Length > 2)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- <input file> [scene]");
			return 2;
		}
		List<KeyValuePair<int, KeyValuePair<string, float>>> changes = ReadInput(args[0]);
		int lastFrame = changes.Count > 0 ? changes[changes.Count - 1].Key : 0;

		Scenes.Setup(Directory.GetCurrentDirectory());
		Host.LoadLevel(args.Length > 1 ? int.Parse(args[1]) : 0);
		int next = 0;
		for (int frame = 0; frame <= lastFrame && !Host.quit; frame++)
		{
			for (; next < changes.Count && changes[next].Key <= frame; next++)
				Host.SetInput(changes[next].Value.Key, changes[next].Value.Value);
			Host.Frame();
			PrintTimelineLog(frame);
			if (frame % 60 == 59 || frame == lastFrame)
				PrintScreen(frame);
		}
		return 0;
	}

	static List<KeyValuePair<int, KeyValuePair<string, float>>> ReadInput(string path)
	{
		var changes = new List<KeyValuePair<int, KeyValuePair<string, float>>>();
		foreach (string line in File.ReadAllLines(path))
		{
			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#"))
				continue;
			changes.Add(new KeyValuePair<int, KeyValuePair<string, float>>(int.Parse(parts[0]),
				new KeyValuePair<string, float>(parts[1], float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture))));
		}
		changes.Sort((a, b) => a.Key.CompareTo(b.Key));
		return changes;
	}

	// The level's timeline keeps a log of the events it runs: each new line is printed.
	static TimelineScript _timeline;
	static int _logged;
	static void PrintTimelineLog(int frame)
	{
		// A level load destroys the old timeline; the new one is looked up once.
		if (!_timeline)
		{
			_timeline = UnityEngine.Object.FindObjectOfType(typeof(TimelineScript)) as TimelineScript;
			_logged = 0;
		}
		for (; _timeline && _logged < _timeline.EventLog.Count; _logged++)
			Console.WriteLine("[frame " + frame + "] timeline: " + _timeline.EventLog[_logged]);
	}

	// The screen is its texts: every active GUIText and TextMesh, what is hurt, how many of each
	// thing have been made in play, and where each player stands, with their health, the skin on
	// their model, how full their XP bar is and the sound they play.
	static void PrintScreen(int frame)
	{
		StringBuilder screen = new StringBuilder("[frame " + frame + "] camera at " + Camera.main.transform.position + ", screen:");
		// What is hurt shows it on screen (smoke, a flash, a health bar): its health.
		StringBuilder hurt = new StringBuilder();
		// What has been made in play: how many of each.
		SortedDictionary<string, int> made = new SortedDictionary<string, int>();
		foreach (GameObject go in Host.Objects())
		{
			if (!go.active)
				continue;
			GUIText guiText = go.GetComponent<GUIText>();
			TextMesh textMesh = go.GetComponent<TextMesh>();
			string text = guiText && guiText.enabled ? guiText.text : textMesh ? textMesh.text : null;
			if (!string.IsNullOrEmpty(text))
				screen.Append(" \"" + text.Replace("\n", " ") + "\"");
			HitPoints hitPoints = go.GetComponent<HitPoints>();
			if (hitPoints && !(hitPoints is PlayerHitPoints) && hitPoints.GetHealth() < hitPoints.GetFullHealth())
				hurt.Append(" " + go.name + " " + go.transform.position + " " + hitPoints.GetHealth() + "/" + hitPoints.GetFullHealth());
			if (go.transform.parent == null && go.name.EndsWith("(Clone)"))
				made[go.name] = made.ContainsKey(go.name) ? made[go.name] + 1 : 1;
		}
		Console.WriteLine(screen);
		if (hurt.Length > 0)
			Console.WriteLine("[frame " + frame + "] hurt:" + hurt);
		if (made.Count > 0)
			Console.WriteLine("[frame " + frame + "] made: " + string.Join(", ", made.Select(pair => pair.Value + " " + pair.Key)));
		foreach (KeyValuePair<int, Player> pair in Globals._players)
			if (pair.Value._mover)
			{
				Texture skin = pair.Value._gameObject.GetComponent<PlayerControls>()._skinnedMeshRenderer.material.mainTexture;
				Texture2D bar = (Texture2D)pair.Value._gameObject.GetComponentInChildren<XPBar>().guiTexture.texture;
				AudioSource sound = pair.Value._mover.GetComponent<AudioSource>();
				Console.WriteLine("[frame " + frame + "] " + pair.Value._name + " at " + pair.Value._mover.transform.position
					+ (pair.Value._gameInfo._isDead ? ", dead" : "") + ", hp " + pair.Value._gameObject.GetComponent<PlayerHitPoints>().GetHealth()
					+ (skin ? ", skin " + skin.name : "")
					+ (bar ? ", XP bar " + System.Array.FindAll(bar.GetPixels(0), c => !c.Equals(Color.black)).Length + "/" + bar.width : "")
					+ (sound.isPlaying ? ", playing " + sound.clip.name + (sound.loop ? " (loop)" : "") : ""));
			}
	}
}
