using UnityEngine;

/// <summary>
/// Flashes a renderer's color between its original and a flash color with a sine ramp.
/// </summary>
public class BaseMaterialModifier : MonoBehaviour {

	public bool _isFlashing;
	public Renderer _renderer;

	Color _originalColor;
	protected Color _flashingColor;
	protected float _flashingPeriodHalfLength;
	protected float _flashingPower;
	protected bool _flashingIncrease;
	protected float _flashingTimeDelta;
	protected bool _waitingToStop;
	protected int _timesToFlash;

	// This is so that we highlight repsect to a child in renderer.material. If the highlight material is still on the kids, the shader gets destroyed
	// we need this for parents to be able to highlight their children items
	void Awake(){
		if (!_renderer){
			// Falls back to this object's renderer when no other one was assigned.
			_renderer = renderer;
		}
	}
	// this is very ?guessy?, we should have some kind
	// of reliable check to determine which one it is
	private Color MaterialColor{
		get{
			// Uses _Color when the shader has it, otherwise _TintColor.
			if (_renderer.material.HasProperty("_Color")){
				return _renderer.material.color;
			}else{
				return _renderer.material.GetColor("_TintColor");
			}

		}
		set{
			if (_renderer.material.HasProperty("_Color")){
	            _renderer.material.color = value;
	        }else{
	            _renderer.material.SetColor("_TintColor", value);
	        }
		}
	}

	public float Period{
		set{_flashingPeriodHalfLength = value;}
	}

	public void ActivateFlashing(Color color, float power, float periodHalfLength, int timesToFlash = 1){
		// The colour to return to is only taken when no flash is running, so it is never a flash colour.
		if (!_isFlashing){
			_originalColor = MaterialColor;
			_flashingTimeDelta = 0.0f;
			_flashingIncrease = true;
		}
		_flashingColor = color;
		_flashingPower = power;
		_flashingPeriodHalfLength = periodHalfLength;
		_timesToFlash = timesToFlash;
		_waitingToStop = false;
		_isFlashing = true;
	}

	protected virtual void StopGlow(){
		MaterialColor = _originalColor;
	}

	protected virtual void ApplyGlow(float ramp){
		MaterialColor = _flashingColor*ramp + _originalColor*(1-ramp);
	}

	void Update(){
		if (_isFlashing){
			if (_flashingIncrease){
				_flashingTimeDelta += Time.deltaTime;
			}else{
				_flashingTimeDelta -= Time.deltaTime;
			}

			// calculate the bloom pattern
			float bloomRampPercentage = Mathf.Sin(_flashingTimeDelta/_flashingPeriodHalfLength * Mathf.PI/2);
			// Power over 1 saturates early; the clamp keeps the blend in 0..1.
			float ramp = Mathf.Clamp01(_flashingPower * bloomRampPercentage);
			ApplyGlow(ramp);

			// if we are hitting the max length change
			if (_flashingTimeDelta >= _flashingPeriodHalfLength){
				_flashingTimeDelta = _flashingPeriodHalfLength;
				_flashingIncrease = false;
			}
			// if we are hitting the min length change
			if (_flashingTimeDelta <= 0){
				// make sure we don't go below 0
				_flashingTimeDelta = 0.0f;
				_flashingIncrease = true;
				// deactivate material change
				_timesToFlash --;
				if (_waitingToStop || _timesToFlash < 1){
					_isFlashing = false;
					StopGlow();
				}
			}
		}
	}
}
