using UnityEngine;

/// <summary>
/// Pickup that unlocks the hookshot for everyone and can reveal a sign.
/// </summary>
public class UnlockHookshot : MonoBehaviour {

	public NPCDialogue _dialogue;
	public GameObject _signToReveal;
	Vector3 _effectOffset = Vector3.up * 5;

	void OnTriggerEnter( Collider other ){
		if( other.GetComponent<PlayerCarryManager>() ){
			// display an npc dialogue
			Instantiate( _dialogue );
			
			// unlock hookshot
			Globals._game._hookshotLocked = false;
			
			// create our effects
			GameObject rewardPrefab = Resources.Load("Effects/RewardEffect",typeof(GameObject)) as GameObject;
			// One reward effect and one unlock wrapper per player that has a mover.
			GameObject unlockPrefab = Resources.Load("Effects/Unlocks/UnlockHookshotEffect",typeof(GameObject)) as GameObject;
			foreach( Player player in Globals._players.Values ){
				Mover m = player._mover;
				if( m ){
					// this effect pops up above ( includes shockwave )
					GameObject rewardEffect = Instantiate(rewardPrefab,m.transform.position,Quaternion.identity) as GameObject;
					rewardEffect.transform.parent = m.transform;
					
					// this effect is a body-wrapper and must be effected by UnlockEffect
					GameObject unlockEffect = Instantiate(unlockPrefab) as GameObject;
					unlockEffect.transform.position = m.transform.position + _effectOffset;
					// The wrapper is positioned above the player and tracked through UnlockEffect,
					// not parenting.
					unlockEffect.GetComponent<UnlockEffect>().SetTarget( m.gameObject );
				}
			}
			
			// play a sound
			Globals.PlaySound( GnomadSound.M_PICKUP, Globals.GetMenuAudioSource(), false );
			
			// reveal the sign
			if( _signToReveal ){
				// Optional; a pickup without a sign skips this.
				_signToReveal.active = true;
			}
			
			// destroy the object after effects are created
			Destroy( this.gameObject );
		}
	}

}
