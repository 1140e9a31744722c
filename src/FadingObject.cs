/*
 * Fades an element's alpha: Start sets _minAlpha, and Update leaves alpha alone for _displayTime
 * seconds after _lastUpdateTime, then fades from _maxAlpha to _minAlpha over _fadeTime seconds
 * through the abstract SetAlpha.
 */
using UnityEngine;

public abstract class FadingObject : MonoBehaviour
{
    /// <summary>
    /// The time of the last update.
    /// </summary>
    protected float _lastUpdateTime = 0.0f;

    public float _width = .1f;
    public float _height = .01f;
    public float _minAlpha = .3f;
    public float _maxAlpha = .9f;
    public float _displayTime = 1.0f;
    public float _fadeTime = 1.0f;

    protected abstract void SetAlpha( float alpha );

    protected void Start()
    {
        SetAlpha( _minAlpha );
    }

    protected void Update()
    {
        if ( Time.time > _lastUpdateTime + _displayTime )
        {
            if ( Time.time < _lastUpdateTime + _displayTime + _fadeTime )
            {
                // alphaTime runs from 0 to 1 across the fade. With the defaults and
                // _lastUpdateTime 0, a Time.time of 1.5 gives 0.5, so alpha is .3*.5 + .9*.5 = .6.
                float alphaTime = ( Time.time - ( _lastUpdateTime + _displayTime ) ) / _fadeTime;
                SetAlpha( ( alphaTime * _minAlpha ) + ( 1 - alphaTime ) * _maxAlpha );
            }
            else
            {
                SetAlpha( _minAlpha );
                _lastUpdateTime = 0;
            }
        }
    }
}
