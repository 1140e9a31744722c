/// <summary>
/// A closed float interval whose constructor orders its two ends, so Range(5, 2) has Min 2 and Max
/// 5. Contains includes both ends, and T gives a clamped 0..1 position.
/// </summary>
public struct Range 
{
	private float _min;
	private float _max;

	public Range(float value1, float value2)
	{
		_min = value1 <= value2 ? value1 : value2;
		_max = value1 <= value2 ? value2 : value1;
	}

	public bool Contains(float value)
	{
		return _min <= value && value <= _max;
	}

	public float Min
	{
		get { return _min; }
	}

	public float Max
	{
		get { return _max; }
	}

	public float Delta
	{
		get { return _max - _min; }
	}

	public float T(float value)
	{
		return Gnomath.Unlerp(this, value);
	}
}
