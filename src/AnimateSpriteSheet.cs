using UnityEngine;

public class AnimateSpriteSheet : MonoBehaviour
{
	Material _material;
	public int uvAnimationTileX = 1;
	public int uvAnimationTileY = 1;
	public float framesPerSecond = 10.0f;
	
	void Start()
	{
		_material = renderer.material;
	}
	
	void Update()
	{		
		// Calculate index
		int index = (int)(Time.time * framesPerSecond);
		
		// repeat when exhausting all frames
		index = index % (uvAnimationTileX*uvAnimationTileY);
		
		// Size of every tile
		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		
		// split into horizontal and vertical index
		int uIndex = index % uvAnimationTileX;
		// Row 0 is the top of the sheet. The v offset below counts down from 1, which is where
		// texture coordinates put the top.
		int vIndex = index / uvAnimationTileX;
		
		// build offset

		Vector2 offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex*size.y);
		
		_material.SetTextureOffset ("_MainTex", offset);
		_material.SetTextureScale  ("_MainTex", size);
	}
}
