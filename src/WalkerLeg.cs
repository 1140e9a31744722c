/*
 * Plays a foot-plant sound, on the audio source of the root's walker animation object, on each
 * frame the leg goes from above the ground to touching it.
 */
using UnityEngine;

public class WalkerLeg : MonoBehaviour {

	public Transform _ground; // use this when instantiating in script

	private bool _inGround;
	private float _groundTolerance = 1.5f;
	private AudioSource _source;
	
	void Start () {
		_source = transform.root.GetComponentInChildren<GoblinWalkerAnimations>().GetComponent<AudioSource>();
	}
	
	void Update () {
		bool aboveGround = IsAboveGround;
		if (!_inGround && !aboveGround){			
			Globals.PlaySound( GnomadSound.W_PLANTFOOT, _source, false );
		}else if (_inGround){
			// if we are in the ground...
			if (aboveGround){
			}
		}
		_inGround = !aboveGround;
	}
	
	private bool IsAboveGround{
		get{
			// The leg counts as touching when its collider bottom is within 1.5 units of the
			// ground's top.
			return (collider.bounds.min.y - _groundTolerance) > _ground.renderer.bounds.max.y;
		}
	}
}
