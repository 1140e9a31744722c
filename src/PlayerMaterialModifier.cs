using UnityEngine;

/*
 * This is a special-case material modified used specifically for changing the glowness of the player
 * node based on whether or not they are currently dead (i.e., fade in if they are coming back in).
 */
public class PlayerMaterialModifier : BaseMaterialModifier
{
	private static string GlowSliderName  = "_BaseGlow";
	private static string AdditiveColorName = "_NPSColor";
	
	public void DeactivateFlashing()
	{
        _waitingToStop = true;
	}
	
	// Stop the glow.
	protected override void StopGlow()
	{
		_renderer.material.SetColor(AdditiveColorName, Color.white);
	}
	
	// Apply rough glow on material
	protected override void ApplyGlow(float ramp) 
	{
		// A ramp of 0 gives plain white and a ramp of 1 the full flashing colour; the glow slider
		// follows the same ramp.
		_renderer.material.SetColor(AdditiveColorName, _flashingColor*ramp + Color.white*(1 - ramp));
        _renderer.material.SetFloat(GlowSliderName, ramp);
   	}
}
