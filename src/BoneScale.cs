using UnityEngine;
using System.Collections.Generic;

/* BoneScale
 * Use this component to make object(s) animate with a variably scaling bone structure.
 * Used for effects like an orb growing and shrinking at random speed, or a screen 
 * 	flashing when a player is hit.
 */
public class BoneScale : MonoBehaviour
{
	public List<Transform> _objectsToScale;
	public float _scale = 1;

	/// <summary>
	/// Scaling runs in LateUpdate so it overrides any scale written by animation earlier in the
	/// frame.
	/// </summary>
	private void LateUpdate()
	{
		foreach (Transform objectToScale in _objectsToScale)
		{
			objectToScale.localScale = new Vector3(_scale, _scale, _scale);
		}
	}
	
	public void SetBoneScale(float newScale)
	{
		_scale = newScale;
	}
}
