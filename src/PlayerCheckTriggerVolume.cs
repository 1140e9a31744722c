/*
 * Tracks, per player slot, whether each player overlaps this volume now and whether they ever
 * have, and answers any/all queries from those flags. FixedUpdate refreshes the flags from
 * bounding-box overlap with each player's mover collider and treats players on a catwalk as
 * outside. The query methods combine the flags with Globals._players, optionally ignoring dead
 * players. The four-slot arrays are allocated in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCheckTriggerVolume : TriggerVolume
{
	public bool[] _playerIsInVolume;
	public bool[] _playerHasBeenInVolume;
	public bool _countDeadPlayers;
	
	private void Start()
	{
		_playerIsInVolume = new bool[4];
		_playerHasBeenInVolume = new bool[4];
	}
	
	private void FixedUpdate()
	{
		foreach (KeyValuePair<int, Player> entry in Globals._players)
		{
			// Keys are 1-based, so player 1 uses slot 0. Players missing a mover or controls are
			// skipped and keep their previous flags.
			int index = (entry.Key - 1);
			
			if (entry.Value != null && entry.Value._mover != null && entry.Value._controls != null)
			{
				Collider playerCollider = entry.Value._mover.collider;
				// Compares axis-aligned bounds, not exact collider shapes.
				if (Gnomath.IntersectAABB(collider.bounds, playerCollider.bounds))
				{
					PlayerInsideVolume(playerCollider, index);
				}
				else
				{
					PlayerOutsideVolume(index);
				}
			}
		}
	}
	
	private void PlayerInsideVolume(Collider playerCollider, int index)
	{
		// A player on a catwalk inside the bounds is not inside.
		if (playerIsInAnyCatwalk(playerCollider.gameObject) == true)
		{
			PlayerOutsideVolume(index);
			return;
		}
		
		// The "has been" flag is never cleared in this class, so it stays true after the player
		// leaves.
		_playerIsInVolume[index] = true;
		_playerHasBeenInVolume[index] = true;
	}
	
	private void PlayerOutsideVolume(int index)
	{
		_playerIsInVolume[index] = false;
	}
	
	public bool AreAllPlayersInVolume()
	{
		// Cleared by any counted player. With no counted players (no players at all, or all dead
		// while dead players are excluded), the result is false rather than vacuously true. A
		// player with no game object also makes the answer false.
		bool nobodyAlive = true;
		foreach (KeyValuePair<int, Player> entry in Globals._players)
		{
			GameObject player = entry.Value._gameObject;
			if (player == null)
			{
				return false;
			}
			
			int index = entry.Key - 1;
			
			if (_countDeadPlayers == false)
			{
				PlayerKillableControls.PlayerStatus s = player.GetComponent<PlayerControls>().playerStatus;
				if (s != PlayerKillableControls.PlayerStatus.DEAD)
				{
					nobodyAlive = false;
					if (_playerIsInVolume[index] == false)
					{
						return false;
					}
				}
			}
			else
			{
				nobodyAlive = false;
				if (_playerIsInVolume[index] == false)
				{
					return false;
				}
			}
		}
		
		return (nobodyAlive == false);
	}
	
	/// <summary>
	/// Reads the raw flags, so dead players still count and a slot keeps whatever value it last
	/// had.
	/// </summary>
	public bool IsAnyPlayerInVolume()
	{
		for (int i = 0; i < _playerIsInVolume.Length; i++)
		{
			if (_playerIsInVolume[i] == true)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Same rules as AreAllPlayersInVolume but uses the sticky flags, so two living players who
	/// each entered at different times pass.
	/// </summary>
	public bool HaveAllPlayersEnteredVolume()
	{
		bool nobodyAlive = true;
		foreach (KeyValuePair<int, Player> entry in Globals._players)
		{
			GameObject player = entry.Value._gameObject;
			if (player == null)
			{
				return false;
			}
			
			int index = entry.Key - 1;
			
			if (_countDeadPlayers == false)
			{
				PlayerKillableControls.PlayerStatus s = player.GetComponent<PlayerControls>().playerStatus;
				if (s != PlayerKillableControls.PlayerStatus.DEAD)
				{
					nobodyAlive = false;
					if (_playerHasBeenInVolume[index] == false)
					{
						return false;
					}
				}
			}
			else
			{
				nobodyAlive = false;
				if (_playerHasBeenInVolume[index] == false)
				{
					return false;
				}
			}
		}
		
		return (nobodyAlive == false);
	}
	
	/// <summary>
	/// True if the player is in any catwalk's _passingObjects list.
	/// </summary>
	public bool playerIsInAnyCatwalk(GameObject player)
	{
		foreach (Catwalk c in Globals._game._catwalks)
		{
			if (c._passingObjects.Contains(player))
			{
				return true;
			}
		}
		
		return false;
	}
}
