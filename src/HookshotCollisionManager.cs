/*
 * Trigger handler for a hookshot; SetHookshot must run before any trigger fires. With no target,
 * it sends the hookshot back on layers 9, 11 and 13, or on layer 14 without a Catwalk. With a
 * target, touching that target picks it up.
 */
using UnityEngine;

public class HookshotCollisionManager : MonoBehaviour {
	Hookshot _myHookshot;

	public void SetHookshot(Hookshot myHookshot) {
		_myHookshot = myHookshot;
	}

	public void OnTriggerEnter(Collider other) {
		
		if(_myHookshot.CurrentTarget == null){

			if(other.gameObject.layer == 9 || other.gameObject.layer == 11 || other.gameObject.layer == 13){
				_myHookshot.setHookshotReturning();
			}
			else {
				Catwalk myCatwalk = other.gameObject.GetComponent<Catwalk>();
				if(other.gameObject.layer == 14 &&  ! myCatwalk){
					_myHookshot.setHookshotReturning();
				}
			}
		}
		else if(other.gameObject == _myHookshot.CurrentTarget) {
			_myHookshot.PickUpObject(_myHookshot.CurrentTarget);
		}

	}
}
