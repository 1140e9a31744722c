using UnityEngine;

/// <summary>
/// Base for kill and revive status: DEAD -&gt; REVIVING -&gt; ALIVE, with the death trigger marking
/// where the body lies.
/// </summary>
public class PlayerKillableControls : MonoBehaviour {
	public PlayerAnimations _animations;
	public GameObject _deathTrigger;
	
	protected PlayerHitPoints _hitPoints;
	protected Mover _mover; // Is this needed?
	protected AudioSource _audioSource;
	
	public enum PlayerStatus {ALIVE, DEAD, REVIVING};
	protected PlayerStatus _playerStatus = PlayerStatus.ALIVE;
	public PlayerStatus playerStatus {
		get {return _playerStatus; }
	}
	
	private void Awake () {
		_hitPoints = GetComponent<PlayerHitPoints>();
		_mover = _animations.GetComponent<Mover>();
	}
	
	// Use this for initialization
	protected void Start () {
		_audioSource = GetComponentInChildren<AudioSource>();
		_deathTrigger.active = false;
	}
	
	protected void Update() {
		if(_playerStatus == PlayerStatus.REVIVING) {
			// Becomes ALIVE only after hit points report living, so the status follows the revive
			// timer finishing.
			if(_hitPoints.IsDead() == false) {
				//We're still alive and our health isn't dropping - revive
				_playerStatus = PlayerStatus.ALIVE;
				_deathTrigger.active = false;
				
				//We have to ignore collisions with enemies here rather than in Revive because we need it to persist
				//for while the player is being put back together otherwise they'll just fall straight through
				//them. SAD. It kind of works out, as it prevents POST-revival funny business
				if(_animations.collider) {
					foreach(Enemy e in Globals._game.Director._enemies) {
						// Turns enemy collisions back on, which RigorMortis switched off at death.
						Physics.IgnoreCollision(_animations.collider, e.gameObject.collider,false);
					}
				}
				_animations.transform.localRotation = Quaternion.Euler(0, 90, 0);
							
				//Add some safeguard here to make sure we actually -have- a mover
				if(_mover) {
					_mover.Reset();
				}
			}
		}
	}

	public void ShowReviveMeter() {
		if(_playerStatus == PlayerStatus.DEAD) {
			_hitPoints.SwitchToReviveMeter();
		}
	}
	
	/// <summary>
	/// Only a DEAD player can start reviving, so a repeated Revive message does not restart the
	/// timer.
	/// </summary>
	public void Revive() {
		if(_playerStatus == PlayerStatus.DEAD) {
			_playerStatus = PlayerStatus.REVIVING;
			_hitPoints.StartReviving();
		}
	}
	
	public virtual bool MonsterAttack(int damage, Vector3 attackerLocation, Enemy attacker) {
		_hitPoints.TakeDamage(damage);
		_animations.PlayAnimation(PlayerAnimations._getHitAnimationName);
		
		if(_hitPoints.GetHealth() <= 0) {
			return true;
		}
		return false;
	}
	
	protected virtual void OnZeroHealth() {
		//Streamlining
		GetComponentInChildren<PlayerAnimations>().PlayDeathAnimation();
		
		_playerStatus = PlayerStatus.DEAD;
		Globals.PlaySound(GnomadSound.PL_DIE, _audioSource, false);
		RigorMortis();
	}
	
	public virtual void Revived(){
	// Noop
	}
	
	public void OnHitTrigger(Collider other) {
		// Landing on the floor reruns RigorMortis so the death trigger follows the body to where
		// it rests.
		if(_playerStatus == PlayerStatus.DEAD && other.GetComponent<FloorSensor>()) {
			RigorMortis();
		}
	}
	
	protected void RigorMortis() {
		//Using the deathtrigger as an indicator of the current rest position of the player
		_deathTrigger.active = true;
		//Ignore displaced rigidBody
		if(_animations.collider) {
			foreach(Enemy e in Globals._game.Director._enemies) {
				Physics.IgnoreCollision(_animations.collider, e.gameObject.collider);
			}
		}
		
		//This doesn't work the final time, so it's redundant, which suggests a greater problem... anyway!
		_deathTrigger.transform.position = new Vector3(_deathTrigger.transform.position.x,
			_deathTrigger.transform.position.y, 0);
	}
	
	//Call This before the player actually revives, and wait for it to be killed if this method worked
	public void InterruptReviving() {
		// Only an active revive is cancelled; this drops back to DEAD and resets the timer and
		// icon.
		if(_playerStatus == PlayerStatus.REVIVING) {
			_playerStatus = PlayerStatus.DEAD;
			_hitPoints.InterruptReviving();
		}
	}
}
