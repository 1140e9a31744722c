using UnityEngine;

/// <summary>
/// Caches the parent object at Start; the object must have a parent by then.
/// </summary>
public class AIGetParent : MonoBehaviour {
	
	public GameObject _parent = null;
	// Use this for initialization
	void Start () {
		_parent = transform.parent.gameObject;
	}
}
