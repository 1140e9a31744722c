using UnityEngine;

/*
* This class handles the case where certain objects are not destroyed or killed by bullets, but only by dynamite.
* We have it set up here so that it explodes and plays a sound when it is hit so the player knows to try again with
* dynamite. This is also used to handle the destruction of the Goblin Walker news gears.
*/
public class SpecialHitPoints : HitPoints
{
	public GameObject _onDeathParticleEffect;
	public GameObject _afterDeathParticleEffect;
	public GoblinWalkerAnimations _gearDestroyAnimationObj;
	public bool isLeftGear = false;
	public bool _dynamiteOnly;

    public override void TakeDamage(int amount)
    {
		// The flash and sound play on every hit, even one ignored during invulnerability or after
		// death.
		base.TakeDamage(amount);

		BaseMaterialModifier materialModifier = gameObject.GetComponent<BaseMaterialModifier>();

		if (materialModifier)
		{
			materialModifier.ActivateFlashing(Globals.sRed, 1, 0.2f);
		}
		else
		{
			Debug.LogError("The object " + gameObject.name + " is trying to flash when it is hit, but there is no BaseMaterialModifier script attached!");
		}
		
		Globals.PlaySound(GnomadSound.M_SMACK, Globals.GetMenuAudioSource(), false);
    }
	
	public void OnZeroHealth()
	{
		// OnZeroHealth is sent by the base class when health reaches zero.
		gameObject.renderer.enabled = false;
		gameObject.active = false;
		Globals._game._destructibleObjects.Remove(this);
		
		if (_onDeathParticleEffect != null)
		{
			// Effects are parented to this object's parent, not to this object, because this
			// object is deactivated just above.
			GameObject particles = Globals.CreateEffect(_onDeathParticleEffect, transform.position);

			if (transform.parent != null)
				particles.transform.parent = transform.parent;
		}
		
		if (_afterDeathParticleEffect != null)
		{
			GameObject particles = Globals.CreateEffect(_afterDeathParticleEffect, transform.position);

			if (transform.parent != null)
				particles.transform.parent = transform.parent;
		}

		if (_gearDestroyAnimationObj != null)
		{
			// if we have an animation gameobject associated with this one it means
			// we should trigger that animation when this object dies (as it is a gear)
			_gearDestroyAnimationObj.DestroyGear(isLeftGear);
		}
		
		
		Globals.PlaySound(GnomadSound.W_GEARDESTRUCTION, Globals.GetMenuAudioSource(), false);
	}
}
