/*
 * Spawns the block prefab at this object's position, from an on-screen button or, in random mode,
 * every _spawnFrameWait frames at a random point inside _randomBounds; OnGUI switches the mode.
 */
using UnityEngine;

public class BlockSpawner : MonoBehaviour {
	
	public bool _randomlyJump;
	public bool _randomlyRotate;
	public Transform _randomBounds;
	
	public GameObject _blockPrefab;
	
	public int _spawnFrameWait = 60;				// how often to spawn when autospawning
	
	void Update()
	{	
		// For testing, randomly drop a bunch of blocks
		if(_randomlyJump && _randomBounds != null && Time.frameCount % _spawnFrameWait == 0){
			// Seeding with the frame number makes the spawn point repeatable for a given frame.
			System.Random rng = new System.Random(Time.frameCount);
			// Offsets lie in [-0.5, 0.5) on the bounds' local axes; the Vector3 becomes a Vector4
			// with w of 0, so the matrix applies only rotation and scale, and the bounds position
			// is added afterwards.
			transform.position = (Vector3)(_randomBounds.localToWorldMatrix * (new Vector3((float)rng.NextDouble() - .5f, (float)rng.NextDouble() - .5f, 0f))) + _randomBounds.transform.position;
			if( _randomlyRotate )
			{
				transform.Rotate(Vector3.forward, (float)rng.NextDouble() * 360f);
			}
			Instantiate(_blockPrefab, transform.position, transform.rotation);
		}	
	}
	
	void OnGUI()
	{
		float size = 50.0f;
		float height = 50.0f;
		Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
		if(!_randomlyJump){
			// GUI y runs down from the top while screen y runs up, hence Screen.height minus
			// screenPos.y.
			Rect buttonRect = new Rect(screenPos.x - size * 0.5f, Screen.height - screenPos.y - size * 0.5f, size, height);
			if(GUI.Button(buttonRect, ">:D"))
			{
				Instantiate(_blockPrefab, transform.position, transform.rotation);
			}
			Rect button2Rect = new Rect(screenPos.x - size * 0.5f + size + 10, Screen.height - screenPos.y - size * 0.5f, size, height);
			if(GUI.Button(button2Rect, "*\\o/*"))
			{
				_randomlyJump = true;
			}
		}else{
			Rect buttonRect = new Rect(screenPos.x - size * 0.5f, Screen.height - screenPos.y - size * 0.5f, size, height);
			if(GUI.Button(buttonRect, ">:D"))
			{
				_randomlyJump = false;
			}
		}
	}
}
