using UnityEngine;

/*
	This class deals with the raw details involved in health. It is subclassed to provide more specialized
	functions.
*/
public class HitPoints : MonoBehaviour
{
    public float _invulnerabilityTime;
    public int _startinghealth = 100;
    public float _healthRegenDelay;
    public float _healthRegenRate;
    public float DefendInterruptTime = 3.0f;

	protected bool _invulnerable;
	protected float _timeOfLastHit;
	protected float _healthRegenEnableTime = float.MinValue;

	public int _health;
	protected int _maxHealth;

    /**
     * Temporarily delays regeneration of health for this object
     */
    public void InterruptRegeneration(float timeToDisable)
    {
        // Max keeps the later of the current and requested resume times, so a short interruption
        // never cuts a longer one short.
        _healthRegenEnableTime = Mathf.Max(_healthRegenEnableTime, Time.time + timeToDisable);
    }

	protected virtual void Awake()
	{
		// A nonzero value set before Awake, for example by a subclass, is kept instead of the
		// starting health.
		if (_maxHealth == 0)
		{
			_maxHealth = _startinghealth;
		}

		_health = _maxHealth;
	}

	public int GetFullHealth()
	{
		return _maxHealth;
	}

	public void SetHealthBonus(int bonus)
	{
		// Only the cap changes; current health stays as it is until ToFullHealth or SetHealth is
		// called.
		_maxHealth = _startinghealth + bonus;
	}

	protected virtual void FixedUpdate()
	{
		float diff = Time.time - _timeOfLastHit;

		// Hits landing within _invulnerabilityTime seconds of the last hit are ignored by
		// TakeDamage.
		if (diff > _invulnerabilityTime)
		{
			_invulnerable = false;
		}
		else
		{
			_invulnerable = true;
		}
	}

	/*
		Kills the object regardless of health.
	*/
	public virtual void Kill()
	{
		if (_health > 0)
		{
			_health = 0;
			SendMessage("OnZeroHealth");
		}
	}

	public virtual void TakeDamage(int amount)
	{
		if (!_invulnerable)
		{
			if (_health > 0)
			{
				// Health is clamped to zero and OnZeroHealth is sent once, since later hits are
				// skipped while health is zero.
				_health -= amount;

				if (_health <= 0)
				{
					_health = 0;
					SendMessage("OnZeroHealth");
				}

				_timeOfLastHit = Time.time;
				// The window starts at the hit, so another hit before the next physics step is
				// ignored too.
				_invulnerable = _invulnerabilityTime > 0;
			}
		}
	}

	public virtual void SetHealth(int hp)
	{
		// Zero or negative values are ignored, so this cannot be used to kill; Kill does that.
		if (hp > 0)
		{
			_health = hp;
		}
	}

	public void ToFullHealth()
	{
		_health = _maxHealth;
	}

	public int GetHealth()
	{
		return _health;
	}

	public bool IsInvulnerable()
	{
		return _invulnerable;
	}

	public bool IsDead()
	{
		return (_health == 0);
	}
}
