/*
 * Fades a colour and blur glow in and out on a renderer's material through four states, advanced
 * once per frame. Glow ramps the strength up at _glowActivationSpeed per second. InstantGlow jumps
 * straight to full. StopGlow fades from full down to zero and then clears. Update only chooses
 * which overridable apply method writes the material, so a subclass changes how colour is written
 * without touching the timing.
 */
using UnityEngine;

public class Glower : MonoBehaviour 
{
	protected enum GlowState
	{
		RAMP_UP,
		COOL_DOWN,
		FULL_GLOW,
		NO_GLOW
	}
	
	protected Renderer _glowRenderer;
	protected Color _idealColor;
	protected float _alpha;

	protected GlowState _myState = GlowState.NO_GLOW;
	protected float _glowRamp;
	public float _glowActivationSpeed = 5;

	/// <summary>
	/// These are shader property names; FullBodyGlower switches the colour one to "_Color".
	/// </summary>
	protected string colorName = "_TintColor";
	protected string blurName = "_Blur";

	void Start ()
	{
		_glowRenderer = GetComponent<MeshRenderer>();
		if(!_glowRenderer)
		{
			_glowRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		}

		_glowRenderer.enabled = true;

		_glowRenderer.material.SetColor(colorName, new Color(0, 0, 0, 0));

		_glowRenderer.material.SetColor(blurName, new Color(0, 0, 0, 0));
	}

	public void Glow(Color color, float strength)
	{
		_idealColor = color;
		_alpha = strength;
		// _glowRamp is not reset here, so a glow restarted during a cooldown rises from wherever
		// the fade had reached.
		_myState = GlowState.RAMP_UP;
	}

	public void InstantGlow(Color color, float strength)
	{
		_idealColor = color;
		_alpha = strength;
		_glowRamp = 1.0f;
		_myState = GlowState.FULL_GLOW;
	}

	public void StopGlow()
	{
		// Nothing glows, so there is nothing to cool down.
		if(_myState == GlowState.NO_GLOW) return;
		_myState = GlowState.COOL_DOWN;
		// This jumps to 1 even during a partial ramp-up, so the fade always starts from full
		// strength.
		_glowRamp = 1.0f;
	}

	public virtual void ApplyFullColor()
	{
		_glowRenderer.material.SetColor(colorName, new Color(_idealColor.r, _idealColor.g, _idealColor.b, _alpha));

		_glowRenderer.material.SetColor(blurName, new Color(0 , 0, 0, _alpha));
	}

	public virtual void ApplyNoColor()
	{
		_glowRenderer.material.SetColor(colorName, new Color(0 , 0, 0, 0));
		_glowRenderer.material.SetColor(blurName, new Color(0 , 0, 0, 0));
	}

	public virtual void ApplyRampColor(float ramp)
	{
		// Both the tint alpha and the blur alpha scale with the ramp; strength 0.8 at ramp 0.5
		// gives alpha 0.4.
		_glowRenderer.material.SetColor(colorName, new Color(_idealColor.r, _idealColor.g, _idealColor.b, _alpha * ramp));
		_glowRenderer.material.SetColor(blurName, new Color(0, 0, 0, _alpha * ramp));
	}

	public void Update()
	{
		if(_myState == GlowState.NO_GLOW) return;

		if(_myState == GlowState.FULL_GLOW)
		{
			ApplyFullColor();
		}
		else if(_myState == GlowState.RAMP_UP)
		{
			// At speed 5 and 60 fps each frame adds about 0.083, so full glow arrives after
			// roughly 0.2 s.
			_glowRamp += Time.deltaTime * _glowActivationSpeed;
			if(_glowRamp >= 1.0f)
			{
				_glowRamp = 1.0f;
				ApplyFullColor();
				_myState = GlowState.FULL_GLOW;
			}
			else
			{
				ApplyRampColor(_glowRamp);
			}
		}
		else if(_myState == GlowState.COOL_DOWN)
		{
			_glowRamp -= Time.deltaTime * _glowActivationSpeed;
			if(_glowRamp <= 0.0f)
			{
				// The ramp may have gone below zero, but clearing writes exact zero colours, so
				// the overshoot never reaches the material.
				ApplyNoColor();
				_myState = GlowState.NO_GLOW;
			}
			else
			{
				ApplyRampColor(_glowRamp);
			}
		}

	}
}
