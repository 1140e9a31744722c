/*
 * Holds two input test harnesses: TestPlayerMovement only logs the actions it is asked to perform,
 * and TestControls polls every named gamepad button and axis each frame and logs the ones that are
 * active.
 */
using UnityEngine;
using System.Collections;

public class TestPlayerMovement : MonoBehaviour {
	
	void Move( float moveDirection)
	{
		Debug.Log( "Moving in direction " + moveDirection);
	}
	
	void FireHookshot( Vector2 hookshotDirection )
	{
		Debug.Log( "Firing hookshot in direction " + hookshotDirection.x + ", " + hookshotDirection.y);
	}
	
	void Jump()
	{
		Debug.Log( "Jumping!");
	}
	
	void Attack()
	{
		Debug.Log( "Attacking!");
	}
}

public class TestControls : MonoBehaviour {

	private System.Collections.ArrayList buttons;
	private System.Collections.ArrayList axes;
	
	// Use this for initialization
	void Start () 
	{
		buttons = new System.Collections.ArrayList();
		buttons.Add("A");
		buttons.Add("B");
		buttons.Add("X");
		buttons.Add("Y");
		buttons.Add("L");
		buttons.Add("R");
		buttons.Add("Back");
		buttons.Add("Start");
		buttons.Add("LStickButton");
		buttons.Add("RStickButton");
		buttons.Add("Home");
		
		axes = new System.Collections.ArrayList();
		axes.Add("LStickX");
		axes.Add("LStickY");
		axes.Add("RStickX");
		axes.Add("RStickY");
		axes.Add("LTrigger");
		axes.Add("RTrigger");
		axes.Add("DpadX");
		axes.Add("DpadY");
	}
	
	// Update is called once per frame
	void Update () 
	{
		int playerCount = 1;
	
		// Each input name is the player number followed by the control name, such as "1A" or
		// "1LStickX", and it must be defined in the Input Manager or Unity throws; only player 1
		// is polled.
		for( int c = 1; c <= playerCount; c++ )
		{
			for( int b = 0; b < buttons.Count; b++ )
			{
				// GetButton is true on every frame the button is held, so holding a button logs it
				// again each frame.
				if( Input.GetButton("" + c + buttons[b]))
				{
					Debug.Log ("Player " + c + " just pressed " + buttons[b]);
				}
			}
		
			for( int a = 0; a < axes.Count; a++ )
			{
				float axisValue = Input.GetAxis ("" + c + axes[a] );
			
				if( axisValue != 0.0f )
				{
					Debug.Log("Player " + c + " just moved " + axes[a] + " to " + axisValue);
				}
			}
		}
		
	}
}
