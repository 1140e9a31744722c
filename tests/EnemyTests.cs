/*
 * Tests for enemy behaviour on level 2: how peons choose goals, climb, attack and die, and the
 * exploding peon, cannon enemy, turret peon, gyrocopter and giant machine. Most tests clear the
 * timeline and mark the tours as seen, so only the enemies a test spawns itself are active and no
 * tour pauses the game. The tests spawn prefabs at fixed coordinates relative to the level's fixed
 * pieces: the loose block at x = 12.1, the peon targets and the player spawners. They then run
 * frames and check health, state fields, global stats and the objects present.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The enemies in the level: peons, exploding peons, cannon enemies, turret peons, gyrocopters and
/// the giant machine.
/// </summary>
public class EnemyTests : GameTest
{
	/// <summary>
	/// Instantiates the prefab at (x, y, 0) with no rotation and returns its component of type T,
	/// or null if the prefab has none.
	/// </summary>
	static T Spawn<T>(GameObject prefab, float x, float y) where T : Component
	{
		return ((GameObject)Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity)).GetComponent<T>();
	}

	// The level, without its timeline unless asked, so each test meets only the enemies it spawns,
	// and with every first-sight tour already seen.
	static void LoadLevel(bool withTimeline = false)
	{
		Host.LoadLevel(2);
		if (!withTimeline)
			Globals._game._timeline.Events.Clear();
		Frames(2);
		SeeTours();
		Frames(58);
	}

	/// <summary>
	/// Reads current health through the HitPoints component. It throws if the object has been
	/// destroyed, so callers check for null first where that can happen.
	/// </summary>
	static int Health(Component c)
	{
		return c.GetComponent<HitPoints>().GetHealth();
	}

	[Fact]
	public void PeonsHeadForTheFartherGoalStackOnEachOtherAttackWhatIsAheadAndTurnAtASpawner()
	{
		LoadLevel();
		// Two peons walk left into the loose block at x = 12.1: the front one attacks it, the
		// other climbs onto it.
		Peon front = Spawn<Peon>(Scenes._peonPrefab, 14, 0), back = Spawn<Peon>(Scenes._peonPrefab, 16, 0);
		Block block = Globals._game.Director._blocks.First(b => Mathf.Abs(b.transform.position.x - 12.1f) < 0.1f);
		Frames(2);
		// Two frames after spawning, the front peon has chosen the left target, which is the
		// farther of the two from x = 14.
		Assert.Equal("Left peon target", front._optimalGoal.name);
		bool climbed = false;
		// Climbing happens only for a moment, so height is sampled after every frame. Above 1.5
		// the back peon is on top of the block.
		for (int i = 0; i < 300; i++, climbed |= back.transform.position.y > 1.5f)
			Host.Frame();
		Assert.True(climbed);
		// The block may already be destroyed, which also counts as having been attacked.
		Assert.True(block == null || Health(block) < 100);

		// One next to player 2 attacks them.
		Peon attacker = Spawn<Peon>(Scenes._peonPrefab, 0.5f, 0);
		Frames(120);
		Assert.True(Globals._players[2]._controls.GetHitPoints() < 100);
		// The attacker is removed at once so it cannot go on hitting player 2 during the next part
		// of the test.
		Object.DestroyImmediate(attacker.gameObject);

		// One sent right turns back at the enemy spawner ahead of it.
		Peon turning = Spawn<Peon>(Scenes._peonPrefab, 16.5f, 0);
		Frames(2);
		// The peon is forced toward the right target, and its goal must flip back to the left one
		// when it meets the spawner.
		turning._optimalGoal = turning._currentGoal = GameObject.Find("Right peon target");
		Frames(120);
		Assert.Equal("Left peon target", turning._optimalGoal.name);
		Assert.True(turning.transform.position.x < 16);
	}

	[Fact]
	public void APeonsClubReachesABlockInItsWayWhileTheHitDealsDamage()
	{
		Host.LoadLevel(1);
		Globals._game._timeline.Events.Clear();
		Frames(2);
		// On level 1, a block at x = 8 stands between the peon and its goal, so the peon's club
		// has to reach and damage it.
		Block block = Spawn<Block>(Scenes._blockPrefab, 8, 0.5f);
		Spawn<Peon>(Scenes._peonPrefab, 10, 0);
		Frames(240);
		Assert.True(Health(block) < 100);
	}

	[Fact]
	public void APeonLandingOnAPlayerBouncesOffAndAFastThrownBlockKnocksAPeonIntoABlock()
	{
		LoadLevel();
		// Dropped from y = 3 onto player 2, the peon hurts player 2 and is hurt itself by the
		// landing.
		Peon bouncer = Spawn<Peon>(Scenes._peonPrefab, -2, 3);
		Frames(90);
		Assert.True(Globals._players[2]._controls.GetHitPoints() < 100);
		Assert.True(Health(bouncer) < bouncer.GetComponent<HitPoints>().GetFullHealth());
		Object.DestroyImmediate(bouncer.gameObject);

		Peon struck = Spawn<Peon>(Scenes._peonPrefab, -12, 0);
		Block thrown = Spawn<Block>(Scenes._blockPrefab, -14, 1.2f);
		Frames(2);
		// A block thrown at 12 units a second knocks the peon into it. Both are destroyed, and a
		// new block appears within 2 units of x = -12.
		thrown.rigidbody.velocity = new Vector3(12, 0, 0);
		Frames(30);
		Assert.True(struck == null);
		Assert.True(thrown == null);
		Assert.Contains(Globals._game.Director._blocks, b => b && Mathf.Abs(b.transform.position.x + 12) < 2);
	}

	[Fact]
	public void AnEnemyIsDazedAtZeroRecoversAndAFurtherHitKillsItSharingExperienceAndDroppingABlock()
	{
		LoadLevel();
		Peon peon = Spawn<Peon>(Scenes._peonPrefab, -8, 4);
		Frames(2);
		GameObject one = Globals._players[1]._mover.gameObject, two = Globals._players[2]._mover.gameObject;
		// These hits total 40, the peon's full health, so it is dazed instead of killed. The hit
		// from player 2 also counts toward player 2's stat for dazing peons.
		peon.TakeDamageFromPlayer(30, one, false, false, null);
		peon.TakeDamageFromPlayer(10, two, false, false, null);
		Assert.True(peon.IsDazed);
		Assert.Equal(Hookshotable.CanBeHitBy.UPGRADED_GRAB_ENEMIES, peon.GetComponent<Hookshotable>().myCanBeHitBy);
		Assert.Equal(1f, Globals.GetStats(Stats.pgplayerpeonsdazed, 2));
		Frames(180);
		// Each share is the damage dealt over full health of the experience awarded, at most all
		// of it.
		Assert.Equal(75f, Globals.GetStats(Stats.pgexpearned, 1));
		Assert.Equal(25f, Globals.GetStats(Stats.pgexpearned, 2));
		Assert.False(peon.IsDazed);
		// After recovering from the daze, the peon has 10 health.
		Assert.Equal(10, Health(peon));

		peon.TakeDamageFromPlayer(10, one, false, false, null);
		Assert.True(peon.IsDazed);
		int blocks = Globals._game.Director._blocks.Count;
		// The same hit with its first flag set to true finishes the dazed peon. It is removed from
		// the director, leaves a death effect, and adds one block to the director's list.
		peon.TakeDamageFromPlayer(10, one, true, false, null);
		Frames(2);
		Assert.True(peon == null);
		Assert.DoesNotContain(peon, Globals._game.Director._enemies);
		Assert.Contains(Host.Objects(), go => go.name == "Peon death(Clone)");
		Assert.Equal(1f, Globals.GetStats(Stats.pgpeonskilled, 1));
		Assert.Equal(blocks + 1, Globals._game.Director._blocks.Count);
	}

	[Fact]
	public void AnExplodingPeonBlowsUpWhenItAttacksHurtingPlayersEnemiesAndBlocksAround()
	{
		LoadLevel();
		// The neighbour, the block and player 2 all stand within the bomber's blast. Each may be
		// destroyed, which also counts as hurt.
		Peon neighbour = Spawn<Peon>(Scenes._peonPrefab, 2.2f, 0);
		Block block = Spawn<Block>(Scenes._blockPrefab, 1.1f, 0.5f);
		ExplodingPeon bomber = Spawn<ExplodingPeon>(Scenes._explodingPeonPrefab, 0.5f, 0);
		Frames(120);
		Assert.True(bomber == null);
		// Exactly one explosion object shows the bomber blew up only once.
		Assert.Single(Host.Objects(), go => go.name == "Peon explosion(Clone)");
		Assert.True(Globals._players[2]._controls.GetHitPoints() < 100);
		Assert.True(!neighbour || Health(neighbour) < 40);
		Assert.True(!block || Health(block) < 100);
	}

	[Fact]
	public void TheCannonEnemyFiresAheadAndBacksAwayFromAPlayerAndTheTurretPeonWalksFiringTheWayItFaces()
	{
		LoadLevel();
		Block block = Globals._game.Director._blocks.First(b => Mathf.Abs(b.transform.position.x - 12.1f) < 0.1f);
		CannonEnemy cannon = Spawn<CannonEnemy>(Scenes._cannonEnemyPrefab, 20, 1);
		Frames(400);
		// After 400 frames the cannon enemy moves left (-1) and targets the loose block ahead of
		// it.
		Assert.Equal(-1f, cannon.MoveDirection);
		Assert.Same(block.gameObject, cannon._turret.Target);
		Assert.True(Health(block) < 100);
		// Moving player 1 to x = 17, next to the cannon, makes it switch to RETREATING within 10
		// frames.
		MoveTo(Globals._players[1]._mover, 17, 0.1f);
		Frames(10);
		Assert.Equal(CannonEnemy.State.RETREATING, cannon._myState);
		Object.DestroyImmediate(cannon.gameObject);

		// The turret peon walks left from the spawner side and shells the block ahead of it.
		MoveTo(Globals._players[1]._mover, -4, 0.1f);
		TurretPeon walker = Spawn<TurretPeon>(Scenes._turretPeonPrefab, 17, 0);
		Frames(120);
		Assert.True(walker.transform.position.x < 15.5f, walker.transform.position.ToString());
		Assert.Same(block.gameObject, walker.GetComponentInChildren<Turret>().Target);
		bool fired = false;
		// Whether any enemy cannon ball existed is checked after each frame, because a ball may
		// not last until the end.
		for (int i = 0; i < 300; i++, fired |= Host.Objects().Any(go => go.name == "Enemy cannon ball(Clone)"))
			Host.Frame();
		Assert.True(fired);
		// Killing the turret peon through HitPoints dazes it instead of removing it.
		walker.GetComponent<HitPoints>().Kill();
		Assert.True(walker.IsDazed);
	}

	[Fact]
	public void AGyrocopterHoldsItsLaneTurnsAtItsBoundsBombsTheNearestPlayerAndCanBeDazedAndHooked()
	{
		LoadLevel();
		Gyrocopter dazed = Spawn<Gyrocopter>(Scenes._gyrocopterPrefab, 10, 10);
		Frames(2);
		// 100 damage dazes the gyrocopter. A dazed gyrocopter can be hit by every hookshot, and
		// the daze counts toward player 1's stat for dazing flying enemies.
		dazed.TakeDamageFromPlayer(100, Globals._players[1]._mover.gameObject, false, false, null);
		Assert.True(dazed.IsDazed);
		Assert.Equal(Hookshotable.CanBeHitBy.ALL_HOOKSHOTS, dazed.GetComponent<Hookshotable>().myCanBeHitBy);
		Assert.Equal(1f, Globals.GetStats(Stats.pgflyemysdazed, 1));
		dazed.TakeDamageFromPlayer(100, Globals._players[1]._mover.gameObject, true, false, null);
		Frames(2);
		Assert.True(dazed == null);
		Assert.Equal(1f, Globals.GetStats(Stats.pgflyemyskilled, 1));

		Gyrocopter gyro = Spawn<Gyrocopter>(Scenes._gyrocopterPrefab, 10, 10);
		bool bombed = false;
		// The loop watches whether any player has fallen below 100 health, meaning a bomb has
		// landed at some point in the 600 frames.
		for (int i = 0; i < 600; i++, bombed |= Globals._players.Values.Any(p => p._controls.GetHitPoints() < 100))
			Host.Frame();
		Assert.True(bombed);
		// The one gyrocopter takes the highest of the three lanes, four above the players.
		Assert.Equal(8f, gyro.YAirspace, 2);
		Assert.Equal(8f, gyro.transform.position.y, 1);
		float x = gyro.transform.position.x;
		Frames(600);
		// Over 600 more frames the gyrocopter stays between x = -24 and 24 but does not stand
		// still.
		Assert.True(gyro.transform.position.x > -24 && gyro.transform.position.x < 24);
		Assert.NotEqual(x, gyro.transform.position.x);
	}

	[Fact]
	public void TheGiantMachineWalksUntilATallTowerStopsItThenDynamitedGearsOpenItsHatchAndItsHeartDrops()
	{
		LoadLevel(true);
		GoblinWalkerAnimations machine = Find<GoblinWalkerAnimations>();
		Assert.Contains(Host.Objects(), go => go.GetComponent<BarrierRock>());
		// Five blocks stacked at x = 0, each with 40 frames to settle, make a tower tall enough to
		// stop the machine.
		for (int i = 0; i < 5; i++)
		{
			Spawn<Block>(Scenes._blockPrefab, 0, 2 + 1.2f * i);
			Frames(40);
		}
		float start = machine.transform.position.x;
		// The loop is bounded at 1800 frames, so a machine that never stops fails the assertion
		// instead of hanging the test.
		for (int i = 0; i < 1800 && Globals._game._currentPhaseNumber < 2; i++)
			Host.Frame();
		Assert.Equal(2, Globals._game._currentPhaseNumber);
		Assert.True(machine.GetComponentInChildren<GiantMachineLegTrigger>().HasHitBigTower);
		// From its start the machine walks between 3.9 and 6.1 units before the tower stops it,
		// and it then stays still for 240 frames.
		Assert.InRange(machine.transform.position.x - start, 3.9f, 6.1f);
		float stopped = machine.transform.position.x;
		Frames(240);
		Assert.Equal(stopped, machine.transform.position.x);

		// The rocks falling behind the machine set a player on fire.
		Mover two = Globals._players[2]._mover;
		// Player 2 is placed 9.5 units behind the machine, where the falling rocks land.
		MoveTo(two, machine.transform.position.x - 9.5f, 0.1f);
		Frames(30);
		Assert.NotNull(two.GetComponent<FireDamage>());

		// Two sticks of dynamite break each gear.
		Assert.True(machine._gearLeftObject.active && machine._gearRightObject.active);
		Transform heart = machine.GetComponentInChildren<MachineHeart>().transform;
		float heartHeight = heart.position.y;
		// The blocks of the wall at x = -6.6 are counted before the gears break, so a shrinking
		// count shows the heart's fall hit the wall.
		int wall = Globals._game.Director._blocks.Count(b => Mathf.Abs(b.transform.position.x + 6.6f) < 0.1f);
		foreach (GameObject gear in new[] { machine._gearLeftObject, machine._gearRightObject })
			for (int i = 0; i < 2; i++)
			{
				// The bow's ammo prefab, placed one unit left of the gear, serves as the dynamite.
				// Each stick gets 20 frames.
				Object.Instantiate(Find<Bow>()._ammoPrefab, gear.transform.position + Vector3.left, Quaternion.identity);
				Frames(20);
			}
		Assert.False(machine._gearLeftObject.active || machine._gearRightObject.active);
		Frames(240);
		Assert.True(heart.position.y < heartHeight - 3);
		// Destroyed blocks compare equal to null, so the b && check skips them while counting.
		Assert.True(Globals._game.Director._blocks.Count(b => b && Mathf.Abs(b.transform.position.x + 6.6f) < 0.1f) < wall);
		Assert.True(OnScreen("Time to escape"));
	}

	[Fact]
	public void AGoalIsReplacedOnlyNearItTheFartherOrCloserTargetIsChosenAndANewGoalFlipsSides()
	{
		LoadLevel();
		AIDirector director = Globals._game.Director;
		Peon peon = Spawn<Peon>(Scenes._peonPrefab, 10, 0);
		Frames(2);
		peon._optimalGoal = null;
		// AssignFartherGoal returns true when it sets a goal. At x = 10 the farther target is the
		// left one, and a second call changes nothing, so it returns false.
		Assert.True(director.AssignFartherGoal(peon));
		Assert.Equal("Left peon target", peon._optimalGoal.name);
		Assert.False(director.AssignFartherGoal(peon));
		// Away from its current goal, the peon is given no new goal.
		Assert.False(director.AssignNewGoal(peon));

		peon.transform.position = new Vector3(-20, 0, 0);
		// At x = -20 the closer target is the left one and the farther is the right one.
		Assert.True(director.AssignCloserGoal(peon));
		Assert.Equal("Left peon target", peon._optimalGoal.name);
		Assert.True(director.AssignFartherGoal(peon));
		Assert.Equal("Right peon target", peon._optimalGoal.name);
		peon.transform.position = new Vector3(20, 0, 0);
		// Placed at x = 20, near its right-hand goal, the peon receives a new goal on the other
		// side.
		Assert.True(director.AssignNewGoal(peon));
		Assert.Equal("Left peon target", peon._currentGoal.name);
	}

	[Fact]
	public void APeonIsClimbedOnlyWhenStillAndFacingTheClimbersWayAndNothingMovesIntoABlockOrAClimbedPeon()
	{
		LoadLevel();
		Peon below = Spawn<Peon>(Scenes._peonPrefab, 10, 0), climber = Spawn<Peon>(Scenes._peonPrefab, 14, 0);
		Peon facingRight = Spawn<Peon>(Scenes._peonPrefab, -14, 0);
		Frames(2);
		PeonTrigger trigger = below.GetComponentInChildren<PeonTrigger>();
		// A still, unclimbed peon can be teleported into and lets its turret move.
		Assert.True(trigger.SafeToTeleportInto && trigger.TurretCanMove);
		below._myState = Peon.State.MOVING;
		// A moving peon cannot be climbed, and neither can it be climbed by the peon at x = -14,
		// which faces the other way.
		Assert.False(trigger.BeingClimbed(climber));
		below._myState = Peon.State.IDLE;
		Assert.False(trigger.BeingClimbed(facingRight));
		Assert.True(trigger.BeingClimbed(climber));
		// Being climbed makes the peon crouch, counts one climber and stops its turret moving.
		// DoneClimbing undoes the count.
		Assert.True(below.IsCrouching);
		Assert.Equal(1, below.NumThingsClimbingMe);
		Assert.False(trigger.TurretCanMove);
		trigger.DoneClimbing(climber);
		Assert.Equal(0, below.NumThingsClimbingMe);
		Assert.False(trigger.IsBeingClimbed);

		// A block placed over the peon makes it unsafe to teleport into.
		Spawn<Block>(Scenes._blockPrefab, 10, 1);
		Frames(2);
		Assert.False(trigger.SafeToTeleportInto);
	}

	[Fact]
	public void ADropIsPickedByItsWeightsAndNothingDropsWhenTheyFallShort()
	{
		LoadLevel();
		Peon peon = Spawn<Peon>(Scenes._peonPrefab, -8, 4);
		Frames(2);
		int[] kinds = new int[3];
		for (int i = 0; i < 200; i++)
		{
			GameObject drop = peon.KillEnemyAndCreateBlock();
			// A drop with a Turret child counts as kind 2, with a Generator child as kind 1, and
			// otherwise as a plain block (kind 0).
			kinds[drop.GetComponentInChildren<Turret>() ? 2 : drop.GetComponentInChildren<Generator>() ? 1 : 0]++;
			Object.DestroyImmediate(drop);
		}
		// Over 200 kills the ranges allow for chance around 140, 30 and 30 drops.
		Assert.InRange(kinds[0], 120, 160);
		Assert.InRange(kinds[1], 15, 45);
		Assert.InRange(kinds[2], 15, 45);

		// Both weight sets here are expected to give no drop at all.
		peon._percentageChances = new[] { 0, 0, 0 };
		Assert.Null(peon.KillEnemyAndCreateBlock());
		peon._percentageChances = new[] { 0, 100, 0 };
		Assert.Null(peon.KillEnemyAndCreateBlock());
	}
}
