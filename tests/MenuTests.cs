/*
 * Drives the game's menus and profile rules through a shared test host, then checks the screen
 * text, named settings and stats that result. Each test loads a scene, advances frames, and feeds
 * controller input by name, such as "1LStickY" or "2A", with Press. The first half steps through
 * the join menu, options, stats, credits, quit, experience payout and the level-up screen. The
 * second half calls Globals and PlayerProfile directly for team sums, colours, level caps, rank
 * limits and clamped settings.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus after the join menu, experience and levels, and the level-up screen; then the rules
/// they rest on: stat sums and ratios, colours, levels, ranks and settings.
/// </summary>
public class MenuTests : GameTest
{
	static PlayerProfile Profile(int player)
	{
		// Reads the profile from the registered player table, so the player must already be
		// registered.
		return Globals._players[player]._profile;
	}

	// The title, then the join menu with player 1 dominant.
	static void OpenJoinMenu()
	{
		// Scene 0 is given 40 frames to reach the title, and then player 1's Start opens the join
		// menu with that player in control.
		Host.LoadLevel(0);
		Frames(40);
		Press("1Start");
	}

	[Fact]
	public void TheStickMovesTheHighlightRoundTheMenuAndTheOptionsChangeTheSettingsAndShowThem()
	{
		OpenJoinMenu();
		// A -1 on the Y axis moves the highlight from "Start the game" to Quit, and two +1 moves
		// then land on the options entry.
		Press("1LStickY", -1);
		Assert.True(OnScreen("> Quit <"));
		Press("1LStickY", 1);
		Press("1LStickY", 1);
		Press("1A");
		Assert.True(OnScreen("> Sound effects <") && OnScreen("0.5"));

		// Holding the stick right for 20 frames keeps raising the volume from 0.5. The 2 frames
		// after release let the menu apply the value and redraw it.
		Host.SetInput("1LStickX", 1);
		Frames(20);
		Host.SetInput("1LStickX", 0);
		Frames(2);
		float volume = Globals._namedVariables["sfxVolume"].GetValueFloat();
		Assert.InRange(volume, 0.7f, 0.9f);
		// The stored setting and the audio listener's volume must match exactly, so the menu
		// writes the same float to both.
		Assert.Equal(volume, AudioListener.volume);
		Assert.True(OnScreen(volume.ToString()));
		Press("1LStickY", -1);
		// A on the Rumble row flips the boolean, and the row shows it as "False".
		Press("1A");
		Assert.False(Globals._namedVariables["rumbleEnabled"].GetValueBool());
		Assert.True(OnScreen("False") && OnScreen("> Rumble <"));

		// B leaves the options and returns the highlight to "Start the game".
		Press("1B");
		Assert.True(OnScreen("> Start the game <"));
	}

	[Fact]
	public void TheStatsScreenListsTheDominantPlayersStatsAndTheCreditsFadeThroughTheirSlidesBack()
	{
		OpenJoinMenu();
		Globals.SetStats(Stats.jumps, 12, 1);
		// Ratio stats are stored as fractions, so 0.25 must appear as "25%" on the stats screen.
		Globals.SetStats(Stats.blocksshotpercentage, 0.25f, 1);
		Press("1LStickY", 1);
		Press("1LStickY", 1);
		Press("1A");
		Assert.True(OnScreen("jumps") && OnScreen("12") && OnScreen("25%"));

		Press("1B");
		for (int i = 0; i < 3; i++)
			Press("1LStickY", 1);
		Press("1A");
		Assert.True(OnScreen("Made by the team"));
		// Each credits slide stays up for about 120 frames, and after the last slide the main menu
		// comes back by itself.
		Frames(120);
		Assert.True(OnScreen("Thanks for playing"));
		Frames(120);
		Assert.True(OnScreen("> Start the game <"));
	}

	[Fact]
	public void QuitSavesEveryProfileAndEndsTheGame()
	{
		OpenJoinMenu();
		// Player 2 joins with A, so Quit has a second profile to write. The test then checks for
		// that profile's file.
		Press("2A");
		Press("1LStickY", -1);
		Press("1A");
		Assert.True(Host.quit);
		// Host.quit is cleared so the flag does not carry into later tests.
		Host.quit = false;
		Assert.True(File.Exists(Path.Combine(Globals._gamedataPath, "player2.xml")));
	}

	[Fact]
	public void ExperienceFliesToItsPlayerThenLevelsThemUpAsOftenAsItAllowsAndTheBarShowsTheRest()
	{
		Host.LoadLevel(2);
		Frames(60);
		Player player = Globals._players[1];
		PlayerHitPoints hitPoints = player._gameObject.GetComponent<PlayerHitPoints>();
		// A 30-point hit first leaves health below full, so the later check shows that levelling
		// up refills it.
		player._controls.MonsterAttack(30, Vector3.zero, null);
		Texture bar = player._gameObject.GetComponentInChildren<XPBar>().guiTexture.texture;
		// Texts made on ten frames in a row each rise for a second, then fly for half a second
		// before they pay.
		for (int i = 0; i < 10; i++)
		{
			Globals._game.CreateFlyingText<ExperienceText>("ExperienceText", player._mover.transform.position, new List<GameObject> { player._mover.gameObject }, "30", 1);
			Host.Frame();
		}
		// Texts made on frames 0 to 9 pay at about frames 90 to 99. At 85 frames none has paid
		// yet, and 45 more frames take all of them past their payout.
		Frames(75);
		Assert.Equal(0f, Globals.GetStats(Stats.pgexpearned, 1));
		Frames(45);

		// Ten texts of 30 pay 300 XP. That is enough for two levels at once, each adding a skill
		// point, and maximum health rises to 120 and is refilled.
		Assert.Equal(300f, Globals.GetStats(Stats.pgexpearned, 1));
		Assert.Equal(2f, player._profile.GetStat(Stats.level));
		Assert.Equal(2, player._profile._unusedSkillPoints.GetValueInt());
		Assert.Equal(120, hitPoints.GetFullHealth());
		Assert.Equal(120, hitPoints.GetHealth());
		Assert.True(OnScreen("Level up: 3"));
		Assert.Contains(Host.Objects(), go => go.name == "LevelUpEffect(Clone)");
		// The XP bar gets a new texture, not an edited one, so the old reference differs.
		Assert.NotSame(bar, player._gameObject.GetComponentInChildren<XPBar>().guiTexture.texture);
	}

	[Fact]
	public void OnTheLevelUpScreenAPlayerBuysOnlyTheNextRankOfARowAndBUndoesIt()
	{
		Host.LoadLevel(1);
		Frames(60);
		Globals._game.Win();
		Frames(150);
		// Winning the level, waiting 150 frames and pressing A opens the level-up screen with one
		// skill point to spend.
		Press("1A");
		Assert.True(OnScreen("Skill points: 1"));
		NamedVariable melee = Profile(1)._namedVariables["meleeRank"];

		Press("1LStickX", 1);
		// The second rank of the melee row can't be bought before the first, so the rank stays at
		// 0 and the point is kept.
		Press("1A");
		Assert.Equal(0, melee.GetValueInt());
		Press("1LStickX", -1);
		Press("1A");
		Assert.Equal(1, melee.GetValueInt());
		Assert.Equal(1f, Profile(1).GetStat(Stats.comboability));
		Assert.True(OnScreen("Skill points: 0"));

		// B refunds the purchase, putting the rank back to 0 and the point back to 1.
		Press("1B");
		Assert.Equal(0, melee.GetValueInt());
		Assert.True(OnScreen("Skill points: 1"));
		Press("1LStickY", 1);
		Press("1A");
		Assert.Equal(1, Profile(1)._namedVariables["rangedRank"].GetValueInt());
	}

	[Fact]
	public void AtTheTopLevelTheXPBarIsFullAndOnTheLevelUpScreenTheCursorKeepsWithinEachRow()
	{
		Host.LoadLevel(1);
		Frames(60);
		// 100000 total XP is past every level, so CheckLevel sets the last level and the bar has
		// no black pixels left.
		Profile(1).SetStat(Stats.totalexp, 100000);
		Profile(1).CheckLevel();
		Frames(2);
		Texture2D bar = (Texture2D)Globals._players[1]._gameObject.GetComponentInChildren<XPBar>().guiTexture.texture;
		Assert.DoesNotContain(Color.black, bar.GetPixels(0));
		Globals._game.Win();
		Frames(150);
		Press("1A");
		Assert.True(OnScreen("Level 10") && OnScreen("XP to next level: 0"));

		// The ranged row's last rank is past the melee row's; the build row is shorter.
		Press("1LStickY", 1);
		// Nine moves right on the ranged row end on its last rank. Moving down to the build row
		// then clamps the cursor to that shorter row's end without logging an error.
		for (int i = 0; i < 9; i++)
			Press("1LStickX", 1);
		Assert.True(OnScreen("threerateability"));
		Press("1LStickY", 1);
		Assert.True(OnScreen("fireturretability"));
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	public void TeamStatsSumThePlayersOnceHowEverOftenTheyAreCountedAndRatiosDivideHitsByTries()
	{
		Host.LoadLevel(2);
		Frames(2);
		foreach (int player in new[] { 1, 2 })
		{
			// Player 1 lands 1 of 4 quick melees and player 2 lands 3 of 4.
			Globals.SetStats(Stats.pgqmelees, 4, player);
			Globals.SetStats(Stats.pgqmeleehit, player * 2 - 1, player);
			Globals.SetStats(Stats.pgtowerenemiesdazed, 1, player);
		}
		Globals.CalculateTeamStats();
		// Running the team sum twice still gives 8 melees, not 16, so each run recomputes the
		// totals rather than adding to them.
		Globals.CalculateTeamStats();
		Assert.Equal(8f, Globals.GetStats(Stats.teamqmelees, 2));
		// The team ratio is 4 hits out of 8 tries, which is 0.5, and every player index reads the
		// same team value.
		Assert.Equal(0.5f, Globals.GetStats(Stats.teamqmeleehitprct, 1));
		Assert.Equal(2f, Globals.GetStats(Stats.teamtowerenemiesdazed, 1));

		Globals.CalculatePerGameStats();
		Assert.Equal(0.25f, Globals.GetStats(Stats.pgqmeleehitprct, 1));
		Assert.Equal(0.75f, Globals.GetStats(Stats.qmeleehitprct, 2));
		// With no projectiles thrown, the ratio is 0 rather than the result of dividing by zero.
		Assert.Equal(0f, Globals.GetStats(Stats.pgprojectilehitprct, 1));
	}

	[Fact]
	public void EachPlayerGetsAFreeColourSwitchingTakesTheNextAndLeavingGivesItBack()
	{
		Host.LoadLevel(0);
		Host.Frame();
		Globals.RegisterPlayer(1);
		Globals.RegisterPlayer(2);
		Color one = Globals._players[1]._color, two = Globals._players[2]._color;
		Assert.NotEqual(one, two);
		// Switching gives player 1 a colour that neither player held before.
		Globals.SwitchColor(1);
		Assert.NotEqual(one, Globals._players[1]._color);
		Assert.NotEqual(two, Globals._players[1]._color);
		Globals.UnregisterPlayer(2);
		// Player 2's released colour goes back to the pool, yet the new player 3 gets a different
		// one. Five more switches by player 1 then land on that released colour.
		Globals.RegisterPlayer(3);
		Assert.NotEqual(two, Globals._players[3]._color);
		for (int i = 0; i < 5; i++)
			Globals.SwitchColor(1);
		Assert.Equal(two, Globals._players[1]._color);
	}

	[Fact]
	public void LevelsStopAtTheLastAndRanksAtTheTopOfTheirRow()
	{
		Host.LoadLevel(0);
		Host.Frame();
		Globals.RegisterPlayer(1);
		PlayerProfile profile = Profile(1);
		profile.SetStat(Stats.totalexp, 260);
		profile.CheckLevel();
		Assert.Equal(2f, profile.GetStat(Stats.level));
		// 260 total XP gives level 2, and 190 more (450 in all) is needed for the next level.
		Assert.Equal(190, profile.GetXPToNextLevel());
		profile.SetStat(Stats.totalexp, 100000);
		profile.CheckLevel();
		Assert.Equal(PlayerProfile._levelDefinitions.Count - 1, (int)profile.GetStat(Stats.level));
		// At the last level, one skill point has been granted for each level gained.
		Assert.Equal(PlayerProfile._levelDefinitions.Count - 1, profile._unusedSkillPoints.GetValueInt());

		int top = PlayerProfile._buildMeterDefinitions.GetValueMeterTickList().Count - 1;
		for (int i = 0; i < top; i++)
			Assert.NotEqual("", profile.BuyRank("buildRank", "buildMeter"));
		// Once the build row's top tick is reached, BuyRank returns an empty string and the rank
		// stays at the top.
		Assert.Equal("", profile.BuyRank("buildRank", "buildMeter"));
		Assert.Equal(top, profile._namedVariables["buildRank"].GetValueInt());
	}

	[Fact]
	public void SettingsAreClampedToTheirRangeAndReadFromText()
	{
		NamedVariable volume = new NamedVariableFloat("volume", new Dictionary<string, NamedVariable>(), 0.5f, 0, 1);
		// 0.5 + 0.75 is clamped to the maximum of 1, and the text "-2" is clamped to the minimum
		// of 0.
		volume.IncValueFloat(0.75f);
		Assert.Equal(1f, volume.GetValueFloat());
		volume.SetValueFromString("-2");
		Assert.Equal(0f, volume.GetValueFloat());
		NamedVariable rank = new NamedVariableInt("rank", new Dictionary<string, NamedVariable>(), 0, 0, 7);
		// Integer settings clamp the same way: 9 becomes 7, and 7 - 10 becomes 0.
		rank.SetValueFromString("9");
		Assert.Equal(7, rank.GetValueInt());
		rank.IncValueInt(-10);
		Assert.Equal(0, rank.GetValueInt());
		NamedVariable rumble = new NamedVariableBool("rumble", new Dictionary<string, NamedVariable>(), true);
		rumble.Toggle();
		Assert.False(rumble.GetValueBool());
		// A toggled boolean is written out as "False", which is the text the options menu shows.
		Assert.Equal("False", rumble.GetValueString());
	}
}
