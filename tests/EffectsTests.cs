/*
 * Tests for the game's visual and audio effects: sound playback, fireworks, burning and damage
 * over time, flashing materials, fading labels, pulsing prompts, scenery that follows the camera,
 * the debug keys and the standalone test scene. Each test loads a level through Host, drives input
 * or calls game methods directly, advances whole frames, and then reads the live scene objects or
 * the global state. Tests that count frames depend on the frame rate and fixed-step rate that Host
 * uses.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Sound, fireworks, burning, glows and flashes, popups and labels, the scenery, and the debug
/// keys and test scene; then the damage-over-time rule.
/// </summary>
public class EffectsTests : GameTest
{
	/// <summary>
	/// Player 1 from the global player table, read fresh on each use so it always refers to the
	/// players of the level loaded last.
	/// </summary>
	static Player One { get { return Globals._players[1]; } }

	/// <summary>
	/// Returns the first live object whose name matches exactly. Enumerable.First throws when none
	/// exists, so a missing object fails the test at this point rather than later with a null.
	/// </summary>
	static GameObject Named(string name)
	{
		return Host.Objects().First(go => go.name == name);
	}

	/// <summary>
	/// The 60 frames let the level's start-up finish before a test acts or reads anything.
	/// </summary>
	static void LoadLevel(int index)
	{
		Host.LoadLevel(index);
		Frames(60);
	}

	[Fact]
	public void SoundsPlayTheirClipsOnTheirSourcesOnceOrLoopingAndASoundWithoutAClipStopsItsSource()
	{
		LoadLevel(2);
		AudioSource source = One._mover.GetComponent<AudioSource>();
		// Pressing A makes player 1 jump, and the jump plays its clip once on the mover's source.
		Hold("1A", 1, 2);
		Assert.Equal("playerJump", source.clip.name);
		Assert.True(source.isPlaying && !source.loop);

		// A looping sound swaps the clip on the same source. After a Stop, a second request must
		// start the clip again and not treat it as already playing.
		Globals.PlaySound(GnomadSound.PL_CHARGEUP, source, true);
		Assert.Equal("playerChargeUp", source.clip.name);
		Assert.True(source.loop);
		source.Stop();
		Globals.PlaySound(GnomadSound.PL_CHARGEUP, source, true);
		Assert.True(source.isPlaying);

		// An AudioController on a bare new object has no clips of its own, so its request stops
		// the source instead of playing.
		new GameObject("Silent").AddComponent<AudioController>().PlaySound(GnomadSound.PL_JUMP, source, false);
		Assert.False(source.isPlaying);
	}

	[Fact]
	public void AnEscapeSetsOffBurstsAndALaunchedShellRisesWithAShrinkingTrailThenBursts()
	{
		LoadLevel(1);
		// Player 1 escapes, and the first bursts are in the scene two frames later.
		Globals._game.WinPlayer(1);
		Frames(2);
		FireworksLauncher launcher = (FireworksLauncher)Object.FindObjectOfType(typeof(FireworksLauncher));
		Assert.Contains(Host.Objects(), go => go.name == "FireworksParticles(Clone)");

		// Stopping and restarting the launcher makes a fresh shell that the test can follow from
		// its launch.
		launcher.StopLaunching();
		launcher.StartLaunching(false);
		Frames(2);
		FireworksShell shell = (FireworksShell)Object.FindObjectOfType(typeof(FireworksShell));
		float y = shell.transform.position.y, trail = shell.GetComponent<TrailRenderer>().time;
		Frames(30);
		Assert.True(shell.transform.position.y > y + 1);
		Assert.True(shell.GetComponent<TrailRenderer>().time < trail);
		// Bursts are counted before this shell explodes. After 120 more frames its renderer is
		// hidden and the count has grown.
		int bursts = Host.Objects().Count(go => go.name == "FireworksParticles(Clone)");
		Frames(120);
		Assert.False(shell.renderer.enabled);
		Assert.True(Host.Objects().Count(go => go.name == "FireworksParticles(Clone)") > bursts);
	}

	[Fact]
	public void ABurningEnemyTakesDamageEachTickWithAFireOnItUntilTheBurnEnds()
	{
		LoadLevel(2);
		Peon peon = ((GameObject)Object.Instantiate(Scenes._peonPrefab, new Vector3(-8, 4, 0), Quaternion.identity)).GetComponent<Peon>();
		Frames(2);
		// An area hit from player 1's mover, centred on the peon, sets it burning. The burning is
		// seen through an emitting FIRE child.
		Gnomath.AOEDamage<Enemy>(One._mover.gameObject, null, peon.transform.position, 1, 2, 0, 0, false, true);
		Frames(2);
		Assert.Contains(peon.GetComponentsInChildren<ParticleEmitter>(), e => e.name == "FIRE(Clone)" && e.emit);
		Frames(60);
		int health = peon.GetComponent<HitPoints>().GetHealth();
		// The range allows one tick more or less, because tick times do not line up exactly with
		// frame boundaries.
		Assert.InRange(health, 34, 37);
		Frames(180);
		// Once the burn ends, the FireDamage component is removed, but the fire child stays and
		// only stops emitting.
		Assert.Null(peon.GetComponent<FireDamage>());
		Assert.False(peon.GetComponentsInChildren<ParticleEmitter>().First(e => e.name == "FIRE(Clone)").emit);
	}

	[Fact]
	public void DamageOverTimeTicksAtItsIntervalAndARefreshOnlyExtendsIt()
	{
		LoadLevel(2);
		// With the timeline cleared, no wave reaches the block, so only the burn changes its
		// health.
		Globals._game._timeline.Events.Clear();
		Block block = Globals._game.Director._blocks.First(b => Mathf.Abs(b.transform.position.x - 12.1f) < 0.1f);
		FireDamage fire = block.gameObject.AddComponent<FireDamage>();
		Frames(2);
		HitPoints hitPoints = block.GetComponent<HitPoints>();
		int full = hitPoints.GetHealth();
		// More than 0.3 s apart: a tick every 19 frames or so, for 3 s from the start or the last
		// refresh.
		Frames(100);
		// With about 19 frames per tick, 100 frames give 5 ticks (100 / 19 ≈ 5.3).
		Assert.Equal(full - 5, hitPoints.GetHealth());
		// The refresh restarts the 3 s span without resetting the tick timer. The burn now ends
		// about 180 frames after frame ~102, so it is still present at +150 and gone at +190.
		fire.RefreshDuration();
		Frames(150);
		Assert.NotNull(block.GetComponent<FireDamage>());
		Frames(40);
		Assert.Null(block.GetComponent<FireDamage>());
		// Roughly 282 burning frames at about 19 frames per tick give 14 or 15 ticks, depending on
		// where the last tick falls.
		Assert.InRange(hitPoints.GetHealth(), full - 15, full - 14);
	}

	[Fact]
	public void ALowHealthPlayerAndAHitGearFlash()
	{
		LoadLevel(2);
		// A hit of 85 leaves player 1 low enough on health that its material starts flashing
		// within three frames.
		One._controls.MonsterAttack(85, Vector3.zero, null);
		Frames(3);
		Assert.True(One._gameObject.GetComponentInChildren<PlayerMaterialModifier>()._isFlashing);
		GameObject gear = ((GoblinWalkerAnimations)Object.FindObjectOfType(typeof(GoblinWalkerAnimations)))._gearLeftObject;
		// The gear flashes in the same frame it is damaged, with no frame advanced in between.
		gear.GetComponent<SpecialHitPoints>().TakeDamage(1);
		Assert.True(gear.GetComponent<BaseMaterialModifier>()._isFlashing);
	}

	[Fact]
	public void AnIdlePlayersNameShowsThenFadesButtonPromptsPulseAndTheMeleeRankScalesTheHammer()
	{
		LoadLevel(2);
		GameObject name = Host.Objects().First(go => go.GetComponent<GUIText>() && go.guiText.text == One._name);
		Frames(30);
		Assert.True(name.guiText.material.color.a > 0.5f);
		// Moving player 1 for 120 frames makes the name label fade below half alpha, because the
		// name only shows while the player is idle.
		Hold("1LStickX", 1, 120);
		Assert.True(name.guiText.material.color.a < 0.5f);

		One._profile.BuyRank("meleeRank", "meleeMeter");
		Frames(2);
		// After one melee rank is bought, the hammer's x scale is 1.05, compared to three decimal
		// places.
		Assert.Equal(1.05f, Named("Hammer").transform.localScale.x, 3);

		// The first frame fixes the prompt's starting width, and 20 frames later the pulse has
		// changed it.
		ButtonImage prompt = ((GameObject)Object.Instantiate(Resources.Load("Popups/AButton"))).GetComponent<ButtonImage>();
		Frames(1);
		float width = prompt.guiTexture.pixelInset.width;
		Frames(20);
		Assert.NotEqual(width, prompt.guiTexture.pixelInset.width);
	}

	[Fact]
	public void TheGrassLoopsAsTheCameraPansCloudsScrollRocksTurnBlocksKeepToThePlaneAndACameraCopiesTheMain()
	{
		LoadLevel(2);
		float grass = Named("Front grass(Clone)").transform.position.x;
		// Both players stand near x = 22–24, so the camera pans right and the front grass has to
		// wrap forward by more than 9 units.
		MoveTo(One._mover, 22, 0.1f);
		MoveTo(Globals._players[2]._mover, 24, 0.1f);
		Frames(120);
		Assert.True(Named("Front grass(Clone)").transform.position.x > grass + 9);
		Assert.Equal(Camera.main.transform.position, Named("Background camera").transform.position);
		Assert.True(Named("Clouds").transform.position.x > -29.5f);
		Assert.NotEqual(Quaternion.identity, Named("Rock 0").transform.rotation);

		Block block = Globals._game.Director._blocks.First();
		// A block pushed off the z = 0 plane is moved back onto it within two frames.
		block.transform.position += Vector3.forward;
		Frames(2);
		Assert.Equal(0f, block.transform.position.z);
	}

	[Fact]
	public void TheDebugKeysLevelUpProtectStepThroughPhasesAndLetAPlayerEscape()
	{
		LoadLevel(2);
		// Frames run at 60 a second and fixed steps at 50, so presses seven frames apart land on
		// frames with and without a fixed step; each acts once, the player keys once for each
		// player.
		foreach (string key in new[] { "L", "L", "L", "L", "L", "L", "I", "RightBracket" })
		{
			Hold(key, 1, 1);
			Frames(5);
		}
		Assert.Equal(6f, One._profile.GetStat(Stats.level));
		Assert.Equal(6f, Globals._players[2]._profile.GetStat(Stats.level));
		Assert.True(One._gameObject.GetComponent<PlayerHitPoints>().DEBUG_INVINCIBILITY);
		Assert.Equal(1, Globals._game._currentPhaseNumber);

		// O makes player 1 escape, which shows the escape message.
		Hold("O", 1, 1);
		Frames(2);
		Assert.True(One._gameInfo._hasWon);
		Assert.True(OnScreen("Time to escape"));
	}

	[Fact]
	public void TheTestSceneSpawnsPeonsShowingTheirHealthDropsAndKeepsBlocksBobsMarkersAndLogsControls()
	{
		// Console output is redirected so the scene's log lines can be asserted. The finally block
		// restores it even when a step throws, so later tests write to the real console.
		StringWriter log = new StringWriter();
		TextWriter console = System.Console.Out;
		System.Console.SetOut(log);
		try
		{
			// Level 3 is the test scene. Its 250 frames let the scene spawn its peons and start
			// dropping blocks before input begins.
			Host.LoadLevel(3);
			Frames(250);
			Host.SetInput("1LStickButton", 1);
			Host.Frame();
			Host.SetInput("1LStickButton", 0);
			// The remote's messages come from player 1's controls.
			Hold("1A", 1, 1);
			// A click on the block spawner's first button drops a block where it stands.
			Vector3 button = Camera.main.WorldToScreenPoint(Named("Block buttons").transform.position);
			Host.SetInput("MouseX", button.x);
			Host.SetInput("MouseY", Screen.height - button.y);
			Hold("Mouse0", 1, 1);
		}
		finally
		{
			System.Console.SetOut(console);
		}
		// A peon's health, 40, is shown as text above it.
		Assert.Contains(Host.Objects(), go => go.GetComponent<TextMesh>() && go.GetComponent<TextMesh>().text == "40");
		Assert.Equal(5, Host.Objects().Count(go => go.name == "Marker(Clone)"));
		// Three blocks are kept at x = -10; the others drop at random, on frames that depend on the
		// frame count.
		Assert.Equal(3, Host.Objects().Count(go => go.name == "Block(Clone)" && Mathf.Abs(go.transform.position.x + 10) < 0.1f));
		Assert.Contains(Host.Objects(), go => go.name == "Block(Clone)" && Mathf.Abs(go.transform.position.x + 10) > 0.1f);
		Assert.Contains("Player 1 just pressed LStickButton", log.ToString());
		Assert.Contains("Jumping!", log.ToString());
		Assert.Contains(Host.Objects(), go => go.name == "Block(Clone)" && (go.transform.position - Named("Block buttons").transform.position).magnitude < 0.5f);

		// Held down, the stick button adds a marker a frame until the spawner's 999 are out.
		int errors = Host.errors;
		Host.SetInput("1LStickButton", 1);
		Frames(1000);
		Host.SetInput("1LStickButton", 0);
		Assert.Equal(999, Host.Objects().Count(go => go.name == "Marker(Clone)"));
		Assert.Equal(errors, Host.errors);
	}
}
