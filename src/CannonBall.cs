using UnityEngine;

/*
	This class is responsible for anything regarding the way that cannon balls are shot from the player's firearm,
	how they interact with enemies, how they are destroyed, etc.
*/
public class CannonBall : Projectile
{
	public float _invulnerabilityTime = 0.2f;
	private bool _shootsMissiles = false;
	
	private GameObject _target;
    
	protected override void Start()
	{
		base.Start();
	}
	
	/*
		When cannon balls collide with an object, it is either destroyed or damages an enemy.
	*/
	protected override void OnTriggerEnter(Collider other)
	{
		// For the first _invulnerabilityTime seconds the base trigger handling is skipped, though
		// direct damage is still checked.
		if (Time.time > _creationTime + _invulnerabilityTime)
		{
			base.OnTriggerEnter(other);
		}
		
		if(CheckAndDoDamage(other))
		{
			destroyObject();
		}
	}

	public void SetMissileStatus(bool shootsMissiles)
	{
		_shootsMissiles = shootsMissiles;
	}
	
	// Sets the target towards which we should bend in our direction
	public void SetTarget(GameObject target) {
		this._target = target;
	}

	/*
		Determines how the cannon ball's position changes each frame in order to maintain the proper movement trajectory.
	*/
	protected override void FixedUpdate()
	{
		// Homing steers straight to the target at constant speed each physics step; without a
		// target the ordinary trajectory is used.
		if(this._shootsMissiles && this._target) {
		
			// Get our direction towards the target
			Vector3 toTarget = this._target.transform.position - this.transform.position;
			toTarget.Normalize();
			this.transform.position += this._speed * toTarget * Time.fixedDeltaTime;
						
			// Face our rotation appropriately
			if(this._myRotation == ProjectileRotationMode.MATCH_MOVEMENT_VECTOR) {
				// Rotation follows the actual displacement since the last step, and a zero step
				// leaves rotation unchanged.
				Vector3 direction = transform.position - _lastPosition;
				if(direction != Vector3.zero)
					transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
			_lastPosition = transform.position;

			// Stay on the same Z coordinate for any movement we do
			Vector3 pos;
			pos.x = this.transform.position.x;
			pos.y = this.transform.position.y;
			// Movement is kept on the z = 0 plane.
			pos.z = 0;
			this.transform.position = pos;
			
		} else {
		
			base.FixedUpdate();
			
		}
		
    }
}
