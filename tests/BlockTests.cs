/*
 * Exercises the level's blocks and buildings by loading a level, placing prefabs at set points,
 * stepping the host frame by frame and asserting on positions, neighbour links, health, components
 * and globals. Each test starts from the reset in GameTest's constructor, and most begin with
 * LoadLevel, which loads level 2 and runs it for 60 frames; the grid test loads the empty level -1
 * instead. Drop, BlockAt and Spawn place or find objects by world position, so every coordinate
 * here is tied to that level's layout. Waits are counted in frames, so the asserted ranges depend
 * on how many frames each step gets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Blocks and buildings in the level: towers, damage, generators, turrets, the tower zone,
/// catwalks and volumes.
/// </summary>
public class BlockTests : GameTest
{
	static Block Drop(GameObject prefab, float x, float y)
	{
		// Places the copy at z = 0 with no rotation and returns its Block, which is null for a
		// prefab without one.
		return ((GameObject)Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity)).GetComponent<Block>();
	}

	static Block BlockAt(float x, float y)
	{
		// Any non-floor block whose centre lies within 0.2 of (x, y, 0); Find takes the first in
		// scene order and throws when none matches.
		return Find<Block>(b => !b.IsFloor && (b.transform.position - new Vector3(x, y, 0)).magnitude < 0.2f);
	}

	static void LoadLevel()
	{
		Host.LoadLevel(2);
		Frames(60);
	}

	[Fact]
	public void ADroppedBlockSnapsOntoATowerAndAHardKnockBreaksItsJointAndSplitsTheGroup()
	{
		LoadLevel();
		Block bottom = BlockAt(6.6f, 0.5f);
		// Dropped 0.2 right of the bottom block; the assert below expects it to end at (6.6, 1.6),
		// lined up on the block and 1.1 above its 0.5.
		Block top = Drop(Scenes._blockPrefab, 6.8f, 3);
		Frames(90);

		Assert.True((top.transform.position - new Vector3(6.6f, 1.6f, 0)).magnitude < 0.05f);
		Assert.Contains(top, bottom.Neighbors);
		Assert.Contains(bottom, top.Neighbors);
		// Either block may own the joint, so both are looked up.
		FixedJoint joint = top.GetComponent<FixedJoint>() ?? bottom.GetComponent<FixedJoint>();
		Assert.Contains(joint.connectedBody, new[] { top.rigidbody, bottom.rigidbody });
		Assert.True(top.isConnectedTo(bottom, new Stack<Block>()));
		Assert.True(top.towerIsConnectedToGround(new Stack<Block>()));

		top.ApplyForce(Vector3.up, 3000);
		Frames(5);
		// A destroyed joint compares equal to null through Unity's overloaded equality, so this
		// checks that the push broke it.
		Assert.True(joint == null);
		Assert.DoesNotContain(bottom, top.Neighbors);
		Assert.DoesNotContain(top, bottom.Neighbors);
		// After the split, only the bottom block still reaches the ground through its links.
		Assert.False(top.towerIsConnectedToGround(new Stack<Block>()));
		Assert.True(bottom.towerIsConnectedToGround(new Stack<Block>()));
	}

	[Fact]
	public void AHitBlockShakesAndSmokesAJoinedGeneratorHealsItAndAtZeroItExplodesAndLeavesTheDirector()
	{
		LoadLevel();
		SeeTours();
		// A generator beside the tower, and a block dropped on it.
		Drop(Scenes._generatorPrefab, 7.7f, 0.5f);
		Frames(60);
		Block block = Drop(Scenes._blockPrefab, 7.7f, 3);
		Frames(60);
		Assert.Contains(block, BlockAt(7.7f, 0.5f).Neighbors);
		BlockHitPoints hitPoints = block.GetComponent<BlockHitPoints>();

		// Sixty damage is not enough to destroy the block, so MonsterAttack returns false; a frame
		// later the renderer is shaken off its rest position and the smoke emits.
		Assert.False(block.MonsterAttack(60));
		Host.Frame();
		Assert.NotEqual(Vector3.zero, block._renderer.transform.localPosition);
		Assert.True(block.GetComponentInChildren<BlockDamageSmoke>().particleEmitter.maxEmission > 0);

		Frames(180);
		// After 180 frames joined to the generator, health sits between 50 and 99: healing has
		// started but is not finished.
		Assert.InRange(hitPoints.GetHealth(), 50, 99);
		Assert.NotNull(block.GetComponentInChildren<HealingFire>());

		// A 1000 hit destroys the block: the call returns true, and a frame later the block equals
		// null, has left the director's list and an explosion clone exists.
		Assert.True(block.MonsterAttack(1000));
		Host.Frame();
		Assert.True(block == null);
		Assert.DoesNotContain(block, Globals._game.Director._blocks);
		Assert.Contains(Host.Objects(), go => go.name == "Explosion(Clone)");
	}

	[Fact]
	public void AGeneratorHealsNearerBlocksFasterAndItsFirstSightingGivesATour()
	{
		LoadLevel();
		Drop(Scenes._generatorPrefab, -17.6f, 3);
		// No SeeTours here, so the first generator sighting pauses the game within two frames;
		// TourShows runs the tour out and reports whether its caption appeared.
		Frames(2);
		Assert.True(TourShows("Repair Block"));
		Assert.True(PlayerProfile.HaveAllDoneAction("seenGenerator"));
		Frames(60);

		Block near = Drop(Scenes._blockPrefab, -17.6f, 2.5f);
		Frames(60);
		Block far = Drop(Scenes._blockPrefab, -17.6f, 3.5f);
		Frames(60);
		// Near was dropped lower, so far settles on it, further from the generator; this confirms
		// the two are joined.
		Assert.Contains(far, near.Neighbors);
		near.MonsterAttack(80);
		far.MonsterAttack(80);
		Frames(240);
		int nearHealth = near.GetComponent<HitPoints>().GetHealth(), farHealth = far.GetComponent<HitPoints>().GetHealth();
		// Both took the same 80 damage, so more health on near after 240 frames means nearer
		// blocks heal faster; the message shows both values on failure.
		Assert.True(nearHealth > farHealth && farHealth > 20, nearHealth + " " + farHealth);

		Drop(Scenes._generatorPrefab, -6.6f, 3);
		Frames(2);
		// seenGenerator is already recorded, so a second generator gives no tour and the game
		// stays unpaused.
		Assert.False(Globals._isGamePaused);
	}

	[Fact]
	public void ATurretShellsAnEnemyInRangeAndStopsWhenItsBlockIsBadlyHurt()
	{
		LoadLevel();
		Turret turret = Find<Turret>(t => true);
		// Held still on the floor where the turret sees it over the block beside it.
		GameObject peon = Spawn(11, 0).gameObject;
		HitPoints peonHealth = peon.GetComponent<HitPoints>();
		int shells = 0;
		// Steps until the peon first loses health or 360 frames pass; shells counts frames in
		// which at least one cannon ball clone exists, not the balls themselves.
		for (int i = 0; i < 360 && peonHealth.GetHealth() == peonHealth.GetFullHealth(); i++)
		{
			Host.Frame();
			shells += Host.Objects().Count(go => go.GetComponent<CannonBall>() && go.name == "Cannon ball(Clone)") > 0 ? 1 : 0;
		}
		Assert.True(shells > 0);
		Assert.True(peonHealth.GetHealth() < peonHealth.GetFullHealth());

		turret.transform.parent.GetComponent<Block>().MonsterAttack(80);
		Frames(2);
		// The turret's state is private, so it is read through reflection.
		Assert.Equal(Turret.CannonState.DAMAGED, typeof(Turret).GetField("_currentState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(turret));
	}

	[Fact]
	public void ATowerStandingInTheZoneForFiveSecondsActivatesIt()
	{
		LoadLevel();
		TriggerVolumeBlock zone = Find<TriggerVolumeBlock>(z => true);
		Drop(Scenes._blockPrefab, 0, 2);
		Frames(60);
		// Sixty frames after the drop, the block is counted in the zone.
		Assert.Equal(1, zone.NumBlocksInTrigger);
		Frames(240);
		// Three hundred frames after the drop the zone is not yet active, and by 360 it is, so
		// activation falls in that window.
		Assert.False(zone.TriggerIsActivated);
		Frames(60);
		Assert.True(zone.TriggerIsActivated);
	}

	[Fact]
	public void CatwalksOneWayWallsTheForcefieldBlockingVolumesAndThePeonBarrierActOnWhatReachesThem()
	{
		LoadLevel();
		SeeTours();
		// A block lying on the catwalk drops through after its delay; one thrown up from below
		// passes through and lands on it.
		Block lying = Drop(Scenes._blockPrefab, -13.5f, 6);
		Block thrown = Drop(Scenes._blockPrefab, -10.5f, 1.5f);
		thrown.rigidbody.velocity = new Vector3(0, 12, 0);
		Frames(150);
		// At 150 frames both blocks are at catwalk height: lying landed on it, thrown rose through
		// it and came down on top.
		Assert.InRange(lying.transform.position.y, 4.5f, 4.8f);
		Assert.InRange(thrown.transform.position.y, 4.5f, 4.8f);
		Frames(240);
		// Another 240 frames take lying down to the floor while thrown stays on the catwalk.
		Assert.InRange(lying.transform.position.y, 0.4f, 0.6f);
		Assert.InRange(thrown.transform.position.y, 4.5f, 4.8f);

		// The one-way wall at x = -20 lets a player through from the right, then stops them
		// coming back from the left.
		Mover two = Globals._players[2]._mover;
		MoveTo(two, -18.5f, 0.1f);
		Host.SetInput("2LStickX", -1);
		Frames(25);
		// Twenty-five frames of left stick carry the player past -21, through the wall at -20.
		Assert.True(two.transform.position.x < -21, two.transform.position.ToString());
		Host.SetInput("2LStickX", 1);
		Frames(60);
		Host.SetInput("2LStickX", 0);
		// Sixty frames back to the right leave the player between -21 and -20.6, stopped on the
		// wall's left side.
		Assert.InRange(two.transform.position.x, -21, -20.6f);

		// The forcefield by the exit pushes out a block dropped in it, and a player carrying one
		// who steps in, and leaves alone a block away from it; the blocking volume and the peon
		// barrier remove blocks.
		Transform field = GameObject.Find("Forcefield").transform;
		Block pushed = Drop(Scenes._blockPrefab, 27, 0.5f);
		Block away = Drop(Scenes._blockPrefab, 0, 40);
		Block blocked = Drop(Scenes._blockPrefab, -24, 3);
		Block barred = Drop(Scenes._blockPrefab, 20, 6);
		MoveTo(two, 24, 0.1f);
		two.GetComponent<Hookshot>().PickUpObject(Drop(Scenes._blockPrefab, 22, 0.5f).gameObject);
		Frames(60);
		Assert.True(two.GetComponent<PlayerCarryManager>().isCarryingObject());
		// Set down inside the forcefield while carrying, to test the push on a carrying player.
		two.transform.position = new Vector3(26.5f, 0.1f, 0);
		Frames(2);
		Assert.False(Gnomath.IsPointInsideOOBBExclusive(field, pushed.transform.position), pushed.transform.position.ToString());
		Assert.False(Gnomath.IsPointInsideOOBBExclusive(field, two.transform.position), two.transform.position.ToString());
		// The precision argument compares to two decimals, so away's x must still round to 0.
		Assert.Equal(0, away.transform.position.x, 2);
		Assert.True(blocked == null);
		Assert.True(barred == null);

		// While the gears are blown up, a player on the catwalk can't drop through it.
		Globals._game._currentPhaseNumber = 2;
		Mover one = Globals._players[1]._mover;
		MoveTo(one, -12, 4.3f);
		Frames(30);
		Hold("1LStickY", 1, 30);
		Frames(30);
		Assert.True(one.transform.position.y > 4, one.transform.position.ToString());
	}

	[Fact]
	public void BlocksJoinedInTheAirLineUpOnTheGridWithMatchingSidesAndTheRangeQueryCountsLinks()
	{
		// Level -1 is the empty delegate GameTest registers, so the scene holds only these four
		// blocks.
		Host.LoadLevel(-1);
		Host.Frame();
		Block[] row = new Block[4];
		for (int i = 0; i < row.Length; i++)
		{
			row[i] = Drop(Scenes._blockPrefab, 1.12f * i, 10);
			// Each block is turned 3 degrees off a quarter turn and spaced 1.12 apart with gravity
			// off, so joining has to straighten them and pull them in to 1.09–1.11.
			row[i].transform.rotation = Quaternion.Euler(0, 0, 90 * i + 3);
			row[i].rigidbody.useGravity = false;
		}
		Frames(180);

		for (int i = 1; i < row.Length; i++)
		{
			Assert.InRange((row[i].transform.position - row[i - 1].transform.position).magnitude, 1.09f, 1.11f);
			int side = System.Array.IndexOf(row[i - 1].Neighbors, row[i]);
			// Sides are numbered so adding 2 mod 4 gives the opposite one: if row[i] is neighbour
			// 1 of row[i-1], row[i-1] must be neighbour 3 of row[i].
			Assert.Equal((side + 2) % 4, System.Array.IndexOf(row[i].Neighbors, row[i - 1]));
			float turn = Mathf.Abs(Vector3.Dot(row[i].transform.up, row[i - 1].transform.up));
			Assert.True(turn < 0.01f || turn > 0.99f, turn.ToString());
		}
		List<Block> inRange = new List<Block>();
		row[0].getConnectedBlocksInRange(2, inRange, new Queue<Block>());
		// Range 2 from row[0] yields row[0] and the next two links, that is the first three
		// blocks; both lists are sorted by name since their order is not asserted.
		Assert.Equal(row.Take(3).OrderBy(b => b.name).ToList(), inRange.OrderBy(b => b.name).ToList());
		// A grid coordinate is never equal to null.
		Assert.False(Coordinate.zero == null);
		Assert.True(Coordinate.zero != null);
		Assert.False(Coordinate.zero.Equals((Coordinate)null));
	}

	[Fact]
	public void ATurretPicksTheNearestUndazedTargetInSightAimsAtItsSideAndAnEnemyTurretOnlyLooksAhead()
	{
		LoadLevel();
		Turret turret = Find<Turret>(t => true);
		float x = turret.transform.position.x;
		// Over the blocks on the floor, in the turret's sight.
		Peon near = Spawn(x + 5, 3), next = Spawn(x + 8, 3), behind = Spawn(x - 8, 3);
		Host.Frame();

		turret.SelectBestTarget(new List<Peon> { next, near, behind }, 2147470075);
		// Near is chosen though listed second, so list order does not decide the pick.
		Assert.Same(near.gameObject, turret.Target);
		Assert.InRange(turret.IntendedAngle, 270, 360);
		near.GetComponent<HitPoints>().Kill();
		// Kill leaves the peon dazed rather than gone, and the next pick passes over it.
		Assert.True(near.IsDazed);
		turret.SelectBestTarget(new List<Peon> { near, next, behind }, 2147470075);
		Assert.Same(next.gameObject, turret.Target);
		// One on the floor behind the loose block at x = 12.1 is out of sight.
		turret.SelectBestTarget(new List<Peon> { Spawn(x + 8, 0) }, 2147470075);
		Assert.Null(turret.Target);
		// The machine's gears are hidden while it walks, so neither is picked as it comes near.
		Find<GoblinWalkerAnimations>().transform.position += new Vector3(16, 0, 0);
		turret.SelectBestTarget(Globals._game._destructibleObjects, 2147470075);
		Assert.Null(turret.Target);

		turret._isOwnedByPlayer = false;
		turret.ChangeFacingDirection(-1);
		turret.SelectBestTarget(new List<Peon> { behind, next }, 2147470075);
		// Now an enemy turret facing -1, it picks behind, at x - 8, over next, which is no longer
		// ahead of it.
		Assert.Same(behind.gameObject, turret.Target);
		Assert.InRange(turret.IntendedAngle, 0, 90);
	}

	// A peon held where it is put.
	static Peon Spawn(float x, float y)
	{
		Peon peon = ((GameObject)Object.Instantiate(Scenes._peonPrefab, new Vector3(x, y, 0), Quaternion.identity)).GetComponent<Peon>();
		peon.GetComponent<PeonMover>().enabled = false;
		return peon;
	}

	[Fact]
	public void APlayerPlacingATurretBlockSeesItsRangeInTheirColour()
	{
		LoadLevel();
		// Recorded first so the turret's first sighting does not pause the game for a tour.
		PlayerProfile.DoAction("seenTurret");
		Block turret = Drop(Scenes._turretPrefab, -1, 3);
		Frames(2);
		Mover mover = Globals._players[2]._mover;
		mover.GetComponent<Hookshot>().PickUpObject(turret.gameObject);
		Frames(60);
		// B is held for three frames after the carry has settled.
		Host.SetInput("2B", 1);
		Frames(3);
		Host.SetInput("2B", 0);
		Frames(60);
		// The directions open around the block are shown.
		Renderer[] planes = turret.GetComponentsInChildren<MeshRenderer>().Where(r => r.name.StartsWith("TurretPlane")).ToArray();
		Color colour = Globals._players[2]._color;
		Assert.NotEmpty(planes);
		// Alpha must exceed 0.1 and red and green must match the player's colour; blue is not
		// compared.
		Assert.All(planes, plane => Assert.True(plane.material.color.a > 0.1f && plane.material.color.r == colour.r && plane.material.color.g == colour.g));
	}
}
