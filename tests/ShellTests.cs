using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The branches of the shell: who joins and leaves the join menu, going back to the title, and
/// which level the start button loads.
/// </summary>
public class ShellTests : GameTest
{
	// The players' models the join menu shows.
	static int Models()
	{
		return Host.Objects().Count(go => go.GetComponent<SkinnedMeshRenderer>() && go.GetComponent<SkinnedMeshRenderer>().enabled);
	}

	[Fact]
	public void OnlyAPlayerWhoIsNotDominantLeavesAndTheDominantOnesBackReturnsToTheTitle()
	{
		Host.LoadLevel(0);
		Frames(40);
		Press("2Start");
		Press("1A");
		Assert.Equal(2, Globals._dominantPlayer);
		Assert.Equal(new[] { 1, 2 }, Globals._players.Keys.OrderBy(k => k));
		Assert.True(OnScreen("Player 1") && OnScreen("Player 2"));
		Assert.Equal(2, Models());

		Press("1B");
		Assert.Equal(new[] { 2 }, Globals._players.Keys);
		Assert.False(OnScreen("Player 1"));
		Assert.Equal(1, Models());
		Assert.True(OnScreen("> Start the game <"));

		Press("2B");
		Assert.Equal(new[] { 2 }, Globals._players.Keys);
		Assert.True(OnScreen("> Press Start <"));
		Assert.False(OnScreen("> Start the game <"));
	}

	[Fact]
	public void StartingWhenEveryPlayerHasPlayedTheTutorialLoadsTheLevel()
	{
		Globals.Startup();
		Globals.RegisterPlayer(1);
		Globals._players[1]._profile._playedTutorial.SetValueBool(true);
		Globals.DumpAllProfiles();
		Globals._players.Clear();
		Globals.ResetColors();

		Host.LoadLevel(0);
		Frames(40);
		Press("1Start");
		Press("1Start");
		Frames(30);

		Assert.True(Globals._game._isLevel);
		Assert.False(Globals._game._isTutorial);
	}
}
