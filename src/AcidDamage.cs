/*
 * Damage over time that attaches a particle effect to its object at start and stops that effect's
 * emission when it is removed.
 */
using UnityEngine;

public class AcidDamage : DamageOverTime {

	GameObject _acidEffect;

	protected override void Start(){
		_acidEffect = Globals.CreateEffect((GameObject)Resources.Load("Effects/FIRE"),Vector3.zero);
		_acidEffect.transform.parent = gameObject.transform;
		_acidEffect.transform.position = gameObject.transform.position;
	}

	protected override void destroyComponent(){
		// Emission stops instead of the effect being destroyed, and then the base class removes
		// this component.
		_acidEffect.GetComponent<ParticleEmitter>().emit = false;
		base.destroyComponent();
	}

	public override void ApplyDamage (int amount)
	{
		PlayerControls p = transform.parent.GetComponent<PlayerControls>();
		if (p) {
		}
	}
}
