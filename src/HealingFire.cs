using UnityEngine;

/// <summary>
/// Script to grow the healing fire based on the amount of healing
/// </summary>
public class HealingFire : MonoBehaviour {

    public ParticleEmitter _cross;

    private float _maxEmit;

	// Use this for initialization
	void Awake () {
        _cross = particleEmitter;

        // The prefab's starting emission is the reference for a scale of 1.
        _maxEmit = _cross.maxEmission;
	}

    /// <summary>
    /// The larger this scale, the larger the emission
    /// </summary>
    public void UpdateEmitAmt( float emitScale )
    {
        if (_cross)
        {
            float emitAmt = emitScale * _maxEmit;

            if (_cross.emit)
            {
                _cross.minEmission = Mathf.Max(_cross.minEmission, emitAmt);
                _cross.maxEmission = Mathf.Max(_cross.maxEmission, emitAmt);
            }
            else
            {
                // When idle, the first call sets both bounds exactly, so a weaker heal can restart
                // the fire smaller than before.
                _cross.minEmission = emitAmt;
                _cross.maxEmission = emitAmt;
                _cross.emit = true;
            }
        }
    }
}
