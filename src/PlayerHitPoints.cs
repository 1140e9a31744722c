/*
 * Tracks a player's health on top of HitPoints, driving the low-health flashing, passive
 * regeneration and a timed revive with an on-screen spinner. When TakeDamage or Kill brings health
 * to zero, a revive display showing the arrow image goes up and OnZeroHealth is sent.
 * StartReviving stamps a start time. FixedUpdate uses it to step through _reviveImages and, once
 * _reviveTime has passed, restores health and sends Revived upward. InterruptReviving clears that
 * time and puts the arrow back. Update removes the display whenever health is above zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerHitPoints : HitPoints {
	private float _minFlashFrequency = 1.0f;
	private float _maxFlashFrequency = 5.0f;
	private float _warningHealthAmount = 0.4f;
	private float _criticalHealthAmount = 0.1f;
	
	public PlayerMaterialModifier _materialModifier;
	public HealthBar _healthBar;
	
	public float _lowHealthFlashPower = 0.5f;
	public Color _lowHealthFlashColor = Globals.sRed;
	public float _lowHealthFlashPeriod = 0.2f;
	public float _reviveTime = 3;
	
	private float _reviveTimeStart;
	private GameObject _reviveDisplay;
	private ButtonImage _BButtonInstance;
	private GameObject _playerModel;
	public Texture2D _arrowImage;
	public List<Texture2D> _reviveImages;
	
	public bool DEBUG_INVINCIBILITY = false;
	
	private float _timeSinceLastHit;
	
	private float _healthFloat;
	/// <summary>
	/// Collects fractional regeneration. Once the value passes 1 or -1, its whole part moves into
	/// the integer _health and the fraction stays here: 0.7 plus 0.6 makes 1.3, which adds 1 to
	/// _health and keeps 0.3.
	/// </summary>
	private float HealthFloat {
		get {
			return _healthFloat;
		}
		set {
			// This runs before _health changes below, so the flash period reflects the health from
			// before this transfer.
			SetFlashFrequency();
			_healthFloat = value;
			if(_healthFloat > 1 || _healthFloat < -1) {
				int wholePart = (int) _healthFloat;
				_health += wholePart;
				
				//Check if we were near death before adding health and tell the materialmodifier we aren't anymore
				if(_health-wholePart <= _warningHealthAmount*_maxHealth && _health > _warningHealthAmount*_maxHealth && _materialModifier) {
					_materialModifier.DeactivateFlashing();
				}
				_healthFloat -= wholePart;
			}
		}
	}
	
	public bool _killOnStartup;

	
	protected override void Awake() {
		base.Awake();
		PlayerMovement pm = gameObject.GetComponentInChildren<PlayerMovement>();
		if(pm) {
			_playerModel = pm.gameObject;
		}
		else {
			_playerModel = gameObject;
		}
	}
	
	protected void Start() {
		// Deals _startinghealth as damage, so a player whose health equals that value starts on
		// the revive meter.
		if(_killOnStartup) {
			TakeDamage(_startinghealth);
		}
	}
	
	void Update() {
		if(_health > 0) {
			DestroyReviveIcon();	
		}
	}
	
	public override void TakeDamage(int amount) {
		// Hits are ignored while invulnerable or already at zero, so OnZeroHealth is broadcast
		// once per death.
		if(DEBUG_INVINCIBILITY == false && _invulnerable == false && _health > 0) {
			_health = _health - amount;
			SetFlashFrequency();
			
			//Check if we are near death and tell the materialmodifier to use critical hit colors
		    if(_health+amount > _warningHealthAmount*_maxHealth && _health <= _warningHealthAmount*_maxHealth 
			  && _materialModifier) {
				_materialModifier.ActivateFlashing(_lowHealthFlashColor, _lowHealthFlashPower, _lowHealthFlashPeriod, 100);
			}
		
			if(_health <= 0) {
				_health = 0;
				PutUpReviveMeter();
				
				//Deactivate that stupid material modifier
				if(_materialModifier) {
					_materialModifier.DeactivateFlashing();
				}
				BroadcastMessage("OnZeroHealth");
			}
			_timeOfLastHit = Time.time;
			_timeSinceLastHit = 0;
			// Invulnerability starts only if _invulnerabilityTime is positive. FixedUpdate clears
			// it once _timeSinceLastHit exceeds that time.
			_invulnerable = _invulnerabilityTime > 0;
		}
	}
	
	private void PutUpReviveMeter() {
		DestroyReviveIcon();
		
		//God I hope this works... I can't test it.		
		_reviveDisplay = ButtonImage.PrepGUIImage("ReviveSpinner", _reviveImages[0], new Vector2(0, 0), 1);
		_reviveDisplay.transform.parent = _playerModel.transform;
		SwitchBacktoArrow();
		
		_BButtonInstance =((GameObject) Instantiate(Globals._namedVariables["B"].GetValueGameObject())).GetComponent<ButtonImage>();
		_BButtonInstance.transform.localScale = Vector3.zero;
		_BButtonInstance.transform.parent = _reviveDisplay.transform;
		_BButtonInstance.transform.localPosition = new Vector3(0, 0, 2000);
	}
	
	public override void Kill() {
		if(_health > 0) {
			_health = 0;
			PutUpReviveMeter();
			SendMessage("OnZeroHealth");
		}
	}
	
	protected override void FixedUpdate() {
		_timeSinceLastHit += Time.deltaTime;
	    if(_timeSinceLastHit > _invulnerabilityTime) {
			_invulnerable = false;
		}
		else {
			_invulnerable = true;
		}	
		//Add new health if we are past regen enable time.
		if(Time.time > _healthRegenEnableTime && _timeSinceLastHit > _healthRegenDelay && _health < _maxHealth &&  _health > 0) {
			float regen = _healthRegenRate*Time.deltaTime;
			HealthFloat += regen;
			if(_health >= _maxHealth) {
				_health = _maxHealth;
			}
			
			if(_healthBar) {
				_healthBar.IsFlashing = true;
			}
		}
		else {
			if(_healthBar) {
				_healthBar.IsFlashing = false;
			}
		}
		
		if(_reviveTimeStart > 0) {
			if(Time.time  > _reviveTimeStart+_reviveTime) { //If we are done reviving
				// This is integer division: max 7 gives 3, and max 1 gives 0, which Max raises to
				// 1.
				_health = Mathf.Max(1,_maxHealth/2); //Revive with at least 1 hp, half our maximum health otherwise
				gameObject.SendMessageUpwards("Revived");
				DestroyReviveIcon();
				_reviveTimeStart = 0; //Make the revive method work again.
			}
			else { //If we aren't done reviving yet
			// The frame is the elapsed fraction times the image count, capped at the last frame.
			// With 3 s and 4 images, 1.6 s gives (1.6/3)*4 = 2.13, which is frame 2.
			_reviveDisplay.guiTexture.texture = _reviveImages[Mathf.Min(_reviveImages.Count-1, (int) (( (Time.time - _reviveTimeStart)/_reviveTime)*_reviveImages.Count))];
			}
			
		}
		if(_reviveDisplay) {
			SetReviveDisplayLocation();
		}
	}
	
	private void SetReviveDisplayLocation() {
		if(_reviveDisplay) {
			Vector3 goodLoc = DynamicText.GetScreenCoordinates(_playerModel.GetComponentInChildren<CenterMarker>().transform.position);
			// Each step moves the display a sixth of the way toward the CenterMarker's screen
			// point, so it trails the model smoothly.
			_reviveDisplay.transform.position = (goodLoc+5*_reviveDisplay.transform.position)/6f;
		}
	}
	
	public void SwitchToReviveMeter() {
		if(_reviveDisplay && _reviveDisplay.guiTexture) {
			_reviveDisplay.guiTexture.texture = _reviveImages[0];
		}
	}
	
	public void SwitchBacktoArrow() {
		_reviveDisplay.guiTexture.texture = _arrowImage;
	}
	
	public void DestroyReviveIcon() {
		if(_reviveDisplay) {
			Destroy(_reviveDisplay);
			_reviveDisplay = null;
		}
		if(_BButtonInstance) {
			Destroy(_BButtonInstance.gameObject);
			_BButtonInstance = null;
		}
	}
	
	public void StartReviving() {
		_reviveTimeStart = Time.time;
	}
	
	//Call this if the revive process is interrupted, not if it has succeeded!
	public void InterruptReviving() {
		if(_reviveDisplay) {
			SwitchBacktoArrow();
		}
		_reviveTimeStart = 0;
	}
	
	private void SetFlashFrequency() {
		if(_materialModifier) {
			// Flash period moves from 1 s at 10% health to 0.2 s at 40%, and stays within that range.
			_materialModifier.Period = Mathf.Clamp( 
				Mathf.Lerp(
					1.0f/_minFlashFrequency,
					1.0f/_maxFlashFrequency, 
					( _health-_criticalHealthAmount*_maxHealth)/(_warningHealthAmount*_maxHealth - _criticalHealthAmount*_maxHealth)			
				), 1.0f/_maxFlashFrequency, 1.0f/_minFlashFrequency);
		}

	}
	
	public override void SetHealth(int hp) {
		SetFlashFrequency();
		base.SetHealth(hp);
	}
	
	/// <summary>
	/// The arrow shows only while no revive is in progress, because reviving swaps in spinner
	/// frames. A missing display or texture logs an error but still allows revival.
	/// </summary>
	public bool IsRevivable() {
		if(_reviveDisplay) {
			if(_reviveDisplay.guiTexture) {
				return _reviveDisplay.guiTexture.texture == _arrowImage;	
			}
			else {
				Debug.LogError("We're allowing revival, but the spinner had no guiTexture, so something is fishy.");
				return true;
			}
		}
		else {
			Debug.LogError("We're allowing revival, but there was no spinner, so something is fishy.");
			return true;
		}
	}
}
