/*
 * Walks a machine to the right. While walking, FixedUpdate moves the parent at _walkSpeed units
 * per second and snaps both gear objects to their anchor transforms. Start plays the walk
 * animation, but movement waits for StartWalking.
 */
using UnityEngine;

public class GiantMachine : MonoBehaviour {

	private bool _isWalking = false;
    public bool IsWalking { get { return _isWalking; } }

	public Transform _gearLeftTransform;
	public Transform _gearRightTransform;

	public GameObject _gearLeftObject;
	public GameObject _gearRightObject;

	public float _walkSpeed = 0.25f;

	// Use this for initialization
	void Start () {
		animation.Play("walk");
	}

    public void OpenHatch()
    {
        animation.Play("open_hatch");
    }
	
	void FixedUpdate()
	{
		if(_isWalking)
		{
			// Moves the parent, so the object needs one; inside FixedUpdate, Time.deltaTime gives
			// the fixed step.
			transform.parent.transform.position += Vector3.right * _walkSpeed * Time.deltaTime;
			_gearLeftObject.transform.position = _gearLeftTransform.position;
			_gearRightObject.transform.position = _gearRightTransform.position;
		}
	}

	public void StopWalking()
	{
		_isWalking = false;
		animation.Stop ( "walk" );
	}
	public void StartWalking()
	{
		_isWalking = true;
		animation.Play ( "walk" );
	}
}
