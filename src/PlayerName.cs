/*
 * Floating name label for a player. Start looks up the name in Globals by the parent
 * PlayerControls' player number, spawns a GUIText from the prefab under the same parent and shows
 * it. Each frame the text follows this object's screen position. Its alpha fades in over
 * _fadeTime, holds while Display is called between frames, and fades out once a frame passes
 * without a call.
 */
using UnityEngine;

public class PlayerName : FadingObject {

	public GameObject _textPrefab;
	public Vector3 _offset;
	GameObject _text;
	public PlayerControls _playerControls;
	private bool _active = false;
	private bool _wantsToFadeOut;
	private string _name = "";

	// Use this for initialization
	void Start () {
		_playerControls = transform.parent.GetComponent<PlayerControls>();
		_name = Globals._players[_playerControls.GetPlayerNumber()]._name;
		_text = (GameObject)Instantiate(_textPrefab);
		_text.transform.parent = transform.parent;
		_text.guiText.text = _name;
		_text.guiText.anchor = TextAnchor.MiddleCenter;
		_lastUpdateTime = Time.time;
		Display();
	}

	protected override void SetAlpha(float alpha)
	{
		_text.guiText.material.color = new Color(_text.guiText.material.color.r,_text.guiText.material.color.g,_text.guiText.material.color.b,alpha);
	}
	
	// Update is called once per frame
	void Update () {
		if(_text)
		{
			_text.transform.position = DynamicText.GetScreenCoordinates(transform.position);
		}
		if(Time.time < (_lastUpdateTime + _fadeTime)){
			float alpha = (Time.time - _lastUpdateTime)/_fadeTime;
			SetAlpha(alpha);
		}
		else if(Time.time > (_lastUpdateTime + _displayTime - _fadeTime))
		{
			if(_wantsToFadeOut)
			{
				_active = false;
				float alpha =  (_lastUpdateTime + _displayTime - Time.time)/_fadeTime;
				SetAlpha(alpha);
			}
			else
			{
				// This shifts the start so the fade-out window begins now, holding the label at
				// its current alpha.
				_lastUpdateTime = Time.time - _displayTime + _fadeTime;
			}
		}
		_wantsToFadeOut = true;
	}

	public void Display(){
		if(! _active){
			_lastUpdateTime = Time.time;
			_active = true;
		}
		_wantsToFadeOut = false;
	}
}
