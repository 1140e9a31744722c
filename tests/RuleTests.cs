/*
 * Builds game objects or loads level 2, advances the test host by counted frames and checks timed
 * rules: fades, periods and their queued callbacks, flashing, glowing, a rank bought by key press
 * and movement after death. The frame counts are chosen to land midway through an effect or safely
 * past its end. Tests that need players wait two frames after loading before acting.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: fades, timed periods, flashing and glowing, ranks bought by name,
/// dead players' movement and the level's wave.
/// </summary>
public class RuleTests : GameTest
{
	[Fact]
	public void AFadeGoesToBlackRunsItsFunctionOnceThenFadesBackAndEnds()
	{
		GameObject go = new GameObject("Fade");
		Fade fade = go.AddComponent<Fade>();
		int runs = 0;
		fade.DoFade(0.5f, () => runs++);

		// Fifteen frames lands partway into the fade to black, before the function can run.
		Frames(15);
		Assert.InRange(go.guiTexture.color.a, 0.1f, 0.9f);
		Assert.Equal(0, runs);
		// Twenty more frames pass the black point, so the function has run once and alpha is near
		// full.
		Frames(20);
		Assert.Equal(1, runs);
		Assert.True(go.guiTexture.color.a > 0.9f);
		// After fading back the fade destroys its own object, which Unity's overloaded == reports
		// as null.
		Frames(40);
		Assert.Equal(1, runs);
		Assert.True(go == null);
	}

	[Fact]
	public void APeriodRunsItsCallbackOnceAfterItEndsUnlessItIsExpired()
	{
		Host.Frame();
		int runs = 0;
		Period ending = Period.TimePeriod(0.1f);
		ending.QueueCallbackOnComplete(() => runs++);
		// An expired period must never run its callback; its 100 would show in runs if it did.
		Period expired = Period.TimePeriod(10f);
		expired.QueueCallbackOnComplete(() => runs += 100);
		expired.Expire();
		// A period queued after the first does not run its callback before it has even begun.
		Period queued = Period.TimePeriod(0);
		ending.QueuePeriodOnComplete(queued, 0.1f);
		queued.QueueCallbackOnComplete(() => runs += 10);
		// Updating the queued period now must not fire its 10, since the period it follows is
		// still active.
		queued.Update();
		Assert.True(ending.IsActive);
		Assert.False(expired.IsActive);

		// Ten frames carry the first period past its end, and repeated updates still fire its
		// callback only once.
		Frames(10);
		ending.Update();
		ending.Update();
		expired.Update();
		queued.Update();
		Assert.Equal(1, runs);
		// The queued period begins after its 0.1 delay, and its callback takes runs from 1 to 11.
		Frames(10);
		queued.Update();
		Assert.Equal(11, runs);
	}

	[Fact]
	public void AFlashGoesToItsColourAndEndsOnTheOriginalColour()
	{
		GameObject go = new GameObject("Flashing");
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.material.color = Color.white;
		BaseMaterialModifier modifier = go.AddComponent<BaseMaterialModifier>();
		modifier.ActivateFlashing(Color.red, 1, 0.2f);

		// Midway through the flash toward red, the green channel has nearly left white.
		Frames(12);
		Assert.True(renderer.material.color.g < 0.1f);
		Frames(30);
		// After the single flash, the flag clears and the original white is restored exactly.
		Assert.False(modifier._isFlashing);
		Assert.Equal(Color.white, renderer.material.color);
	}

	[Fact]
	public void AGlowRampsUpToItsStrengthAnInstantGlowIsFullAtOnceAndStoppingCoolsDown()
	{
		GameObject go = new GameObject("Glowing");
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		Glower glower = go.AddComponent<Glower>();
		Host.Frame();

		glower.Glow(Color.green, 0.8f);
		Host.Frame();
		// One frame in, the tint alpha is rising but still below the 0.8 target.
		Assert.InRange(renderer.material.GetColor("_TintColor").a, 0.01f, 0.79f);
		Frames(12);
		Assert.Equal(new Color(0, 1, 0, 0.8f), renderer.material.GetColor("_TintColor"));

		glower.StopGlow();
		Frames(13);
		// Stopping fades the tint down to fully transparent black.
		Assert.Equal(new Color(0, 0, 0, 0), renderer.material.GetColor("_TintColor"));

		glower.InstantGlow(Color.blue, 0.5f);
		Host.Frame();
		// An instant glow reaches its colour and strength after one frame, with no ramp.
		Assert.Equal(new Color(0, 0, 1, 0.5f), renderer.material.GetColor("_TintColor"));

		// A whole-body glow ramps from the model's own colour.
		GameObject model = new GameObject("Model");
		MeshRenderer body = model.AddComponent<MeshRenderer>();
		body.material.color = Color.red;
		FullBodyGlower whole = model.AddComponent<FullBodyGlower>();
		Host.Frame();
		whole.Glow(Color.blue, 1);
		Host.Frame();
		Color ramped = body.material.GetColor("_Color");
		// Partway from red toward blue, red stays high, green stays zero, some blue has mixed in
		// and alpha is full.
		Assert.True(ramped.r > 0.8f && ramped.g < 0.01f && ramped.b > 0.01f && ramped.a > 0.99f, ramped.ToString());
	}

	[Fact]
	public void TheRankKeyBuysEachPlayerTheNextMeleeRankAndUnlocksItsAbility()
	{
		Host.LoadLevel(2);
		Frames(2);
		// The key is read in FixedUpdate, so the frame that presses it is one fixed step long.
		Host.frameLength = Time.fixedDeltaTime;
		Host.SetInput("Q", 1);
		Host.Frame();
		Host.SetInput("Q", 0);
		Host.frameLength = 1f / 60f;

		// Every player, not just one, gets rank 1, which unlocks the combo ability but not the
		// charge ability.
		foreach (Player player in Globals._players.Values)
		{
			Assert.Equal(1, player._profile._namedVariables["meleeRank"].GetValueInt());
			Assert.Equal(1f, player._profile.GetStat(Stats.comboability));
			Assert.Equal(0f, player._profile.GetStat(Stats.chargeability));
		}
	}

	[Fact]
	public void ADeadPlayerStopsMovingSidewaysWhileALivingOneRuns()
	{
		Host.LoadLevel(2);
		Frames(2);
		// Player 1 dies before both sticks are pushed right, so only player 2 should move.
		Globals._players[1]._gameObject.GetComponent<PlayerHitPoints>().Kill();
		Host.SetInput("1LStickX", 1);
		Host.SetInput("2LStickX", 1);
		Frames(30);
		Host.SetInput("1LStickX", 0);
		Host.SetInput("2LStickX", 0);

		Assert.Equal(PlayerKillableControls.PlayerStatus.DEAD, Globals._players[1]._controls.playerStatus);
		// The dead player stays at x -4, to two decimal places, with no sideways velocity.
		Assert.Equal(-4f, Globals._players[1]._mover.transform.position.x, 2);
		Assert.Equal(0f, Globals._players[1]._mover.rigidbody.velocity.x);
		Assert.True(Globals._players[2]._mover.transform.position.x > -1.5f);
	}
}
