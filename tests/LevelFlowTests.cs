/*
 * Tests the level's flow: checkpoints and phases, timeline conditions and events, escaping, the
 * countdown, game over, pausing, the camera, tooltips and tours, waves and spawners. Setting the
 * game's checkpoint and phase fields switches spawners, triggers and objectives straight away. The
 * timeline records each firing in an event log, and Triggered counts those entries. Many tests
 * advance frames and then read on-screen text, so they depend on the frame and fixed-step rates
 * that Host uses.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Type = GnomadSubcondition.SubconditionType;
using Equality = GnomadSubcondition.EqualityType;

/// <summary>
/// The level's flow: checkpoints and phases, the timeline, escaping and winning, game over, pause,
/// the camera, tooltips and tours, and waves.
/// </summary>
public class LevelFlowTests : GameTest
{
	static Game Game { get { return Globals._game; } }

	/// <summary>
	/// Counts how many times the named event has fired, using the exact log line the timeline
	/// writes.
	/// </summary>
	static int Triggered(string name)
	{
		return Game._timeline.EventLog.Count(line => line == "Event [" + name + "] has triggered");
	}

	/// <summary>
	/// The mover is null while the player is dead or not yet spawned.
	/// </summary>
	static Mover Mover(int player)
	{
		return Globals._players[player]._mover;
	}

	[Fact]
	public void TheLevelStartsAtItsFirstCheckpointAndPhaseAndACheckpointNeverGoesBack()
	{
		Host.LoadLevel(2);
		Frames(2);
		Checkpoint first = Game._checkpoints[0], second = Game._checkpoints[1];
		// At the start, only the first checkpoint's spawners and the first phase's enemy spawner
		// are active, and the last phase's win trigger is off.
		Assert.True(first._playerSpawners[0].active);
		Assert.False(second._playerSpawners[0].active);
		Assert.True(Game._phases[0]._enemySpawners[0].GetComponent<EnemySpawner>()._isActive);
		Assert.False(Game._phases[2]._winTrigger.active);
		Assert.True(OnScreen("Build a tower in the zone"));

		// Setting the checkpoint to 1 swaps the active spawners and moves the phase to 1.
		Game._currentCheckpointNumber = 1;
		Assert.False(first._playerSpawners[0].active);
		Assert.True(second._playerSpawners[0].active);
		Assert.Equal(1, Game._currentPhaseNumber);
		// Setting the checkpoint to 0 afterwards is ignored, so it stays at 1.
		Game._currentCheckpointNumber = 0;
		Assert.Equal(1, Game._currentCheckpointNumber);
		// Phase 2 turns on the win trigger, turns off the earlier phase's spawner, and changes the
		// objective text.
		Game._currentPhaseNumber = 2;
		Assert.True(Game._phases[2]._winTrigger.active);
		Assert.False(Game._phases[1]._enemySpawners[0].GetComponent<EnemySpawner>()._isActive);
		Frames(2);
		Assert.True(OnScreen("Blow up its gears, then escape"));
	}

	[Fact]
	public void TheLevelOpensOnItsTurretsTourStandingBackFromItAndAGeneratorIsFirstMetLaterOnItsOwn()
	{
		// Players join in the shell, before the level's blocks are first seen.
		Host.LoadLevel(0);
		Host.Frame();
		Globals.RegisterPlayer(1);
		Globals.RegisterPlayer(2);
		Host.LoadLevel(2);
		Frames(2);
		for (int i = 0; i < 300 && !OnScreen("Turret Block"); i++)
			Host.Frame();
		// During the tour the camera stands back, behind z = -10.
		Assert.True(Camera.main.transform.position.z < -10, Camera.main.transform.position.ToString());
		Assert.True(TourShows("Turret Block"));
		// A generator spawned later starts its own Repair Block tour.
		Assert.False(PlayerProfile.HaveAllDoneAction("seenGenerator"));
		Object.Instantiate(Scenes._generatorPrefab, new Vector3(-17.6f, 3, 0), Quaternion.identity);
		Frames(2);
		Assert.True(TourShows("Repair Block"));
	}

	[Fact]
	public void TheTimelineRunsEachEventWhenItsConditionsHoldSpawningDestroyingOpeningAndClosing()
	{
		Host.LoadLevel(2);
		Frames(2);
		SeeTours();
		Frames(60);
		Assert.Contains("Initializing custom script!", Game._timeline.EventLog);
		Assert.Equal(0, Triggered("First wave"));
		Frames(150);
		Assert.Contains("Spawning 3 from leveled list Goblins!", Game._timeline.EventLog);

		// Each enemy is carried out of the spawner and struck down: three kills clear the rubble,
		// and the wave's end brings its tooltip.
		for (int i = 0; i < 300; i++)
		{
			// The loop iterates over a copy of the enemy list, because kills during the loop can
			// change the director's list.
			foreach (Enemy enemy in Game.Director._enemies.ToList())
				if (enemy.InSpawner)
					enemy.transform.position = new Vector3(8, 0, 0);
				else
					enemy.TakeDamageFromPlayer(1000, Mover(1).gameObject, true, false, null);
			Host.Frame();
		}
		Assert.Null(GameObject.Find("Rubble"));
		Assert.Equal(1, Triggered("Build a tower"));
		Assert.Equal(1, Triggered("Wave thinning"));

		// The last phase opens the exit; a player inside it closes it again, but not one who was
		// inside before it opened.
		Door door = Object.FindObjectOfType(typeof(Door)) as Door;
		// Player 2 stands inside the exit before it opens and then leaves. Only entering after it
		// opened closes the door again.
		MoveTo(Mover(2), 27.5f, 0.1f);
		Frames(30);
		MoveTo(Mover(2), 20, 0.1f);
		Game._currentPhaseNumber = 2;
		Frames(90);
		Assert.True(door.IsOpen);
		MoveTo(Mover(2), 27.5f, 0.1f);
		Frames(90);
		Assert.False(door.IsOpen);
		Game._currentCheckpointNumber = 1;
		Frames(600);
		Assert.Contains("Custom script detected a checkpoint change!", Game._timeline.EventLog);
	}

	[Fact]
	public void TheDebugKeysStepTheCheckpointOnceAndStopTheWalkInTheLastPhaseAfterATourStandingBack()
	{
		Host.LoadLevel(2);
		Frames(2);
		SeeTours();
		Frames(2);
		// One press of LeftBracket steps the checkpoint from 0 to 1, and only once.
		Hold("LeftBracket", 1, 1);
		Assert.Equal(1, Game._currentCheckpointNumber);
		for (int i = 0; i < 900 && !OnScreen("The Machine"); i++)
			Host.Frame();
		// The machine's tour holds the camera at z = -20.
		Assert.Equal(-20, Camera.main.transform.position.z, 1);
		for (int i = 0; i < 900 && Triggered("Machine walks") == 0; i++)
			Host.Frame();
		Hold("RightBracket", 1, 1);
		Frames(60);
		Assert.Equal(2, Game._currentPhaseNumber);
		Assert.Equal(1, Triggered("Machine stopped"));
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	public void ConditionsCompareAllInAGroupAnyGroupWaitDelayRepeatAndRestoreAsSaved()
	{
		Host.LoadLevel(2);
		Game._timeline.Events.Clear();
		// Both must meet every condition in its one group: phase 1 and checkpoint below 1. Either
		// has a second group that holds at phase 0, so it fires on the first frames.
		GnomadEvent both = Scenes.When(Scenes.Compare(Type.CURRENT_PHASE, Equality.EQUAL_TO, 1, null), new GnomadEvent("Both"),
			Scenes.Compare(Type.CURRENT_CHECKPOINT, Equality.LESS_THAN, 1, null));
		GnomadEvent either = Scenes.When(Scenes.Compare(Type.CURRENT_PHASE, Equality.GREATER_THAN, 1, null), new GnomadEvent("Either"));
		either.addInitialCondition();
		either.InitialConditions[1].Subconditions.Add(Scenes.Compare(Type.CURRENT_PHASE, Equality.LESS_THAN_OR_EQUAL_TO, 0, null));
		GnomadSubcondition waiting = Scenes.Compare(Type.CURRENT_PHASE, Equality.GREATER_THAN_OR_EQUAL_TO, 1, null);
		// With a minimum and maximum wait of 1 and a trigger delay of 1, Delayed fires about 2 s,
		// or ~120 frames, after phase 1. That is not by +100 frames but by +130.
		waiting._minWait = waiting._maxWait = 1;
		GnomadEvent delayed = Scenes.When(waiting, new GnomadEvent("Delayed"));
		delayed._delayUntilTriggerAction = 1;
		GnomadEvent repeated = Scenes.When(Scenes.Compare(Type.CURRENT_PHASE, Equality.EQUAL_TO, 1, null), new GnomadEvent("Repeated"));
		repeated._isRepeatable = true;
		// Repeated fires at phase 1 and then re-checks every second, so by about 132 frames it has
		// fired 3 times.
		repeated._delayUntilRepeatRecheck = 1;
		repeated.addRepeatCondition();
		repeated.RepeatConditions[0].Subconditions.Add(Scenes.Compare(Type.CURRENT_PHASE, Equality.EQUAL_TO, 1, null));
		Game._timeline.Events.AddRange(new[] { both, either, delayed, repeated });
		Frames(2);
		Assert.Equal(1, Triggered("Either"));
		Assert.Equal(0, Triggered("Both") + Triggered("Repeated"));

		Game._currentPhaseNumber = 1;
		Frames(2);
		Assert.Equal(1, Triggered("Both"));
		// The state is saved right after Both has fired, before Delayed's wait has finished.
		Game._timeline.SaveState();
		Frames(100);
		Assert.Equal(0, Triggered("Delayed"));
		Frames(30);
		Assert.Equal(1, Triggered("Delayed"));
		Assert.Equal(3, Triggered("Repeated"));

		// Restored, the waiting event waits its least time again and the others keep their state.
		Game._timeline.RestoreState();
		Frames(100);
		Assert.Equal(1, Triggered("Delayed"));
		Frames(30);
		Assert.Equal(2, Triggered("Delayed"));
		// After the restore, Both and Either have not fired again, so the two counts together are
		// still 2.
		Assert.Equal(1, Triggered("Both") + Triggered("Either") - 1);
	}

	[Fact]
	public void EscapingStartsTheCountdownAndWhenAllHaveEscapedTheWinPaysShowsTheStatsAndLevelsUpBeforeTheNextLevel()
	{
		Host.LoadLevel(1);
		Frames(60);
		Assert.True(OnScreen("Defend the tower"));
		// Moving to x = 28 puts player 1 inside the exit, which counts as escaping.
		MoveTo(Mover(1), 28, 0.5f);
		Frames(10);
		Assert.True(Globals._players[1]._gameInfo._hasWon);
		Assert.True(OnScreen("Time to escape"));
		MoveTo(Mover(2), 28, 0.5f);
		Frames(200);

		Assert.True(Game.IsGameOver());
		// The level's 100 XP and a tenth more for two escapees.
		Assert.Equal(110f, Globals.GetStats(Stats.pgexpearned, 1));
		Assert.True(Globals._players[2]._profile._playedTutorial.GetValueBool());
		Assert.True(File.Exists(Path.Combine(Globals._gamedataPath, "player2.xml")));
		Assert.True(OnScreen("Gnomes Escaped") && OnScreen("Escaping Experience Bonus"));
		Assert.NotNull(Object.FindObjectOfType(typeof(FireworksLauncher)));

		// A press brings up player 1's level-up screen. Start passes the turn to player 2, and
		// player 2's second Start moves on to the next level.
		Hold("1A", 1, 1);
		Frames(10);
		Assert.True(OnScreen("Skill points: 1") && OnScreen(Globals._players[1]._name));
		Hold("1Start", 1, 1);
		// Player 2's Start during the change-over fade does not skip their turn.
		Hold("2Start", 1, 1);
		Frames(30);
		Assert.True(OnScreen(Globals._players[2]._name));
		Hold("2Start", 1, 1);
		Frames(90);
		Assert.True(OnScreen("Build a tower in the zone"));
	}

	[Fact]
	public void TheCountdownEndsInAWinWithAnEscapeeAndInGameOverWithout()
	{
		Host.LoadLevel(1);
		Frames(60);
		// The countdown is started with 1 and player 1 has escaped, so the win is reached within
		// 70 frames. Without an escapee, the same countdown ends in Game Over instead of a win.
		Game.StartFinalCountdown(1);
		Game.WinPlayer(1);
		Frames(70);
		Assert.True(Game.IsGameOver());

		Host.LoadLevel(1);
		Frames(60);
		Game.StartFinalCountdown(1);
		Frames(130);
		Assert.True(OnScreen("Game Over"));
		Assert.False(Game.IsGameOver());
	}

	[Fact]
	public void TheLastDeathInTheCountdownBringsOneGameOverWhichEndsTheCountdown()
	{
		Host.LoadLevel(1);
		Frames(60);
		// Both players are killed during a countdown of 60, so the last death brings Game Over
		// before the countdown ends. The countdown message is then gone.
		Game.StartFinalCountdown(60);
		foreach (int player in new[] { 1, 2 })
			Globals._players[player]._controls.MonsterAttack(1000, Vector3.zero, null);
		for (int i = 0; i < 120 && !OnScreen("Game Over"); i++)
			Host.Frame();
		Frames(10);
		Assert.True(OnScreen("Game Over") && Globals._isGamePaused);
		Assert.False(OnScreen("Time to escape"));
	}

	[Fact]
	public void WhenEveryPlayerIsDeadGameOverClearsTheLevelRestoresTheTimelineAndRespawnsThePlayers()
	{
		Host.LoadLevel(1);
		// By 300 frames the first wave has fired once. After game over the level is cleared, and
		// the restored timeline fires it a second time.
		Frames(300);
		Assert.Equal(1, Triggered("First wave"));
		foreach (int player in new[] { 1, 2 })
			Globals._players[player]._controls.MonsterAttack(1000, Vector3.zero, null);
		Frames(90);
		Assert.True(OnScreen("Game Over"));
		Assert.Empty(Game.Director._enemies);
		Assert.False(Mover(1));
		Frames(400);
		// The players respawn at their spawners, at x = -4 and x = -2.
		Assert.Equal(-4, Mover(1).transform.position.x, 1);
		Assert.Equal(-2, Mover(2).transform.position.x, 1);
		Assert.Equal(2, Triggered("First wave"));
	}

	[Fact]
	public void StartPausesWithAMenuForThePausingPlayerOnlyAndResumingUnpausesAtTheEndOfTheFrame()
	{
		Host.LoadLevel(2);
		Frames(60);
		Vector3 camera = Camera.main.transform.position;
		// Player 2's Start pauses the game at once and sets timeScale to 0, and the camera stays
		// where it is.
		Hold("2Start", 1, 1);
		Assert.True(Globals._isGamePaused);
		Assert.Equal(0f, Time.timeScale);
		Frames(60);
		Assert.True(OnScreen("> Resume <"));
		Assert.Equal(camera, Camera.main.transform.position);
		// Player 1's A does nothing while player 2's menu is open.
		Hold("1A", 1, 1);
		Assert.True(Globals._isGamePaused);

		Color colour = Globals._players[2]._color;
		// Moving down to Switch colour and pressing A changes player 2's colour, and the mesh uses
		// the new texture.
		Hold("2LStickY", 1, 1);
		Hold("2A", 1, 1);
		Assert.NotEqual(colour, Globals._players[2]._color);
		Assert.Same(Globals._players[2]._texture._modelTexture, Globals._players[2]._controls._skinnedMeshRenderer.material.mainTexture);
		Assert.True(OnScreen("> Switch colour <"));
		Frames(30);
		Hold("2LStickY", -1, 1);
		// Resume is selected, and the game is unpaused by the end of the frame in which A is
		// pressed.
		Host.SetInput("2A", 1);
		Host.Frame();
		Assert.False(Globals._isGamePaused);
		Host.SetInput("2A", 0);
		Frames(2);
		Assert.False(OnScreen("Resume"));
	}

	[Fact]
	public void TheCameraPansAndZoomsOutToKeepThePlayersInViewAndArrowsCountTheEnemiesOffScreen()
	{
		Host.LoadLevel(1);
		Game._timeline.Events.Clear();
		Frames(60);
		float z = Camera.main.transform.position.z;
		MoveTo(Mover(1), -18, 0.1f);
		MoveTo(Mover(2), -14, 0.1f);
		Frames(60);
		Assert.True(Camera.main.transform.position.x < -3);
		MoveTo(Mover(2), 18, 0.1f);
		Frames(60);
		// With the players 36 units apart, the camera zooms out, but no farther than _minCameraZ,
		// and keeps both players within its width.
		Assert.InRange(Camera.main.transform.position.z, Game._minCameraZ, z - 1);
		foreach (int player in new[] { 1, 2 })
			Assert.InRange(Camera.main.WorldToScreenPoint(Mover(player).transform.position).x, 0, Camera.main.pixelWidth);

		MoveTo(Mover(1), -2, 0.1f);
		MoveTo(Mover(2), 2, 0.1f);
		Frames(60);
		foreach (float x in new[] { 26f, 27f, -27f })
			Object.Instantiate(Scenes._peonPrefab, new Vector3(x, 0, 0), Quaternion.identity);
		Frames(2);
		// Two peons off screen on the right and one on the left give the arrow counts "2" and "1".
		Assert.Equal("2", GameObject.Find("RightArrow").guiText.text);
		Assert.Equal("1", GameObject.Find("LeftArrow").guiText.text);
	}

	[Fact]
	public void TooltipsShowInTheirStagesUntilSeenAndADazedGyrocoptersFirstTourPausesThenGivesControlBack()
	{
		// Every tooltip's status is reset, and the copy is stored back under its id so the change
		// takes effect.
		foreach (int id in TooltipManager._definitions.Keys.ToList())
		{
			TooltipDefinition definition = TooltipManager._definitions[id];
			definition._displayStatus = TooltipStatus.Undisplayed;
			TooltipManager._definitions[id] = definition;
		}
		Host.LoadLevel(2);
		Game._timeline.Events.Clear();
		Frames(2);
		// Only the jump tooltip is left to show: every player has attacked and thrown.
		Globals.SetAllStats(Stats.pgqmelees, 1);
		Globals.SetAllStats(Stats.pgprojectiles, 1);
		Globals.SetStats(Stats.pgdistance, 3, 1);
		Frames(2);
		Assert.True(OnScreen("Press A to jump"));
		Frames(240);
		Assert.False(OnScreen("Press A to jump"));
		// Each new distance step shows the tooltip again. At 100 the game stays unpaused, and at
		// 200 it pauses until the tooltip hides.
		Globals.SetStats(Stats.pgdistance, 100, 1);
		Frames(2);
		Assert.True(OnScreen("Press A to jump"));
		Assert.False(Globals._isGamePaused);
		Frames(240);
		Globals.SetStats(Stats.pgdistance, 200, 1);
		Frames(2);
		Assert.True(OnScreen("Press A to jump") && Globals._isGamePaused);
		Frames(240);
		Assert.False(Globals._isGamePaused);
		// Once every player has jumped, tooltip 0 is marked as seen.
		Globals.SetAllStats(Stats.pgjumps, 1);
		Frames(2);
		Assert.True(Globals._players[1]._profile.HasSeenTooltip(0));

		Gyrocopter gyro = ((GameObject)Object.Instantiate(Scenes._gyrocopterPrefab, new Vector3(0, 10, 0), Quaternion.identity)).GetComponent<Gyrocopter>();
		Frames(2);
		gyro.TakeDamageFromPlayer(100, Mover(1).gameObject, false, false, null);
		Frames(2);
		Assert.True(TourShows("Dazed Gyrocopter"));
		Assert.True(PlayerProfile.HaveAllDoneAction("dazedGyrocopter"));
	}

	[Fact]
	public void AWaveQueuesEnemiesForTheLivingPlayersWhichTheSpawnerLetsOutOneAtATime()
	{
		Host.LoadLevel(2);
		Frames(2);
		SeeTours();
		EnemySpawner spawner = Object.FindObjectOfType(typeof(EnemySpawner)) as EnemySpawner;
		HashSet<Enemy> spawned = new HashSet<Enemy>();
		int most = 0;
		// The most enemies seen in the spawner in any one frame is recorded, to show they are let
		// out one at a time.
		for (int i = 0; i < 400; i++, most = Mathf.Max(most, Game.Director._enemies.Count(e => e.InSpawner)))
		{
			Host.Frame();
			spawned.UnionWith(Game.Director._enemies);
		}
		Assert.Contains("Spawning 3 from leveled list Goblins!", Game._timeline.EventLog);
		Assert.Equal(3, spawned.Count);
		Assert.Equal(3, spawner._enemiesSpawnedThisWave);
		Assert.Equal(1, most);
		Assert.All(spawned, e => Assert.Equal("Left peon target", e._optimalGoal.name));
	}

	[Fact]
	public void TheLeveledListPicksByPartyLevelAndTheSpawnerKeepsItsCapsAndKillsAStuckEnemy()
	{
		Host.LoadLevel(2);
		// The leveled list is read from the first event's wave before the events are cleared.
		EnemyLeveledList goblins = Game._timeline.Events[0]._waveList[0]._enemyPrefab.GetComponent<EnemyLeveledList>();
		Game._timeline.Events.Clear();
		Frames(2);
		// At party level 0 the list always gives a peon. At level 1, between 40 and 80 of 200
		// picks are exploding peons.
		Assert.All(Enumerable.Range(0, 20), i => Assert.Same(Scenes._peonPrefab, goblins.getPrefabToInstantiate(0)));
		Assert.InRange(Enumerable.Range(0, 200).Count(i => goblins.getPrefabToInstantiate(1) == Scenes._explodingPeonPrefab), 40, 80);

		EnemySpawner spawner = Object.FindObjectOfType(typeof(EnemySpawner)) as EnemySpawner;
		GnomadEvent wave = new GnomadEvent("Test wave");
		spawner.BeginNewWave(wave);
		// With a cap of 1 peon, a request for 2 leaves only one enemy in play.
		Game.Director.MAX_PEONS_IN_GAME = 1;
		spawner.SpawnInstructions(Scenes._peonPrefab, 2, wave);
		Frames(200);
		Assert.Single(Game.Director._enemies);
		Game.Director.MAX_PEONS_IN_GAME = 20;
		spawner.ClearSpawner();
		// Four gyrocopters are requested, and three are in play after 300 frames.
		spawner.SpawnInstructions(Scenes._gyrocopterPrefab, 4, wave);
		Frames(300);
		Assert.Equal(3, Game.Director._gyrocopters.Count);

		// A peon held in the spawner's box is killed after two seconds.
		spawner.ClearSpawner();
		spawner.SpawnInstructions(Scenes._peonPrefab, 1, wave);
		Frames(2);
		Enemy stuck = Game.Director._enemies.Last();
		Assert.True(stuck.InSpawner);
		// The peon is held in the spawner for 150 frames, about 2.5 s, which is past the
		// two-second limit. It is then either destroyed or at zero health.
		for (int i = 0; i < 150; i++)
		{
			stuck.transform.position = spawner.transform.position;
			Host.Frame();
		}
		Assert.True(!stuck || stuck.GetComponent<HitPoints>().GetHealth() == 0);
	}

	[Fact]
	public void PlayersJoinedFromTheSecondAndThirdControllersEachSpawnAtTheirOwnSpawner()
	{
		// Players registered from the second and third controllers, with no player 1, still join
		// the level and spawn at separate positions.
		Host.LoadLevel(0);
		Host.Frame();
		Globals.RegisterPlayer(2);
		Globals.RegisterPlayer(3);
		Host.LoadLevel(2);
		// The first sightings of the tower's generator and turret start one tour, which runs
		// before anyone spawns and then gives control back.
		Frames(2);
		Assert.True(Globals._isGamePaused);
		for (int i = 0; i < 900 && !Mover(2); i++)
			Host.Frame();
		Assert.False(Globals._isGamePaused);
		Assert.NotNull(Mover(2));
		Assert.NotNull(Mover(3));
		Assert.NotEqual(Mover(2).transform.position.x, Mover(3).transform.position.x);
	}
}
