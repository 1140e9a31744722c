/*
 * Runs a player's special area attack with its own cooldown. Attack fires only when the attack is
 * ready, the special ability stat is set, and the normal attack is neither active nor charging.
 * After a firing, Update counts the cooldown back up.
 */
using UnityEngine;

public class SpecialAttack : MonoBehaviour {
	
	public GameObject explosionEffect;
	public float _fullDamageRadius = 4.0f;
	public float _minDamageRadius = 7.0f;
	public int _maxDamage = 70;
	public int _minDamage = 10;
	public float _cooldownTime = 5.0f;
	public float _normalAttackCooldownTime = 1.0f;
	public bool _specialAttackKillsEnemies = false;
	
	private float _timeSinceActivated = 0.0f;
	private bool _readyToActivate = false;
	private int _playerNumber;
	private PlayerAttack _attack;
	private PlayerAnimations _animations;
	
	// Use this for initialization
	void Start () {
		_readyToActivate = true;
		_playerNumber = transform.parent.GetComponent<PlayerControls>()._playerNumber;
		_attack = GetComponent<PlayerAttack>();
		_animations = GetComponent<PlayerAnimations>();
	}
	
	// Update is called once per frame
	void Update () {
	
		// The timer runs only after a firing, and it must be strictly greater than _cooldownTime
		// before Attack works again.
		if( _readyToActivate == false )
		{
			_timeSinceActivated += Time.deltaTime;
			if( _timeSinceActivated > _cooldownTime )
			{
				_readyToActivate = true;
			}
		}
	
	}
	
	public void Attack()
	{
		if( _readyToActivate && Globals.GetStats( Stats.specialability, _playerNumber ) != 0 && _attack.ActionState != ActionManager.ActionState.ACTIVE && _attack.ActionState != ActionManager.ActionState.CHARGING )
		{
			// The use is counted in the player's stats by a message sent up the hierarchy.
			SendMessageUpwards( "IncrementPlayerStat", Stats.pgspecials );
			Globals.CreateEffect( explosionEffect, transform.position );
			_animations.PlayAnimation( PlayerAnimations._specialAttackAnimationName );
			// Full damage inside _fullDamageRadius, falling to the least at _minDamageRadius. The
			// fire flag comes from the player's fire melee stat.
			Gnomath.AOEDamage<Enemy>(gameObject, null, gameObject.transform.position, _fullDamageRadius, _minDamageRadius,
									 _minDamage, _maxDamage, _specialAttackKillsEnemies, (Globals.GetStats(Stats.firemeleeability, _playerNumber) != 0) );
			// The normal attack is locked for _normalAttackCooldownTime as well.
			_attack.StartCooldown( _normalAttackCooldownTime );
			// Both values reset together so that Update starts a fresh cooldown.
			_readyToActivate = false;
			_timeSinceActivated = 0.0f;
		}
	}
}
