/*
 * Counts players standing in this trigger, keyed by player number. Each frame it sends
 * ShowReviveMeter upward if any living player in range has this object as their revive target, and
 * InterruptReviving otherwise, so one of the two messages is sent every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeathTrigger : MonoBehaviour
{
    private List<int> _playersWithinReviveDistance = new List<int>();

    void Update()
    {
        bool isTryingToRevive = false;
        foreach (int playerNum in _playersWithinReviveDistance)
        {
            Player player = Globals._players[playerNum];
            if (!player._gameInfo._isDead && player._mover.PlayerControls && 
                player._mover.PlayerControls.ReviveTarget == gameObject)
            {
                isTryingToRevive = true;
            }
        }
        if (isTryingToRevive)
        {
            SendMessageUpwards("ShowReviveMeter");
        }
        else
        {
            SendMessageUpwards("InterruptReviving");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Mover mover = other.GetComponent<Mover>();
        if (mover && mover.PlayerControls)
        {
            // The same number can be added more than once if the player enters again through
            // another collider.
            _playersWithinReviveDistance.Add(mover.PlayerControls._playerNumber);
        }
    }

    void OnTriggerExit(Collider other)
    {
        Mover mover = other.GetComponent<Mover>();
        if (mover && mover.PlayerControls)
        {
            // RemoveAll drops every copy of the player's number, so one exit clears them from
            // range.
            _playersWithinReviveDistance.RemoveAll(item => item == mover.PlayerControls._playerNumber);
        }
    }
}
