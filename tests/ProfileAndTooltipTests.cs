using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What a saved profile may hold that the stat table does not, and when a tooltip is shown.
/// </summary>
public class ProfileAndTooltipTests : GameTest
{
	[Fact]
	public void ASavedStatPastTheTableIsLoggedAndLeftOut()
	{
		Host.LoadLevel(2);
		Host.Frame();
		int errors = Host.errors;
		Directory.CreateDirectory(Globals._gamedataPath);
		File.WriteAllText(Globals._gamedataPath + "player3.xml",
			"<profile><stats><stat id=\"3\">7</stat><stat id=\"999\">5</stat></stats><tooltips /><variables sfxVolume=\"0.25\" /></profile>");

		Globals.RegisterPlayer(3);

		PlayerProfile profile = Globals._players[3]._profile;
		Assert.Equal(7f, profile.GetStat((Stats)3));
		Assert.Equal(0.25f, profile._namedVariables["sfxVolume"].GetValueFloat());
		Assert.Equal(errors + 1, Host.errors);
	}

	// The definitions are shared and remember being shown, so each level here starts them afresh.
	static void LoadLevelWithTooltipsUnshown()
	{
		foreach (int id in TooltipManager._definitions.Keys.ToList())
		{
			TooltipDefinition definition = TooltipManager._definitions[id];
			definition._displayStatus = TooltipStatus.Undisplayed;
			TooltipManager._definitions[id] = definition;
		}
		Host.LoadLevel(2);
	}

	[Fact]
	public void TheJumpTooltipShowsOnceAPlayerHasRunButNotAfterEveryPlayerHasJumped()
	{
		Host.LoadLevel(2);
		Host.Frame();
		LoadLevelWithTooltipsUnshown();
		Frames(2);
		Globals.SetStats(Stats.pgdistance, 3, 1);
		Frames(2);
		Assert.True(OnScreen("Press A to jump"));

		LoadLevelWithTooltipsUnshown();
		Frames(2);
		Globals.SetAllStats(Stats.pgjumps, 1);
		Frames(2);
		Globals.SetStats(Stats.pgdistance, 3, 1);
		Frames(2);
		Assert.False(OnScreen("Press A to jump"));
	}
}
