/*
 * Ramps the color alpha and blur alpha of each listed object's material from zero up to the values
 * read from the first object at start, and in pulse mode back down and up again without end. A
 * start time of zero marks a ramp as not running, so StartFadeIn or pulse mode sets one to begin.
 */
using UnityEngine;

/* FadeMaterial
 * Use this component to make an object and/or its children fade from black to normal once
 * StartFadeIn is called, or to pulse in and out continuously.
 */
public class FadeMaterial : MonoBehaviour
{
	public float _fadeDuration;
	public ParticleEmitter _emitter;
	public string _colorName = "_Color";
	public string _blurName = "_Blur";
	
	private Vector4 _baseColor;

	private float _baseBlur;
	
	private float _fadeStartTime;

	private float _decayStartTime;

	public bool _pulse;
	
	public System.Collections.Generic.List<GameObject> _objectsToFade = new System.Collections.Generic.List<GameObject>();
	
	private void Start()
	{
		if (_objectsToFade.Count > 0)
		{
			_baseColor = _objectsToFade[0].renderer.material.GetVector(_colorName);
			_baseBlur = _objectsToFade[0].renderer.material.GetColor(_blurName).a;
			
			foreach (GameObject g in _objectsToFade)
			{
				g.renderer.material.SetVector(_colorName, new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
				g.renderer.material.SetColor(_blurName, new Color(0.0f, 0.0f, 0.0f, 0.0f));
			}
		}
		
		if (_emitter)
		{
			_emitter.emit = false;
		}
	}
	
	private void Update()
	{
		if (_pulse) {
			if (_decayStartTime == 0 && _fadeStartTime == 0)
				_fadeStartTime = Time.time;
		}
		if (_fadeStartTime > 0 || _decayStartTime > 0)
		{
			float interpolatedValue = 0.0f;
			
            if (_fadeStartTime > 0) {
				// With a duration of 2, half a second after the start this is 0.25, so alpha is a
				// quarter of the base.
				interpolatedValue = Mathf.Clamp((Time.time - _fadeStartTime)/_fadeDuration, 0.0f, 1.0f);
			} else if (_decayStartTime > 0) {
                interpolatedValue = 1 - Mathf.Clamp((Time.time - _decayStartTime)/_fadeDuration, 0.0f, 1.0f);
			}
			
			foreach (GameObject g in _objectsToFade)
			{
				g.renderer.material.SetVector(_colorName, new Vector4(_baseColor.x, _baseColor.y, _baseColor.z, interpolatedValue * _baseColor.w));
				g.renderer.material.SetColor(_blurName, new Color(0.0f, 0.0f, 0.0f, interpolatedValue * _baseBlur));
			}
			
			// On reaching 1 without pulse, both times are zero and later frames leave the
			// materials at full value.
			if (interpolatedValue == 1) {
				_fadeStartTime = 0;
				if (_pulse)
					_decayStartTime = Time.time;
			} else if (interpolatedValue == 0) {
				_decayStartTime = 0;
			}
			
			if (_emitter)
			{
				// The emitter is turned on here and is not turned off by this component.
				_emitter.emit = true;
			}
		}
	}
	
	public void StartFadeIn()
	{
		_fadeStartTime = Time.time;
	}
}
