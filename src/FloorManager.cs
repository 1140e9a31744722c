using UnityEngine;
using System.Collections.Generic;

public class FloorManager : MonoBehaviour {
    public Vector3 _direction = Vector3.right;
    public int _floorLength = 10;
    public float _floorWidth = 1.65f;
    public GameObject _trackingTarget;
    public GameObject _floorPrefab;
    private List<GameObject> _floorBlocks = new List<GameObject>();
    private Vector3 _trackingTargetPosition;

    void Start()
    {
        for (int i = 0; i < _floorLength; i++ )
        {
            GameObject obj = Instantiate(_floorPrefab, transform.position + _direction * i * _floorWidth, Quaternion.identity) as GameObject;
            _floorBlocks.Add(obj);
            obj.transform.parent = transform;
        }
        _trackingTargetPosition = _trackingTarget.transform.position;
    }

    void Update()
    {
		// Only movement along _direction counts.
		float delta = Vector3.Dot(_trackingTarget.transform.position - _trackingTargetPosition, _direction);
		// Written as a negated test so a NaN delta also enters the loop body.
		while(!(Mathf.Abs(delta) <= _floorWidth))
		{
	        GameObject bottom = _floorBlocks[0];
			Block b = bottom.GetComponentInChildren<Block>();
			// A tile with no Block is not recycled, but the target position is still reset.
			if(b) {
				b.DestroyBlock();

				Vector3 lastPosition = _floorBlocks[_floorBlocks.Count - 1].transform.position;
				Destroy(bottom);
				_floorBlocks.RemoveAt(0);
	            // The oldest tile moves to the far end, keeping _floorLength tiles in a row.
	            GameObject newObject = Instantiate(_floorPrefab, lastPosition + _direction * _floorWidth, Quaternion.identity) as GameObject;
		        _floorBlocks.Add(newObject);
				newObject.transform.parent = transform;
			}

			_trackingTargetPosition = _trackingTarget.transform.position;
            // Steps one tile width per pass until the remaining offset fits within one width.
            delta -= Mathf.Sign(delta) * _floorWidth;
        }
    }
}
