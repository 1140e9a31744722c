/*
 * Changes a named global float at a rate. Run adds value × the real time elapsed since the last
 * LateUpdate, so calls made every frame add about value per second.
 */
using UnityEngine;

public class IncrementDecrementEvent : MenuEvent
{
    public string _varToSet;
    public bool _discrete;

    protected float _currentTime;

    protected void LateUpdate()
    {
        _currentTime = Time.realtimeSinceStartup;
    }

    public override void Run( int playerNum, float value )
    {
        Globals._namedVariables[_varToSet].IncValueFloat( value*( Time.realtimeSinceStartup - _currentTime ) );
    }
}
