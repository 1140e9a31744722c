/*
 * Shrinks this object and pulls it toward a target set through SetTarget over _effectDuration
 * seconds, then destroys it; the target must be set before the first Update.
 */
using UnityEngine;

public class UnlockEffect : MonoBehaviour {

    public float _effectDuration = 1.5f;

    private GameObject _targetObject;

    private float _effectTimeLeft;

    private Vector3 _originalLocalScale;

	// Use this for initialization
	void Start () {
        _effectTimeLeft = _effectDuration;

        _originalLocalScale = transform.localScale;
	}

    public void SetTarget( GameObject target )
    {
        _targetObject = target;
    }
	
	// Update is called once per frame
	void Update () {
        _effectTimeLeft -= Time.deltaTime;

        if (_effectTimeLeft >= 0)
        {
            float effectRatio = 1 - _effectTimeLeft / _effectDuration;
            float effectScale = 1 - effectRatio * effectRatio;

            transform.localScale = _originalLocalScale * effectScale;

            Vector3 diff = _targetObject.transform.position - transform.position;

            // Each frame multiplies the remaining gap to the target by effectScale, 1 - r², which
            // is 0.75 halfway through, so the gap closes fast near the end.
            transform.position = _targetObject.transform.position - diff * effectScale;
        }
        else
        {
            Destroy(gameObject);
        }
	}
}
