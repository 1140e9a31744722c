/*
 * Fades a GUIText between FadingObject's minimum and maximum alpha on real time. It fades in over
 * _fadeTime after _lastUpdateTime, holds, then fades out over the last _fadeTime of _displayTime.
 * Setting _lastUpdateTime again restarts the cycle.
 */
using UnityEngine;

public class FadingText : FadingObject
{
    private void Awake()
    {
        _lastUpdateTime = Time.realtimeSinceStartup;
    }

    protected override void SetAlpha( float alpha )
    {
        guiText.material.color = new Color( guiText.material.color.r,
                                              guiText.material.color.g,
                                              guiText.material.color.b, alpha );
    }

    protected void Update()
    {
        if( Time.realtimeSinceStartup < _lastUpdateTime + _fadeTime ) //fade in
        {
            float interpValue = ( Time.realtimeSinceStartup - _lastUpdateTime ) / _fadeTime;

            // This is a linear blend where 0 gives _minAlpha and 1 gives _maxAlpha. For example,
            // min 0.2 and max 1 at 0.5 give 0.6.
            SetAlpha( interpValue * _maxAlpha + ( 1.0f - interpValue ) * _minAlpha );
        }
        else if( Time.realtimeSinceStartup > _lastUpdateTime + _displayTime - _fadeTime ) //fade out
        {
            // Clamping at zero keeps the alpha from dropping below _minAlpha once the display time
            // has passed.
            float interpValue = Mathf.Max( 0.0f, ( _lastUpdateTime + _displayTime - Time.realtimeSinceStartup ) / _fadeTime );

            SetAlpha( interpValue * _maxAlpha + ( 1.0f - interpValue ) * _minAlpha );

            if( interpValue <= 0.0f )
            {
                // Zeroing the time keeps this branch running, which holds the text at _minAlpha.
                _lastUpdateTime = 0.0f;
            }
        }
    }
}
