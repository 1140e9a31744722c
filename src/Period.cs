using UnityEngine;
using System.Collections;

/// <summary>
/// A time span measured by a chosen clock, with an optional callback run once after it ends.
/// </summary>
public class Period {
	public delegate float TimeGetter();
	public delegate void VoidCallback();

	private TimeGetter _timeGetter;
	private Range _lifetime;
	private Period _queuedPeriod;
	private VoidCallback _queuedCallback;
	private bool _manuallyExpired;

	public Period(TimeGetter timeGetter, Range lifetime)
	{
		_timeGetter = timeGetter;
		_lifetime = lifetime;
	}

	public static Period TimePeriod(float duration)
	{
		return PeriodFromNow(new TimeGetter(GetTime), duration);
	}

	public static Period FixedTimePeriod(float duration)
	{
		return PeriodFromNow(new TimeGetter(GetFixedTime), duration);
	}

	public static Period InactivePeriod
	{
		get
		{
			// Both ends at float.MinValue, so the game time never lies inside it and IsActive is
			// always false.
			return new Period(new TimeGetter(GetTime), new Range(float.MinValue, float.MinValue));
		}
	}

	private static Period PeriodFromNow(TimeGetter timeGetter, float duration)
	{
		// The clock is read once here, so the period begins at the moment it is created.
		float now = timeGetter();
		return new Period(timeGetter, new Range(now, now + duration));
	}

	private static float GetTime()
	{
		return Time.time;
	}

	private static float GetFixedTime()
	{
		return Time.fixedTime;
	}

	/// <summary>
	/// Returns where t is in the period. If t is before the period, 0. If t is after the period, 1.
	/// </summary>
	public float T
	{
		get
		{
			return _lifetime.T(_timeGetter());
		}
	}

	/// <summary>
	/// Returns whether the period is currently active.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return !_manuallyExpired && _lifetime.Contains(_timeGetter());
		}
	}

	public void Update()
	{
		// The callback fires on the first Update after the span ends, then is cleared so it runs
		// only once. A period ended by Expire never fires its callback.
		if (!_manuallyExpired && _timeGetter() > _lifetime.Max && _queuedCallback != null)
		{
			_queuedCallback();
			_queuedCallback = null;
		}
	}

	/// <summary>
	/// Queue up the next period in the chain to occur after this one, and assign it a duration. 
	/// The queued period starts when this one ends.
	/// </summary>
	public void QueuePeriodOnComplete(Period periodToQueue, float duration)
	{
		// The queued period begins at this period's end, not at the time of queuing, and it keeps
		// its own clock.
		periodToQueue.SetRange(new Range(_lifetime.Max, _lifetime.Max + duration));
		_queuedPeriod = periodToQueue;
	}

	/// <summary>
	/// Queue up the callback that Update calls once this period is no longer active.
	/// </summary>
	public void QueueCallbackOnComplete(VoidCallback callback)
	{
		_queuedCallback = callback;
	}

	/// <summary>
	/// Ends the period now; its queued callback is dropped.
	/// </summary>
	public void Expire()
	{
		_manuallyExpired = true;
	}

	private void SetRange(Range range)
	{
		_lifetime = range;
	}
}
