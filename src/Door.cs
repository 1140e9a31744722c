/*
 * Slides the object between a closed position and an open one a collider height above it,
 * interpolating in FixedUpdate over the set durations. closeDoor and openDoor only choose which
 * direction runs, so the latest call wins and a reversal continues from the current point.
 */
using UnityEngine;

public class Door : MonoBehaviour {
	public bool _startClosed;
	public bool IsOpen
	{
		get
		{
			return _isOpen;
		}
	}
	private bool _isOpen;

	private Vector3 _openPosition;
	private Vector3 _closedPosition;
	private Vector3 _movementRange;

	private bool _isClosing;
	private bool _isOpening;
	public float _doorClosingDuration = 1f;
	public float _doorOpeningDuration = 1f;
	private float _percentClosed;

	void Start () 
	{
		_closedPosition = transform.position;
		// The placed position is the closed one; a door that does not start closed stays at this
		// raised position.
		transform.Translate(0f, collider.bounds.size.y, 0f);
		_openPosition = transform.position;
		_movementRange = _closedPosition - _openPosition;


		_isOpen = !_startClosed;
		if(_startClosed){
			transform.position = _closedPosition;
			_percentClosed = 1f;
		}
	}

	void FixedUpdate()
	{
		if (_isClosing) {
			// _percentClosed runs from 0 (open) to 1 (closed); with a duration of 1 and
			// 0.02-second steps, a full close takes about 50 steps.
			_percentClosed += Time.deltaTime / _doorClosingDuration;
			if(_percentClosed > 1f){
				_percentClosed = 1f;
				transform.position = _closedPosition;
				_isClosing = false;
				_isOpen = false;
			}else{
				transform.position = _openPosition + _movementRange * _percentClosed;
			}

		} else if (_isOpening) {
			_percentClosed -= Time.deltaTime / _doorOpeningDuration;
			if(_percentClosed < 0f){
				_percentClosed = 0f;
				transform.position = _openPosition;
				_isOpening = false;
				_isOpen = true;
			}else{
				transform.position = _openPosition + _movementRange * _percentClosed;
			}
		}

	}

	//Function to make the door shut itself :D
	public void closeDoor(){
		_isClosing = true;
		_isOpening = false;
	}

	//Function to make the door open for much more front access :D
	public void openDoor(){
		_isOpening = true;
		_isClosing = false;
	}
}
