/*
 * Runs player actions in level 2 through the controller input names that the game's scripts read,
 * then checks per-game stats, health, positions and the objects left in the scene. Spawn places
 * enemies at chosen x positions, and Stat, Shown and Drop read stats, active GUI text and blocks
 * by position. Many tests empty the timeline's event list and buy ranks through the player's
 * profile before acting, because unlocked abilities depend on those ranks. Assertions rely on
 * frame counts passing between input changes, so Hold, Press and Frames set the timing that every
 * result depends on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A player's actions in the level, driven by the controller names the scripts read: moving and
/// climbing, melee, dynamite, the hookshot, carrying, the special attack, health and revive,
/// pickups and NPCs.
/// </summary>
public class PlayerTests : GameTest
{
	static Peon Spawn(float x)
	{
		// Instantiates the enemy prefab on the floor line at (x, 0, 0) and returns its Peon
		// component for health and daze checks.
		return ((GameObject)Object.Instantiate(Scenes._peonPrefab, new Vector3(x, 0, 0), Quaternion.identity)).GetComponent<Peon>();
	}

	static float Stat(int player, Stats stat)
	{
		// Puts the player first and the stat second, the reverse of Globals.GetStats, and reads
		// that player's value for the stat.
		return Globals.GetStats(stat, player);
	}

	static void LoadLevel()
	{
		// Every test here starts in scene 2 after 60 frames, with players 1 and 2 already placed.
		Host.LoadLevel(2);
		Frames(60);
	}

	[Fact]
	public void APlayerRunsJumpsClimbsABlockWallWallJumpsAndPullsUpOverItsTop()
	{
		LoadLevel();
		Mover mover = Globals._players[1]._mover;
		// A 3-frame jump takes the player above y = 1 within 10 frames and back onto the floor
		// within 60 more, counting one jump.
		Hold("1A", 1, 3);
		Frames(10);
		Assert.True(mover.transform.position.y > 1);
		Frames(60);
		Assert.InRange(mover.transform.position.y, -0.01f, 0.01f);
		Assert.Equal(1f, Stat(1, Stats.pgjumps));

		// The wall of three blocks stands at x = -6.6, left of player 1.
		Host.SetInput("1LStickX", -1);
		bool climbed = false, pulledUp = false, teetered = false;
		float top = 0;
		// The loop's increment records whether climbing happened on any of the 35 frames, not only
		// on the last one.
		for (int i = 0; i < 35; i++, climbed |= mover.IsClimbing)
			Host.Frame();
		Assert.True(climbed);
		Hold("1A", 1, 3);
		Assert.Equal(1f, Stat(1, Stats.pgwalljumps));
		Host.SetInput("1LStickX", -1);
		// The loop records the pull-up, teetering and the highest y reached over 150 frames.
		// Passing the peak as the assertion message shows it when the check fails.
		for (int i = 0; i < 150; i++, pulledUp |= mover.GetComponent<PlayerAnimations>().IsPullingUp, teetered |= mover.IsTeetering, top = Mathf.Max(top, mover.transform.position.y))
			Host.Frame();
		Host.SetInput("1LStickX", 0);
		Assert.True(pulledUp);
		Assert.True(teetered);
		Assert.True(top > 3.2f, top.ToString());
	}

	[Fact]
	public void MeleeStrikesInACombosChargesAStrongerSwingThatPushesBlocksAndPoundsFromTheAir()
	{
		LoadLevel();
		PlayerProfile profile = Globals._players[2]._profile;
		Mover mover = Globals._players[2]._mover;
		Peon peon = Spawn(-0.6f);
		HitPoints health = peon.GetComponent<HitPoints>();
		Frames(2);
		Hold("2X", 1, 2);
		Frames(30);
		// One quick swing at the enemy 0.6 units away does 20 damage and counts as one quick melee
		// that hit.
		Assert.Equal(20, health.GetFullHealth() - health.GetHealth());
		Assert.Equal(1f, Stat(2, Stats.pgqmelees));
		Assert.Equal(1f, Stat(2, Stats.pgqmeleehit));

		// The first two melee ranks give the combo and the charged swing.
		profile.BuyRank("meleeRank", "meleeMeter");
		profile.BuyRank("meleeRank", "meleeMeter");
		Hold("2X", 1, 2);
		Frames(10);
		Hold("2X", 1, 2);
		// With the combo rank, two presses 10 frames apart add two more quick melees, for 3 in
		// total.
		Assert.Equal(3f, Stat(2, Stats.pgqmelees));
		Object.DestroyImmediate(peon.gameObject);

		// Charging by the loose block at x = 3.3 knocks it off the floor.
		Hold("2LStickX", 1, 20);
		Frames(40);
		Block block = Globals._game.Director._blocks.First(b => Mathf.Abs(b.transform.position.x - 3.3f) < 0.1f);
		Host.SetInput("2X", 1);
		// Holding X for 70 frames puts the attack into charging. Releasing it swings once, counts
		// a charged melee that hit a block, and pushes the block at 3.3 past 3.6.
		Frames(70);
		Assert.True(mover.GetComponent<PlayerAttack>().IsCharging);
		Hold("2X", 0, 1);
		Frames(20);
		Assert.Equal(1f, Stat(2, Stats.pgcmelees));
		Assert.Equal(1f, Stat(2, Stats.pgcmeleeblokhit));
		Assert.True(block.transform.position.x > 3.6f, block.transform.position.ToString());

		// Landing on an enemy hurts it and bounces off; holding X in the air with the smash rank
		// pounds the ground, even with a pause during the dive.
		Hold("2A", 1, 3);
		// The enemy is spawned under the jumping player, so the landing hits it.
		Peon under = Spawn(mover.transform.position.x);
		Frames(60);
		Assert.True(under.GetComponent<HitPoints>().GetHealth() < under.GetComponent<HitPoints>().GetFullHealth());
		Object.DestroyImmediate(under.gameObject);
		Frames(60);
		profile.BuyRank("meleeRank", "meleeMeter");
		profile.BuyRank("meleeRank", "meleeMeter");
		Hold("2A", 1, 3);
		Frames(10);
		Hold("2X", 1, 13);
		// Pausing during the 13-frame hold while airborne checks that the ground pound still
		// happens after the game resumes, counted once as a smash melee.
		Press("2Start");
		Assert.True(Globals._isGamePaused && mover.IsAirborne);
		Press("2A");
		Frames(60);
		Assert.Equal(1f, Stat(2, Stats.pgsmelees));
	}

	static bool Shown(string text)
	{
		// Matches only active objects whose GUIText starts with the given text, so a tooltip
		// longer than the prefix still counts.
		return Host.Objects().Any(go => go.active && go.GetComponent<GUIText>() && go.GetComponent<GUIText>().text.StartsWith(text));
	}

	[Fact]
	public void DynamiteIsLockedUntilItsPickupThenThrowsAimedSticksThatSettleAsMinesAndBurnAnEnemy()
	{
		LoadLevel();
		Globals._game._timeline.Events.Clear();
		PlayerProfile profile = Globals._players[2]._profile;
		Hold("2B", 1, 40);
		// Holding B for 40 frames while dynamite is locked throws nothing.
		Assert.Equal(0f, Stat(2, Stats.pgprojectiles));

		// The pickup at x = 1 is right of player 2.
		Hold("2LStickX", 1, 15);
		Frames(30);
		Assert.False(Globals._game._dynamiteLocked);
		Assert.True(Shown("Hold B"));

		// The ranged ranks give the arc, bouncing, three sticks, area damage and fire.
		for (int i = 0; i < 7; i++)
			profile.BuyRank("rangedRank", "rangedMeter");
		// The charge sound loops from the press.
		AudioSource audio = Globals._players[2]._mover.GetComponent<AudioSource>();
		// Stopping the source first means the looping sound found 5 frames later must have come
		// from this press.
		audio.Stop();
		Host.SetInput("2B", 1);
		Frames(5);
		Assert.True(audio.isPlaying && audio.loop);
		Frames(25);
		// Aimed high to the left, the sticks fly over the block wall and settle beyond it.
		Host.SetInput("2LStickX", -0.5f);
		Host.SetInput("2LStickY", -1);
		Frames(10);
		// While aiming, the arc preview renderer is enabled.
		Assert.Contains(Host.Objects(), go => go.name == "Parabola Renderer" && go.renderer.enabled);
		Host.SetInput("2LStickX", 0);
		Host.SetInput("2LStickY", 0);
		Hold("2B", 0, 1);
		// Releasing B with the three-stick rank counts 3 projectiles from a single throw.
		Assert.Equal(3f, Stat(2, Stats.pgprojectiles));
		Frames(300);
		Dynamite[] mines = Host.Objects().Select(go => go.GetComponent<Dynamite>()).Where(d => d).ToArray();
		Assert.Equal(3, mines.Length);
		// After 300 frames all three sticks have come to rest and report themselves as mines.
		Assert.All(mines, mine => Assert.True(mine.IsAMine()));

		Peon peon = ((GameObject)Object.Instantiate(Scenes._peonPrefab, mines[0].transform.position, Quaternion.identity)).GetComponent<Peon>();
		Frames(10);
		Assert.True(peon.GetComponent<HitPoints>().GetHealth() < peon.GetComponent<HitPoints>().GetFullHealth());
		// An enemy placed on a mine takes damage within 10 frames and gets a FireDamage component
		// from the fire rank.
		Assert.NotNull(peon.GetComponent<FireDamage>());
	}

	[Fact]
	public void AChargedSwingOrDynamiteFinishesADazedEnemyCountingTheKillAndLeavingABlock()
	{
		LoadLevel();
		Globals._game._timeline.Events.Clear();
		PlayerProfile profile = Globals._players[2]._profile;
		profile.BuyRank("meleeRank", "meleeMeter");
		profile.BuyRank("meleeRank", "meleeMeter");
		Peon struck = Spawn(-0.6f), blown = Spawn(10);
		Frames(2);
		foreach (Peon peon in new[] { struck, blown })
			peon.TakeDamageFromPlayer(40, Globals._players[1]._mover.gameObject, false, false, null);
		Assert.True(struck.IsDazed && blown.IsDazed);
		int blocks = Globals._game.Director._blocks.Count;
		Hold("2X", 1, 70);
		Frames(20);
		Assert.True(struck == null);
		Assert.Equal(1f, Stat(2, Stats.pgpeonskilled));
		// The charged swing destroys the dazed enemy, which shows up as a Unity-null reference.
		// Player 2 gets the kill, and the director gains exactly one block.
		Assert.Equal(blocks + 1, Globals._game.Director._blocks.Count);

		// A stick is made straight from the bow's ammo prefab above the second enemy, so no throw
		// is needed.
		Dynamite stick = (Dynamite)Object.Instantiate(Globals._players[2]._mover.GetComponent<Bow>()._ammoPrefab, blown.transform.position + Vector3.up, Quaternion.identity);
		// The ranged rank with area damage makes a stick's blast finish what it reaches.
		stick.SetShooter(2, null);
		stick.SetAOEStatus(true);
		Frames(20);
		Assert.True(blown == null);
		// The stick's area blast finishes the dazed enemy and raises player 2's kills to 2.
		Assert.Equal(2f, Stat(2, Stats.pgpeonskilled));
	}

	[Fact]
	public void TheHookshotIsLockedUntilItsPickupThenHooksAHighlightedBlockToCarryAndEachDropPaysLess()
	{
		LoadLevel();
		Mover mover = Globals._players[1]._mover;
		PlayerCarryManager carry = mover.GetComponent<PlayerCarryManager>();
		// Aiming the right stick while the hookshot is locked fires nothing.
		Hold("1RStickXRaw", -1, 10);
		Frames(30);
		Assert.Equal(0f, Stat(1, Stats.pghookshots));

		// The pickup at x = -3 is right of player 1; the block wall is at x = -6.6, left of it.
		Hold("1LStickX", 1, 8);
		Frames(30);
		Assert.False(Globals._game._hookshotLocked);
		Host.SetInput("1RStickXRaw", -1);
		Frames(10);
		Hookshotable target = mover.GetComponent<Hookshot>()._bestTarget;
		Assert.NotNull(target.GetComponent<Block>());
		// The highlight is read from the Glower's private _idealColor field by reflection, and
		// must be the hooking player's colour.
		Assert.Equal((Color)Globals._players[1]._color, typeof(Glower).GetField("_idealColor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target.GetComponentInChildren<Glower>()));
		Hold("1RStickXRaw", 0, 60);
		Assert.Equal(1f, Stat(1, Stats.pghookshots));
		Assert.Equal(1f, Stat(1, Stats.pgblocksshot));
		Assert.Same(target.gameObject, carry._carriedObject);
		Assert.True(target.transform.position.y > 2);

		// B drops it below, the player on top; X puts it back down beside the block under them.
		Hold("1B", 1, 2);
		bool paid = false;
		// The "+10 XP" text is checked on every frame, because it appears for only part of the 120
		// frames.
		for (int i = 0; i < 120; i++, paid |= OnScreen("+10 XP"))
			Host.Frame();
		Assert.True(paid);
		Assert.False(carry.isCarryingObject());
		Assert.Equal(1f, Stat(1, Stats.pgblocksdrop));
		Assert.Equal(1f, Stat(1, Stats.pgblocksdropbelowplyr));
		// The first drop of this block below the player pays 10 XP and counts as both a drop and a
		// drop below the player.
		Assert.Equal(10f, Stat(1, Stats.pgexpearned));
	}

	[Fact]
	public void TheSpecialAttackHurtsEveryEnemyAroundLessFartherOutAndCoolsTheNormalAttack()
	{
		LoadLevel();
		Globals._game._timeline.Events.Clear();
		for (int i = 0; i < 6; i++)
			Globals._players[2]._profile.BuyRank("meleeRank", "meleeMeter");
		// The enemies stand at distances 0, 4.5 and 10 from player 2.
		Peon near = Spawn(0), middle = Spawn(4.5f), far = Spawn(10);
		Frames(2);
		Hold("2Y", 1, 2);
		Assert.Equal(1f, Stat(2, Stats.pgspecials));
		Assert.True(near.IsDazed);
		Assert.Equal(20, middle.GetComponent<HitPoints>().GetHealth());
		// The special attack dazes the nearest enemy, takes the middle one to 20, and leaves the
		// far one at its full 40.
		Assert.Equal(40, far.GetComponent<HitPoints>().GetHealth());
		Hold("2X", 1, 2);
		Assert.Equal(0f, Stat(2, Stats.pgqmelees));
		Hold("2Y", 1, 2);
		// Straight after the special, X adds no quick melee and a second Y adds no special, so
		// both are still cooling down.
		Assert.Equal(1f, Stat(2, Stats.pgspecials));
	}

	[Fact]
	public void HitsHurtThePlayerWhoRegeneratesDiesAtZeroIsRevivedByATeammateAndMeetsKillAndTrapVolumes()
	{
		LoadLevel();
		Globals._game._timeline.Events.Clear();
		PlayerControls one = Globals._players[1]._controls;
		PlayerHitPoints health = one.GetComponent<PlayerHitPoints>();
		// A second hit in the same frame, or soon after, does nothing.
		one.MonsterAttack(30, Vector3.zero, null);
		one.MonsterAttack(30, Vector3.zero, null);
		Frames(2);
		// A hit 60 frames later lands, taking 40 for 30 left, and makes the player flash.
		one.MonsterAttack(30, Vector3.zero, null);
		Assert.Equal(70, health.GetHealth());
		Frames(60);
		one.MonsterAttack(40, Vector3.zero, null);
		Assert.Equal(30, health.GetHealth());
		Assert.True(health._materialModifier._isFlashing);
		Frames(60);
		// Health stays at 30 for the first 60 frames after a hit, then regenerates into 31 to 40
		// over 180 more, while the health bar flashes.
		Assert.Equal(30, health.GetHealth());
		Frames(180);
		Assert.InRange(health.GetHealth(), 31, 40);
		Assert.True(health._healthBar.IsFlashing);

		// Player 1 dies away from where they spawned; player 2 revives them at the body.
		MoveTo(Globals._players[1]._mover, 0, 0.1f);
		one.MonsterAttack(100, Vector3.zero, null);
		Assert.True(Globals._players[1]._gameInfo._isDead);
		Assert.Equal(PlayerKillableControls.PlayerStatus.DEAD, one.playerStatus);
		Frames(30);
		MoveTo(Globals._players[2]._mover, -1.3f, 0.1f);
		Host.SetInput("2B", 1);
		// Holding B near the body for 120 frames starts reviving. Releasing after 240 frames
		// finishes it, leaving the revived player with 50 to 60 health and updating both players'
		// revive stats.
		Frames(120);
		Assert.Equal(PlayerKillableControls.PlayerStatus.REVIVING, one.playerStatus);
		Frames(120);
		Host.SetInput("2B", 0);
		Frames(2);
		Assert.Equal(PlayerKillableControls.PlayerStatus.ALIVE, one.playerStatus);
		Assert.InRange(health.GetHealth(), 50, 60);
		Assert.Equal(1f, Stat(1, Stats.pgtimesrevived));
		Assert.Equal(1f, Stat(2, Stats.pgrevives));

		// The trap volume keeps a player flung upward inside; the kill volume at the far left kills.
		Mover mover = Globals._players[2]._mover;
		// An upward speed of 40 would carry the player far higher, but the trap volume holds them
		// at or below 14.01.
		mover.rigidbody.velocity = new Vector3(0, 40, 0);
		Frames(60);
		Assert.True(mover.transform.position.y <= 14.01f, mover.transform.position.ToString());
		Frames(60);
		// Moving to x = -26.5 puts the player in the kill volume, which marks them dead within 10
		// frames.
		MoveTo(mover, -26.5f, 0.5f);
		Frames(10);
		Assert.True(Globals._players[2]._gameInfo._isDead);
	}

	[Fact]
	public void YOpensANearbyNPCsDialogueWhoseLastPageShowsATooltipAndPaysExperience()
	{
		LoadLevel();
		Mover mover = Globals._players[2]._mover;
		MoveTo(mover, 9, 0.1f);
		Frames(10);
		Hold("2Y", 1, 2);
		Frames(60);
		Assert.True(OnScreen("The goblins are coming!"));
		// Near the NPC, Y opens the dialogue instead of firing the special, so no special is
		// counted.
		Assert.Equal(0f, Stat(2, Stats.pgspecials));
		Hold("2Y", 1, 2);
		Frames(60);
		Assert.True(OnScreen("Stack blocks to stop them."));
		Hold("2Y", 1, 2);
		Frames(2);
		// The third Y closes the last page, shows the tooltip and pauses the game.
		Assert.False(OnScreen("Stack blocks to stop them."));
		Assert.True(OnScreen("Build towers to hold them off"));
		Assert.True(Globals._isGamePaused);
		Frames(300);
		Assert.Equal(20f, Stat(1, Stats.pgexpearned));
		// The dialogue's 20 XP goes to both players, not only to the one who talked.
		Assert.Equal(20f, Stat(2, Stats.pgexpearned));
	}

	[Fact]
	public void AreaDamageIsFullInsideTheInnerRadiusFallsOffToTheOuterAndMissesBeyond()
	{
		LoadLevel();
		Globals._game._timeline.Events.Clear();
		Peon inner = Spawn(11), between = Spawn(14), beyond = Spawn(18.5f);
		Frames(2);
		// Centre x = 10, inner radius 2, outer radius 6, damage 10 to 30. At distance 1 the full
		// 30 takes 40 to 10. At distance 4, halfway between the radii, the damage is 20. At
		// distance 8.5 there is no damage.
		Gnomath.AOEDamage<Enemy>(null, null, new Vector3(10, 0.1f, 0), 2, 6, 10, 30, false, false);
		Assert.Equal(10, inner.GetComponent<HitPoints>().GetHealth());
		Assert.Equal(20, between.GetComponent<HitPoints>().GetHealth());
		Assert.Equal(40, beyond.GetComponent<HitPoints>().GetHealth());

		// A stick that touches two enemies in the same step goes off once.
		Peon left = Spawn(-10), right = Spawn(-9.4f);
		Frames(2);
		// The stick starts above the midpoint of two enemies 0.6 apart, so it touches both in the
		// same step.
		Dynamite stick = (Dynamite)Object.Instantiate(Globals._players[2]._mover.GetComponent<Bow>()._ammoPrefab, (left.transform.position + right.transform.position) / 2 + Vector3.up, Quaternion.identity);
		stick.SetShooter(2, null);
		stick.SetAOEStatus(true);
		Frames(5);
		Assert.True(stick == null);
		// The stick is gone after 5 frames, and the left enemy lost 30 only once, so the blast
		// went off a single time.
		Assert.Equal(10, left.GetComponent<HitPoints>().GetHealth());
	}

	[Fact]
	public void ChargingDynamiteHoldsThePlayerStillAndKeepsMeleeAndTheHookshotOff()
	{
		LoadLevel();
		// Both abilities are unlocked directly, so the pickups are not needed.
		Globals._game._dynamiteLocked = Globals._game._hookshotLocked = false;
		Mover mover = Globals._players[2]._mover;
		Host.SetInput("2B", 1);
		Frames(30);
		Assert.True(mover.GetComponent<Bow>().IsCharged());
		float x = mover.transform.position.x;
		Hold("2X", 1, 2);
		Hold("2RStickXRaw", 1, 10);
		Hold("2LStickX", 1, 20);
		Assert.Equal(0f, Stat(2, Stats.pgqmelees));
		Assert.Equal(0f, Stat(2, Stats.pghookshots));
		// While the throw is charged, X, the right stick and movement do nothing, and x stays the
		// same to 2 decimal places.
		Assert.Equal(x, mover.transform.position.x, 2);
		Hold("2B", 0, 1);
		Hold("2LStickX", 1, 20);
		// After B is released, the same 20 frames of stick input move the player more than 1 unit.
		Assert.True(mover.transform.position.x > x + 1);
	}

	[Fact]
	public void MinesPastFivePerPlayerGoOldestFirst()
	{
		LoadLevel();
		Globals._game._timeline.Events.Clear();
		for (int i = 0; i < 5; i++)
			Globals._players[2]._profile.BuyRank("rangedRank", "rangedMeter");
		Hold("2LStickX", 1, 15);
		Frames(30);
		// latest collects the sticks from the current throw. before collects every stick still
		// present after that throw has settled.
		Dynamite[] before = new Dynamite[0], latest = null;
		for (int throws = 0; throws < 2; throws++)
		{
			// A high throw to the right, over the tower.
			Host.SetInput("2B", 1);
			Frames(30);
			Host.SetInput("2LStickX", -0.5f);
			Host.SetInput("2LStickY", -1);
			Frames(10);
			Host.SetInput("2LStickX", 0);
			Host.SetInput("2LStickY", 0);
			Hold("2B", 0, 1);
			latest = Host.Objects().Select(go => go.GetComponent<Dynamite>()).Where(d => d && !before.Contains(d)).ToArray();
			Frames(300);
			before = Host.Objects().Select(go => go.GetComponent<Dynamite>()).Where(d => d).ToArray();
		}
		Assert.Equal(3, latest.Length);
		// Two throws of 3 make 6 sticks, but only 5 mines stay. All 3 from the second throw
		// survive, so the one removed came from the first throw.
		Assert.Equal(5, before.Length);
		Assert.All(before, mine => Assert.True(mine.IsAMine()));
		Assert.All(latest, mine => Assert.Contains(mine, before));
	}

	[Fact]
	public void ACarriedBlockGoesBelowOnBBesideTheBlockUnderfootOnXAndPaysHalfAsMuchEachTimeItIsDropped()
	{
		LoadLevel();
		Globals._game._timeline.Events.Clear();
		Mover mover = Globals._players[1]._mover;
		PlayerCarryManager carry = mover.GetComponent<PlayerCarryManager>();
		Block block = Globals._game.Director._blocks.First(b => Mathf.Abs(b.transform.position.x - 3.3f) < 0.1f);
		// PickUpObject hooks the block directly, without aiming.
		mover.GetComponent<Hookshot>().PickUpObject(block.gameObject);
		Frames(60);
		Assert.Same(block.gameObject, carry._carriedObject);
		Hold("1B", 1, 2);
		Frames(120);
		Assert.Equal(1f, Stat(1, Stats.pgblocksdropbelowplyr));
		Assert.Equal(10f, Stat(1, Stats.pgexpearned));
		// A drop below the player pays 10 XP and leaves the player standing on the block, above y
		// = 0.9.
		Assert.True(mover.transform.position.y > 0.9f);

		mover.GetComponent<Hookshot>().PickUpObject(Drop(12.1f).gameObject);
		Frames(60);
		Hold("1X", 1, 2);
		Frames(120);
		Assert.Equal(1f, Stat(1, Stats.pgblocksdroponedge));
		// X puts the second block beside the block underfoot, counts an on-edge drop and pays
		// another 10, for 20.
		Assert.Equal(20f, Stat(1, Stats.pgexpearned));

		mover.GetComponent<Hookshot>().PickUpObject(block.gameObject);
		Frames(60);
		Hold("1RStickYRaw", 1, 2);
		Frames(120);
		Assert.Equal(2f, Stat(1, Stats.pgblocksdropbelowplyr));
		// Dropping the first block again pays only 5, half of its first 10, for 25 in total.
		Assert.Equal(25f, Stat(1, Stats.pgexpearned));
	}

	static Block Drop(float x)
	{
		// Returns the first block within 0.1 of x. First throws if there is none, so the level
		// layout must contain that block.
		return Globals._game.Director._blocks.First(b => Mathf.Abs(b.transform.position.x - x) < 0.1f);
	}

	[Fact]
	public void TheUpgradedHookshotCatchesATeammateAndADazedEnemyWhichTurnsIntoABlock()
	{
		LoadLevel();
		Globals._game._timeline.Events.Clear();
		Globals._game._hookshotLocked = false;
		Globals._players[2]._profile.BuyRank("buildRank", "buildMeter");
		Globals._players[2]._profile.BuyRank("buildRank", "buildMeter");
		PlayerCarryManager carry = Globals._players[2]._mover.GetComponent<PlayerCarryManager>();
		// Two build ranks let the hookshot catch player 1, who is hooked to the left.
		Hold("2RStickXRaw", -1, 10);
		Frames(60);
		// A hooked teammate is pulled back to the hooker and let go at once.
		Assert.False(carry.isCarryingObject());
		// The teammate ends within one decimal place of the hooker's x and is not carried.
		Assert.Equal(Globals._players[2]._mover.transform.position.x, Globals._players[1]._mover.transform.position.x, 1);
		Assert.Equal(1f, Stat(2, Stats.pgplayersshot));
		Assert.Equal(0, Host.errors);

		// The block it drops may be of any kind, so no first-sight tour pauses the game.
		PlayerProfile.DoAction("seenTurret");
		// Marking both first sights as done means whatever block the enemy turns into cannot pause
		// the game.
		PlayerProfile.DoAction("seenGenerator");
		Peon peon = Spawn(1.5f);
		Frames(2);
		// Kill leaves this enemy dazed rather than destroyed, which makes it a valid hookshot
		// target.
		peon.GetComponent<HitPoints>().Kill();
		Assert.True(peon.IsDazed);
		Hold("2RStickXRaw", 1, 10);
		Frames(60);
		Assert.True(peon == null);
		// The hooked enemy is destroyed and the player carries a Block in its place, counted as an
		// enemy shot.
		Assert.NotNull(carry._carriedObject.GetComponent<Block>());
		Assert.Equal(1f, Stat(2, Stats.pgenemiesshot));
	}
}
