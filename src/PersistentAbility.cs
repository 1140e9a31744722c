/*
 * Base class for abilities that stay active while their button is held. Pressing and releasing set
 * a flag that ActionState reports as CHARGING or IDLE. Start caches the animation and audio
 * components for subclasses.
 */
using UnityEngine;



public class PersistentAbility : MonoBehaviour {
	
	protected bool _isButtonDown;
	protected AudioController _audio;
	protected PlayerAnimations _animations;
	
	public ActionManager.ActionState ActionState { // All persistent abilities don't lock the player in for an animation
		get { if (_isButtonDown) { return ActionManager.ActionState.CHARGING;} else { return ActionManager.ActionState.IDLE;}}
	}
	
	protected void Start() {
		_animations = GetComponent<PlayerAnimations>();
		_audio = GetComponent<AudioController>();
	}
	
	public bool ButtonHasBeenPressed() {
		return _isButtonDown;
	}
	
	public virtual void ButtonPressed() {
		_isButtonDown = true;
	}
	
	public virtual void ButtonReleased() {
		_isButtonDown = false;
	}
}
