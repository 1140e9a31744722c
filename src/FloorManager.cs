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
			// Moving along _direction takes the tile at the back; moving against it, the one ahead.
			int back = delta > 0 ? 0 : _floorBlocks.Count - 1;
	        GameObject bottom = _floorBlocks[back];
			Block b = bottom.GetComponentInChildren<Block>();
			// A tile with no Block is not recycled, but the target position still moves on.
			if(b) {
				b.DestroyBlock();

				Vector3 lastPosition = _floorBlocks[_floorBlocks.Count - 1 - back].transform.position;
				Destroy(bottom);
				_floorBlocks.RemoveAt(back);
	            // The tile moves to the far end the target moves toward, keeping _floorLength tiles
	            // in a row.
	            GameObject newObject = Instantiate(_floorPrefab, lastPosition + _direction * Mathf.Sign(delta) * _floorWidth, Quaternion.identity) as GameObject;
		        _floorBlocks.Insert(delta > 0 ? _floorBlocks.Count : 0, newObject);
				newObject.transform.parent = transform;
			}

			// The reference moves on by the one width handled, so the rest of the offset is kept.
			_trackingTargetPosition += _direction * Mathf.Sign(delta) * _floorWidth;
            // Steps one tile width per pass until the remaining offset fits within one width.
            delta -= Mathf.Sign(delta) * _floorWidth;
        }
    }
}
