// A stand-in for the remote control that sends its movement messages to the test scene's
// TestPlayerMovement (see README). The remote is a device outside this project; here player 1's
// controls stand in for it: the left stick's x as Move, the right stick as FireHookshot, A as Jump
// and X as Attack.
using UnityEngine;

public class RemoteControl : MonoBehaviour
{
	float _move;
	bool _aiming;

	void Update()
	{
		float move = Input.GetAxis("1LStickX");
		if (move != _move)
			gameObject.SendMessage("Move", _move = move);
		Vector2 aim = new Vector2(Input.GetAxis("1RStickX"), Input.GetAxis("1RStickY"));
		if ((aim.x != 0 || aim.y != 0) && !_aiming)
			gameObject.SendMessage("FireHookshot", aim);
		_aiming = aim.x != 0 || aim.y != 0;
		if (Input.GetButtonDown("1A"))
			gameObject.SendMessage("Jump");
		if (Input.GetButtonDown("1X"))
			gameObject.SendMessage("Attack");
	}
}
