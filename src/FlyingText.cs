/*
 * A score label that rises for _riseTime, then flies to each object in _targets in turn while
 * shrinking to nothing, and is destroyed when the flight ends. Target positions are re-read every
 * frame through GetScreenCoordinates, so the flight follows moving targets. If any target has been
 * destroyed, the label destroys itself at once, both in SetValue and in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlyingText : DynamicText
{
    public float	_riseTime = 1.0f;
    public float	_riseSpeed = 0.05f;
    public float	_flyTime = 0.5f;
	
    /// <summary>
    /// Set from game time in Start, so all phases run on Time.time and pause with the time scale.
    /// </summary>
    protected float		_spawnTime;
    protected Vector3	_flyStartPosition;
    protected int		_currentTargetIndex;

    public List<GameObject> _targets = new List<GameObject>();
	
    public void SetTargets( List<GameObject> targets )
    {
        _targets = targets;
    }
	
    public void SetColor( Color color )
    {
        guiText.material.color = new Color( color.r, color.g, color.b, 1.0f );
    }

    public virtual void SetValue( string value, int playerNumber )
    {
        // This means that a player died, and this score gets destroyed
        // before it has a chance to update/destroy
        foreach( GameObject target in _targets )
        {
            if( target == null )
            {
                Destroy( gameObject );
                return;
            }
        }

        guiText.text = value;
    }

    private void Start()
    {
        base.Start();
        _spawnTime = Time.time;
    }
	
    private void Update()
    {
        //Stop updating if the targets have dropped out
        foreach( GameObject target in _targets )
        {
            if( target == null )
            {
                Destroy( gameObject );
                return;
            }
        }

        // The flight takes _flyTime per target. For example, 0.5 s with two targets takes 1 s.
        float flyTime = _flyTime*_targets.Count;
        float overallInterpValue;
        float interpValue;
        Vector3 startPos;
        Vector3 endPos;
        Vector3 finalPosition;

        // During the rise, the label moves up _riseSpeed viewport units per second, and its latest
        // spot becomes the flight's starting point.
        if( Time.time < _spawnTime + _riseTime )
        {
            startPos  = transform.position;
            endPos    = new Vector3 ( startPos.x, transform.position.y + _riseSpeed * Time.deltaTime, transform.position.z);
            finalPosition = endPos;
            
            transform.position = finalPosition;
            _flyStartPosition = finalPosition;
        }
        else if( _spawnTime + _riseTime <= Time.time && Time.time < _spawnTime+_riseTime+flyTime )
        {
            // Counts down from 1 to 0 across the whole flight and also shrinks the text to zero
            // scale.
            overallInterpValue = ( _spawnTime + _riseTime + flyTime - Time.time ) / flyTime;

            transform.localScale = new Vector3( overallInterpValue*_baseScale*_xToYRatio, overallInterpValue * _baseScale, 1 );

            // Splits the flight into legs. With two targets at index 0, the value is 2 × overall −
            // 1, so it runs from 1 to 0 as overall goes from 1 to 0.5. A negative value means the
            // leg is done, so the current target becomes the new start and the next target is
            // taken.
            interpValue = overallInterpValue*_targets.Count - (_targets.Count - 1 - _currentTargetIndex);
            if( interpValue < 0 )
            {
                _flyStartPosition = GetScreenCoordinates( _targets[_currentTargetIndex].transform.position );
                ++_currentTargetIndex;
                interpValue = 1;
            }

            endPos = GetScreenCoordinates( _targets[_currentTargetIndex].transform.position );
            // A value of 1 sits at the leg's start and 0 at its target.
            transform.position = _flyStartPosition * interpValue + ( 1.0f - interpValue )*endPos;

        }
        else
        {
            DestroyFlyingText();
        }
    }
}
