/*
 * Tints a whole mesh's own colour property toward the glow colour and back, so that "no glow"
 * restores the colour the material had at start rather than transparent black. It replaces the
 * three colour hooks of the base ramp state machine and uses no blur property.
 */
using UnityEngine;

public class FullBodyGlower : Glower 
{
	private Color _originalColor;

	// Use this for initialization
	void Start () 
	{
		colorName = "_Color";
		_glowRenderer = GetComponent<MeshRenderer>();
		if(!_glowRenderer)
		{
			_glowRenderer = GetComponent<SkinnedMeshRenderer>();
		}
		_glowRenderer.enabled = true;

		// Saved before ApplyNoColor runs, so later clears and every ramp blend fall back to this
		// starting colour.
		_originalColor = _glowRenderer.material.color;
		ApplyNoColor();
	}
	
	public override void ApplyFullColor()
	{
		_glowRenderer.material.SetColor(colorName, new Color(_idealColor.r, _idealColor.g, _idealColor.b, _alpha));
	}
	
	public override void ApplyNoColor()
	{
		_glowRenderer.material.SetColor(colorName, _originalColor);
	}
	
	public override void ApplyRampColor(float ramp)
	{
		float amountOriginal = 1.0f - ramp;
		// Ramp 0.25 gives 0.75 of the original colour plus 0.25 of the glow colour.
		_glowRenderer.material.SetColor(colorName, _originalColor * amountOriginal + new Color(_idealColor.r, _idealColor.g, _idealColor.b, _alpha) * ramp);
	}
}
