/*
 * Scales a particle emitter's emission by a damage fraction, starting with no emission at all.
 */
using UnityEngine;

public class BlockDamageSmoke : MonoBehaviour {

	ParticleEmitter _smoke;
	float _originalEmission;
	
	void Awake()
	{
		_smoke = particleEmitter;
		_originalEmission = _smoke.maxEmission;
		_smoke.minEmission = 0.0f;
		_smoke.maxEmission = 0.0f;
	}
	
	public void UpdateEmission( float percentage )
	{
        if( _smoke )
		{
		    // For example, an original 20 at 0.5 sets both min and max emission to 10.
		    float maxEmission = _originalEmission * percentage;
		    _smoke.minEmission = maxEmission;
		    _smoke.maxEmission = maxEmission;
		}
    }
}
