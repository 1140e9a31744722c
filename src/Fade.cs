/*
 * A full-screen GUITexture that darkens from clear to black over a set time, calls a supplied
 * function, then clears again over the same time and destroys itself. Nothing happens until DoFade
 * gives it a function.
 */
using UnityEngine;

/**
 * Fades the screen to black and back
 */
public class Fade : MonoBehaviour
{
	protected float _fadeLength;
	protected Color _start;
	protected Color _end;

	protected bool _shouldDestroyTexture;

	protected float _startTime;

	protected bool _hasFunctionFired;

	protected FUNC _functionToRun;

	public delegate void FUNC();

	/*
		Fades from clear to black over fadeLength seconds, runs the function, then fades back.
	*/
	public void DoFade(float fadeLength, FUNC functionToRun)
	{
		_fadeLength = fadeLength;
		_start = Color.clear;
		_end = Color.black;
		_startTime = Time.time;
		_hasFunctionFired = false;
		_functionToRun = functionToRun;
	}

	public void Awake()
	{
		transform.position = new Vector3(0.5f, 0.5f, 90000);
		
	    if(guiTexture == null)
	    {
	        gameObject.AddComponent<GUITexture>();
	    }
	
	    Texture2D t = new Texture2D( 1, 1 );
	
	    t.SetPixel( 0, 0, Color.black );
	    t.Apply();
	    guiTexture.texture = t;
	
	    guiTexture.color = Color.clear;
		// Keeps the texture through scene loads.
		DontDestroyOnLoad(t);
	}	

	/*
		Makes the object fade. Times are given in seconds.
	*/		
	private void Update()
	{	
		if (_functionToRun != null)
		{
			if ( Time.time - _startTime < _fadeLength )
			{
				float v = ((Time.time - _startTime)/_fadeLength);

				// Squaring eases the ramp: halfway through the time the screen is only a quarter
				// of the way to black.
				v *= v;

				if (!_hasFunctionFired)
					guiTexture.color = Color.Lerp(_start, _end, v);
				else
					guiTexture.color = Color.Lerp(_end, _start, v);
			}
			else if (!_hasFunctionFired)
			{							
				_functionToRun();
				_hasFunctionFired = true;
				// The timer restarts so the fade back out gets its own full length.
				_startTime = Time.time;
			}
			else
			{
				Destroy(gameObject);

				if (_shouldDestroyTexture)
				{
					Destroy(guiTexture.texture);
				}
			}
		}
	}
}
