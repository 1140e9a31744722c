using UnityEngine;

/// <summary>
/// Applies fixed damage every interval until the duration ends, then removes itself.
/// </summary>
public class DamageOverTime : MonoBehaviour {

	// DMG per tick
	public float _damageTimeInterval=0.3f;
	public int _damageAmount=1;
	
	// In Seconds, total time DMG applied for
	public float _duration=3;

	private float _startTime;
	private float _lastDamage;
	protected HitPoints _hitPoints;
	
	// Use this for initialization
	protected virtual void Start () {
		float t = Time.time;
		_startTime = t;
		_lastDamage = t;
		
		_hitPoints = GetComponent<HitPoints>();
		if (!_hitPoints){
		}
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		// destroy ourselves at the end
		if (Time.time - _startTime > _duration){
			destroyComponent();
		}else
		// again if enough time has passed ...
		if (Time.time - _lastDamage > _damageTimeInterval){
			_lastDamage = Time.time;
			ApplyDamage(_damageAmount);
		}
	}

	protected virtual void destroyComponent(){
		Destroy(this);
	}

	virtual public void ApplyDamage(int amount){
		_hitPoints.TakeDamage(amount);
	}

	/// <summary>
	/// Restarts both the duration and the tick timer.
	/// </summary>
	public void Reset(){
		float t = Time.time;
		_startTime = t;
		_lastDamage = t;
	}

	public void RefreshDuration(){
		// Extends the duration only; the tick timer keeps its rhythm.
		_startTime = Time.time;
	}
}
