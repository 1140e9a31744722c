/*
 * Block health that accumulates fractional regeneration, drives a child smoke effect from missing
 * health each frame, can start damaged, and spawns a death effect at zero health.
 */
using UnityEngine;

public class BlockHitPoints : HitPoints {

	public Color _targetColor;
	public GameObject _deathParticleEffect;
	public bool _startDamaged=false;
	public float _targetToInitialColorRatio = 0.5f;
	static GameObject _dmgSmokePrefab;

	private BlockDamageSmoke _smoke;
	private float _healthFloat;
	private float HealthFloat{
		get{
			return _healthFloat;
		}
		set{
			_healthFloat = value;
			// Whole units move into _health only once the remainder passes 1 or -1. For example,
			// two regens of 0.6 make 1.2, which adds 1 to _health and keeps 0.2.
			if (_healthFloat > 1 || _healthFloat < -1){
				int change = (int)_healthFloat;
				_health += change;
				_healthFloat -= change;
			}
		}
	}

	protected void Start() {
		// The prefab field is static, so it is loaded once and shared by every block.
		if( _dmgSmokePrefab == null ){
			_dmgSmokePrefab = Resources.Load("Effects/BlockDamageSmoke", typeof(GameObject)) as GameObject;
		}

		GameObject go = Instantiate(_dmgSmokePrefab) as GameObject;
		go.transform.position = transform.position + Vector3.back*collider.bounds.extents.z;
		go.transform.parent = transform;
		_smoke = go.GetComponent<BlockDamageSmoke>();


		// start damage
		if (_startDamaged) {
			TakeDamage((int)(_startinghealth*0.75f));
		}
	}

	protected void Update()
	{
		// The float cast avoids integer division. For example, 25 of 100 health gives an emission
		// of 0.75.
		float healthRatio = (float)_health/_maxHealth;

		_smoke.UpdateEmission(1.0f - healthRatio);
	}

	public bool GeneratorRegen(float regenAmt)
	{
		// prevent regenerating destroyed blicks
		if (_health < _maxHealth && _health > 0) {
			HealthFloat += regenAmt;
			if (_health >= _maxHealth){
				_health = _maxHealth;
			}
			return true;
		}
		return false;
	}

	// called when the block is destroyed
	public void OnZeroHealth() {
		// create a particle effect at death
		if( _deathParticleEffect == null ){
			_deathParticleEffect = Resources.Load("Effects/Explosion", typeof(GameObject)) as GameObject;
		}
		Globals.CreateEffect( _deathParticleEffect, this.transform.position );
	}
}
