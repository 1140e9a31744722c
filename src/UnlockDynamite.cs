using UnityEngine;

/// <summary>
/// Pickup that unlocks dynamite for everyone when any player touches it.
/// </summary>
public class UnlockDynamite : MonoBehaviour {

	public NPCDialogue _dialogue;
	Vector3 _effectOffset = Vector3.up * 5;

	void OnTriggerEnter( Collider other ){
		if( other.GetComponent<PlayerCarryManager>() ){
			// display an npc dialogue
			Instantiate( _dialogue );
			
			// unlock dynamite
			Globals._game._dynamiteLocked = false;
			
			// create our effects
			GameObject rewardPrefab = Resources.Load("Effects/RewardEffect",typeof(GameObject)) as GameObject;
			// Loaded on every pickup; both effects are created per player that has a mover.
			GameObject unlockPrefab = Resources.Load("Effects/Unlocks/UnlockDynamiteEffect",typeof(GameObject)) as GameObject;
			foreach( Player player in Globals._players.Values ){
				Mover m = player._mover;
				if( m ){
					// this effect pops up above ( includes shockwave )
					GameObject rewardEffect = Instantiate(rewardPrefab,m.transform.position,Quaternion.identity) as GameObject;
					// Parented so the reward effect follows the player.
					rewardEffect.transform.parent = m.transform;
					
					// this effect is a body-wrapper and must be effected by UnlockEffect
					GameObject unlockEffect = Instantiate(unlockPrefab) as GameObject;
					unlockEffect.transform.position = m.transform.position + _effectOffset;
					// Not parented; UnlockEffect is given the target instead.
					unlockEffect.GetComponent<UnlockEffect>().SetTarget( m.gameObject );
				}
			}
			
			// play a sound
			Globals.PlaySound( GnomadSound.M_PICKUP, Globals.GetMenuAudioSource(), false );
			
			// destroy the object after effects are created
			Destroy( this.gameObject );
		}
	}

}
