/*
 * A Fade that loads a level by index at full black and is kept alive across the load so it can
 * fade back; its Update times with real time and ramps linearly rather than squared.
 */
using UnityEngine;

/**
 * Fades the screen to black and back
 */
public class LevelLoadFade : Fade
{
	private int _level = -1;	

	private void LoadLevel()
	{
		Application.LoadLevel(_level);
	}

	public void DoFade(int level, float fadeLength, bool shouldDestroyTexture)
	{
		base.DoFade(fadeLength, LoadLevel);
		_level = level;

		_shouldDestroyTexture = shouldDestroyTexture;

		DontDestroyOnLoad(gameObject);
		
		// Replaces the game-time start set by base.DoFade, since Update compares against real
		// time.
		_startTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{	
		if (_functionToRun != null)
		{
			if ( Time.realtimeSinceStartup - _startTime < _fadeLength)
			{
				if (!_hasFunctionFired)
					guiTexture.color = Color.Lerp(_start, _end, (Time.realtimeSinceStartup - _startTime)/_fadeLength);
				else
					guiTexture.color = Color.Lerp(_end, _start, (Time.realtimeSinceStartup - _startTime)/_fadeLength);
			}
			else if (!_hasFunctionFired)
			{							
				_functionToRun();
				_hasFunctionFired = true;
				_startTime = Time.realtimeSinceStartup;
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
