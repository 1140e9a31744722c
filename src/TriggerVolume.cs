/*
 * A volume that pins itself to z = 0 on Start, draws its collider as a translucent grey cube in
 * the editor, and tests x–y overlap with other bounds.
 */
using UnityEngine;

	
public class TriggerVolume : MonoBehaviour
{
	void Start()
	{
		Vector3 pos = transform.position;
		pos.z = 0;
		transform.position = pos;
	}
	
	void OnDrawGizmos() 
	{
		Color c = new Color(.7f, .7f, .7f, .25f);
		Gizmos.color = c;
		Gizmos.DrawCube(transform.position, collider.bounds.size);
	}
	
	public bool containsObjectBounds(Bounds blockBounds)
	{
		Bounds bounds = collider.bounds;
		
		// Overlap is tested in x and y only. Touching edges count as overlapping, and z is
		// ignored.
		if(blockBounds.min.x <= bounds.max.x && 
			blockBounds.max.x >= bounds.min.x &&
			blockBounds.min.y <= bounds.max.y && 
			blockBounds.max.y >= bounds.min.y)
			return true;
		return false;
	}
	
}
