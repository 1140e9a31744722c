/*
 * Decides, for one player's PlayerControls, whether a new action may start. Every can* method
 * first refuses while Globals._isGamePaused is set. It then refuses if a conflicting action is
 * already under way. The is* queries that it uses read each action component's ActionState, except
 * for the bow charge, which is read through IsCharged().
 */
using UnityEngine;

public class ActionManager : MonoBehaviour 
{	
	/// <summary>
	/// Shared state values for the attack, bow, hookshot and defend components. Attack and hookshot
	/// count as in use at ACTIVE, while bow and defend count as in use at CHARGING.
	/// </summary>
	public enum ActionState
	{
		IDLE,
		ACTIVE,
		CHARGING,
	}
	
	public bool canAttack(PlayerControls controls)
	{
		if (Globals._isGamePaused)
		{
			return false;
		}

		if ( isChargingBow(controls) || isUsingHookshot(controls) || isDefending(controls) )
			return false;
			
		if ( isAttacking(controls) )
			return false;

		return true;
	}
	
	public bool canUseBow(PlayerControls controls)
	{
		if (Globals._isGamePaused)
		{
			return false;
		}

		if ( isChargingAttack(controls) || isUsingHookshot(controls) || isDefending(controls) )
			return false;
	
		return true;
	}
	
	public bool canUseHookshot(PlayerControls controls)
	{
		if (Globals._isGamePaused)
		{
			return false;
		}

		if(Globals._game)
		{
			if(Globals._game._hookshotLocked)
				return false;
		}

		if ( isAttacking(controls) || isChargingAttack(controls) || isChargingBow(controls) || isDefending(controls) )
			return false;
			
		if ( controls.CarryManager.isCarryingObject() )
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Defending is not in this list, so a defending player can still move.
	/// </summary>
	public bool canMove(PlayerControls controls)
	{
		if (Globals._isGamePaused)
		{
			return false;
		}

		if ( isChargingAttack(controls) || isChargingBow(controls) || isUsingHookshot(controls) )
			return false;
		
		return true;
	}

	public bool canDefend(PlayerControls controls)
	{
		if (Globals._isGamePaused)
		{
			return false;
		}

		if ( isAttacking(controls) || isChargingAttack(controls) || isChargingBow(controls) || isUsingHookshot(controls) )
			return false;
		
		return true;
	}
	
	public bool isAttacking(PlayerControls controls)
	{
		return controls.PlayerAttack.ActionState == ActionState.ACTIVE;
	}
	
	/// <summary>
	/// A bow counts as in use while its state is CHARGING. isChargingBow instead asks the bow
	/// whether IsCharged() is true.
	/// </summary>
	public bool isUsingBow(PlayerControls controls)
	{
		return controls.PlayerBow.ActionState == ActionState.CHARGING;
	}
	
	public bool isUsingHookshot(PlayerControls controls)
	{
		return controls.PlayerHookshot.ActionState == ActionState.ACTIVE;
	}
	
	public bool isDefending(PlayerControls controls)
	{
		return controls.Defend.ActionState == ActionState.CHARGING;
	}
	
	public bool isChargingAttack(PlayerControls controls)
	{
		return controls.PlayerAttack.ActionState == ActionState.CHARGING;
	}
	
	public bool isChargingBow(PlayerControls controls)
	{
		return controls.PlayerBow.IsCharged();
	}
}
