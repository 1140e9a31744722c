using UnityEngine;

/*
	This class causes the player to burn continuously over a specific area.
*/
public class FireDamage : DamageOverTime
{
	private GameObject _player = null;
	private Turret _turret = null;
	private GameObject _fireEffect;

	protected override void Start()
	{
		// The effect is made as a child so it follows the burning object; emission is stopped on
		// teardown rather than the effect being destroyed outright.
		_fireEffect = Globals.CreateEffect((GameObject)Resources.Load("Effects/FIRE"), Vector3.zero);
		_fireEffect.transform.parent = gameObject.transform;
		_fireEffect.transform.position = gameObject.transform.position;
		base.Start();
	}

	protected override void destroyComponent()
	{
		_fireEffect.GetComponent<ParticleEmitter>().emit = false;
		base.destroyComponent();
	}

	/*
		Takes in a GameObject corresponding to a player, which is used when doing damage, so kills can be
		properly attributed to the player.
	*/
	public void SetPlayer(GameObject player, Turret turret = null)
	{
		_player = player;
		_turret = turret;
	}

	/*
		Checks to see whether this should apply damage to an enemy, player, or block.
	*/
	public override void ApplyDamage(int amount)
	{
		// Targets are checked in order enemy, player mover, block; the first match takes the
		// damage and the rest are skipped.
		Enemy enemy = GetComponent<Enemy>();

		if (enemy)
		{
			enemy.TakeDamageFromPlayer(amount, _player, false, true, _turret);
			return;
		}

		Mover mover = GetComponent<Mover>();
		if (mover)
		{
			// A player's HitPoints sit on the mover's parent, not on the mover itself.
			PlayerHitPoints playerHP = mover.transform.parent.GetComponent<PlayerHitPoints>();

			if (playerHP)
			{
				playerHP.TakeDamage(amount);
				return;
			}
		}

		BlockHitPoints block = GetComponent<BlockHitPoints>();

		if (block)
		{
			block.TakeDamage(amount);
			return;
		}
	}
}
