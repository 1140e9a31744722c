/*
 * Peon that blows up once it starts attacking or is dazed, or when its health reaches zero.
 * OnDeath plays the effect and deals area damage to enemies, blocks and players around it, then
 * runs the peon's normal death.
 */
using UnityEngine;


public class ExplodingPeon : Peon 
{
	public GameObject _explosionEffect;
	public float _explosionMinRadius = 0.5f;
	public float _explosionMaxRadius = 1.5f;
	public int _explosionMinDamage = 10;
	public int _explosionMaxDamage = 50;
	bool _exploded;
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		// Paused frames still run the base update but cannot set off the explosion.
		if(Globals._isGamePaused)
			return;
		
		if (_myState == State.ATTACKING || _myState == State.DAZED)
		{
			OnDeath();
		}
	}
	
	public override void OnDeath()
	{
		// Its own blast reaches it too, and its zero health must not set it off again.
		if(_exploded)
			return;
		_exploded = true;
		Vector3 explodeHere = transform.position;
		// The visual is placed at the CenterMarker child when there is one, while the damage is
		// centred on the transform position.
		CenterMarker center = GetComponentInChildren<CenterMarker>();
		if(center)
			explodeHere = center.transform.position;
		
		Globals.CreateEffect(_explosionEffect, explodeHere);
		
		Gnomath.AOEDamage<Enemy>(gameObject, null, gameObject.transform.position, _explosionMinRadius, _explosionMaxRadius, _explosionMinDamage, _explosionMaxDamage, true, false);
		Gnomath.AOEDamage<Block>(gameObject, null, gameObject.transform.position, _explosionMinRadius, _explosionMaxRadius, _explosionMinDamage, _explosionMaxDamage, true, false);
		Gnomath.AOEDamage<PlayerMovement>(gameObject, null, gameObject.transform.position, _explosionMinRadius, _explosionMaxRadius, _explosionMinDamage, _explosionMaxDamage, true, false);

		base.OnDeath();
	}
	
	public override void OnZeroHealth()
	{
		// Explodes before the base handling runs.
		OnDeath();
		
		base.OnZeroHealth();
	}
}
