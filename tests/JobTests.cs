/*
 * Tests the game's start-up jobs: loading definitions, registering players, saving and reloading
 * profiles, and a full run from a sample input file through Program.Main. Each test starts from a
 * level load or from Main itself and checks the global tables that the game fills.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, through the scripts as the game itself runs them.
/// </summary>
public class JobTests : GameTest
{
	[Fact]
	public void StartUpLoadsTheDefinitionsAndALevelRegistersTwoPlayers()
	{
		Host.LoadLevel(2);
		Host.Frame();

		// There is one loaded stat definition for every value of the Stats enum.
		Assert.Equal(Enum.GetValues(typeof(Stats)).Length, PlayerProfile._statDefinitions.Count);
		Assert.Equal(3, TooltipManager._definitions.Count);
		Assert.Equal(10, PlayerProfile._levelDefinitions.Count);
		Assert.Equal(8, PlayerProfile._meleeMeterDefinitions.GetValueMeterTickList().Count);
		Assert.Equal(new[] { 1, 2 }, Globals._players.Keys.OrderBy(k => k));
		Assert.NotEqual(Globals._players[1]._color, Globals._players[2]._color);
		Assert.NotNull(Globals._players[2]._texture._modelTexture);
		Assert.Equal(0, Globals._players[2]._profile.CurrentLevel);
		Assert.NotNull(Globals.GetAudioController());
	}

	[Fact]
	public void AProfileIsDumpedAndLoadedBackWhenThePlayerRegistersAgain()
	{
		Host.LoadLevel(2);
		Host.Frame();
		PlayerProfile profile = Globals._players[1]._profile;
		Assert.Equal(0f, profile.GetStat(Stats.jumps));
		profile.SetStat(Stats.jumps, 12);
		profile.SetStat(Stats.level, 3);
		profile.SeeTooltip(1);
		profile._playedTutorial.SetValueBool(true);

		// Dumping writes player1.xml under Gamedata. Clearing the players and resetting the
		// colours lets RegisterPlayer build player 1 again, and its profile is then read back from
		// that file.
		Globals.DumpAllProfiles();
		Assert.True(File.Exists(Path.Combine(DataPath, "Gamedata", "player1.xml")));
		Globals._players.Clear();
		Globals.ResetColors();
		Globals.RegisterPlayer(1);

		profile = Globals._players[1]._profile;
		Assert.Equal(12f, profile.GetStat(Stats.jumps));
		Assert.Equal(3, profile.CurrentLevel);
		Assert.True(profile.HasSeenTooltip(1));
		// Only the tooltip marked as seen comes back seen. Tooltip 0 stays unseen.
		Assert.False(profile.HasSeenTooltip(0));
		Assert.True(profile._playedTutorial.GetValueBool());
	}

	[Fact]
	public void TheSampleInputJoinsTwoPlayersAndStartsTheTutorialLevelWhereTheyMove()
	{
		// Main returns 0 after running the inputs listed in start.txt.
		Assert.Equal(0, Program.Main(new[] { Path.Combine(AppContext.BaseDirectory, "start.txt") }));

		Assert.True(Globals._game._isLevel);
		Assert.True(Globals._game._isTutorial);
		Assert.Equal(new[] { 1, 2 }, Globals._players.Keys.OrderBy(k => k));
		foreach (Player player in Globals._players.Values)
		{
			Assert.False(player._gameInfo._isDead);
			Assert.Equal(PlayerKillableControls.PlayerStatus.ALIVE, player._controls.playerStatus);
		}
		// Player 1 ran right from its spawner at x = -4, player 2 left from x = -2; both stand on
		// the floor, whose top is y = 0, and player 1 has jumped and come back down.
		Assert.True(Globals._players[1]._mover.transform.position.x > 0);
		Assert.True(Globals._players[2]._mover.transform.position.x < -10);
		foreach (Player player in Globals._players.Values)
			Assert.InRange(player._mover.transform.position.y, -0.05f, 0.05f);
		Assert.True(Globals._players[1]._profile.GetStat(Stats.pgjumps) >= 1);
		// No errors were logged at any point during the run.
		Assert.Equal(0, Host.errors);
	}
}
