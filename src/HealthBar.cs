/*
 * Draws a player's health bar from the HitPoints on its parent. At full health it shows solid
 * colour for _displayTime after the last update, then fades from max to min alpha over _fadeTime.
 * While damaged and flashing it pulses between the health and regen colours. At zero health it
 * becomes transparent and skips redrawing. The texture is rebuilt only when health changes, and
 * the bar is placed by player number each frame.
 */
using UnityEngine;

public class HealthBar : StatusBar
{
    private PlayerControls _player;
    private HitPoints _hitPoints;
    private bool _isFlashing;
    private float _flashingStartTime;
    public float _regenHealthColorFlashRate;
    private Color _healthColor;
    public Color _regenColor;

    public bool IsFlashing
    {
        get
        {
            return _isFlashing;
        }
        set
        {
            // The start time is stamped only when flashing turns on, so the pulse phase is not
            // reset by repeated true assignments.
            if (value && !_isFlashing)
            {
                _flashingStartTime = Time.time;
            }
            _isFlashing = value;
        }
    }

    void Awake()
    {
        _player = transform.parent.gameObject.GetComponent<PlayerControls>();
        _hitPoints = transform.parent.gameObject.GetComponent<HitPoints>();
        base.Awake();
        _healthColor = _tex.color;
    }

    // Update is called once per frame
    void Update()
    {
        if (_hitPoints.GetHealth() == _hitPoints.GetFullHealth())
        {  
            if (Time.time > _lastUpdateTime + _displayTime)
            {
                if (Time.time < _lastUpdateTime + _displayTime + _fadeTime)
                {
                    // For example, with display time 2 and fade time 1, at 2.5 seconds after the
                    // update fade is 0.5 and the alpha is midway between max and min.
                    float fade = (Time.time - (_lastUpdateTime + _displayTime)) / _fadeTime;
                    _tex.color = new Color(_healthColor.r, _healthColor.g, _healthColor.b, fade * _minAlpha + (1 - fade) * _maxAlpha);
                }
                else
                {
                    _tex.color = new Color(_healthColor.r, _healthColor.g, _healthColor.b, _minAlpha);
                    // Zeroing the timestamp keeps the bar at minimum alpha on later frames until
                    // _lastUpdateTime is set again.
                    _lastUpdateTime = 0;
                }
            }
            else
            {
                _tex.color = _healthColor;
            }
        }
        else if (_hitPoints.GetHealth() > 0 && _isFlashing)
        {
            // Maps the sine to the range 0 to 1. At the start of flashing it is 0.5, an even mix,
            // and a full pulse lasts 2π divided by _regenHealthColorFlashRate seconds.
            float currentT = (Mathf.Sin((Time.time - _flashingStartTime) * _regenHealthColorFlashRate) + 1) / 2;
            _tex.color = _regenColor * currentT + _healthColor * (1 - currentT);
        }
        else if (_hitPoints.GetHealth() == 0)
        {
            _tex.color = new Color(_healthColor.r, _healthColor.g, _healthColor.b, 0);
            // Returning here skips both the texture update and the positioning while health is
            // zero.
            return;
        }

        int cur = _hitPoints.GetHealth();
        if (cur != _lastValue)
        {
            UpdateTexture(cur, _hitPoints.GetFullHealth());
        }
        _lastValue = cur;
        SetDimensions(_player.GetPlayerNumber());
    }
}
