/*
 * Draws a horizontal bar as a GUITexture placed above a player's screen position, with fading
 * handled by the base class. Bar images are built as small textures in steps of 1/(_numTextures-1)
 * of the maximum and are cached by step. UpdateTexture picks the step for a value, builds that
 * texture the first time it is needed, and shows it at full alpha. XPBar calls UpdateTexture and
 * SetDimensions each frame.
 */
using UnityEngine;

public class StatusBar : FadingObject {

	protected GUITexture _tex;
	protected Texture2D[] _barTex;
	public float _verticalOffsetFromPlayerInWorldSpace = 1.0f;
	public float _verticalOffsetFromPlayerInScreenSpace = 0.0f;
	public Color _barColor = Globals.sRed;
	protected int _textureWidth = 20, _textureHeight = 1, _numTextures = 21;
	protected int _lastValue;
	protected int _maxValue = 100;

	protected void Awake()
	{
		_tex = gameObject.AddComponent<GUITexture>();
	}
	
	protected void SetDimensions(int playerNum)
	{
		CenterMarker player = Globals._players[playerNum]._centerMarker;
		// With no center marker, the bar is hidden by giving it zero scale instead of placing it.
		if( !player )
		{
			transform.localScale = Vector3.zero;
		}
		else
		{
			Vector3 p = player.transform.position;
			Vector3 scale;
			scale.x = _width;
			scale.y = _height;
			scale.z = 1.0f;
			transform.localScale = scale;
			// The world-space offset is added before projecting to the screen, and the
			// screen-space offset after.
			p.y += _verticalOffsetFromPlayerInWorldSpace;
			p = DynamicText.GetScreenCoordinates(p);
			scale.x = p.x;
			scale.y = p.y+_verticalOffsetFromPlayerInScreenSpace;
			transform.position = scale;
			transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, 0.5f );
        }
    }
	
	private Texture2D CreateBarTex( int i, Color black )
	{
		Texture2D tex = new Texture2D(_textureWidth, _textureHeight);
		// With the defaults, step 5 is 25 of 100, so barEnd is 20 - 15 = 5: pixels 0 to 4 keep the
		// bar color and pixels 5 to 19 turn black.
		int currentHealth = (int)((float)_maxValue / (_numTextures-1) * i);
		int barEnd = _textureWidth - (int)((_maxValue - currentHealth) * ((float)_textureWidth / _maxValue));
		
		Color[] colors = tex.GetPixels(0);
		for( int j = 0; j < colors.Length; j++ )
		{
			colors[j] = _barColor;
		}
		
		tex.SetPixels( colors, 0 );
		for( int x = barEnd; x < _textureWidth; x++ )
		{
			for( int y = 0; y < _textureHeight; y++ )
			{
				tex.SetPixel(x, y, black);
			}
		}
		
		tex.Apply();
		return tex;
	}
	
	protected void Start () 
	{
		_barTex = new Texture2D[_numTextures];
		base.Start();
		transform.rotation = Quaternion.Euler(Vector3.zero);
		
		// A value of -1 differs from any non-negative value, so the first update always redraws
		// the bar.
		_lastValue = -1;

		_barTex[0] = CreateBarTex(0, Color.black);
		_tex.texture = _barTex[0];
	}

	protected override void SetAlpha( float alpha )
	{
		_tex.color = new Color( _tex.color.r, _tex.color.g, _tex.color.b, alpha );
	}
	
	protected void UpdateTexture( int currentValue, int maxValue )
	{
		// Texture i shows i/(_numTextures-1) of the bar, so only a full value reaches the last
		// texture. A maxValue of zero yields NaN or infinity before the clamp.
		int currentTexNumber = Mathf.Clamp( (int)((float)currentValue / maxValue * (_numTextures - 1)), 0, _numTextures - 1 );
		if (!_barTex[currentTexNumber])
		{
			_barTex[currentTexNumber] = CreateBarTex(currentTexNumber, Color.black);
		}
		
		_tex.texture = _barTex[currentTexNumber];
		_lastUpdateTime = Time.time;
		_tex.color = new Color( _tex.color.r, _tex.color.g, _tex.color.b, _maxAlpha );
	}
}
