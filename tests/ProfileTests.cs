/*
 * Checks that registering a player reads a prewritten profile file, keeping a valid stat and a
 * named variable while dropping a stat whose id lies past the table.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// What a saved profile may hold that the stat table does not.
/// </summary>
public class ProfileTests : GameTest
{
	[Fact]
	public void ASavedStatPastTheTableIsLoggedAndLeftOut()
	{
		Host.LoadLevel(2);
		Host.Frame();
		// Errors are counted after the level loads, so only the profile read is measured: one
		// logged error for stat 999.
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
}
