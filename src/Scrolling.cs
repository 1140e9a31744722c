/*
 * Moves the object right at _speed per second and, once it passes one width beyond its start,
 * shifts it back by that width to loop.
 */
using UnityEngine;

public class Scrolling : MonoBehaviour
{
	private float _startX, _endX;
	public float _speed;
	
	void Start( )
	{
		_startX = transform.position.x;
		if ( renderer )
			_endX = _startX + renderer.bounds.size.x;
		else if ( guiTexture )
			_endX = _startX + guiTexture.pixelInset.width / Camera.main.pixelWidth;
		else
			_endX = 0;
	}
	
	void Update( )
	{
		transform.position += Vector3.right * _speed * Time.deltaTime;
		if ( transform.position.x > _endX )
		{
			transform.position -= Vector3.right * ( _endX - _startX );
		}
	}
}
