using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Typed-out dialogue box; only one is live at a time through Globals._game._activeDialogue.
/// </summary>
public class NPCDialogue : MonoBehaviour {

	public Texture2D _portraitTexture;
	public Texture2D _boxTexture;
	public float _portraitWidth;
	public Vector2 _portraitPosition;
	public float _padding = 0.02f;
	public List<string> _stringList;
	public GameObject _textPrefab;
	public string _tooltipText;
	public GameObject _tooltipPrefab;
	public bool _triggeredByPlayers = true;
	public bool _triggeredByBlocks;
	public int _experienceToAward;
	private GameObject _portraitObject;
	private GameObject _boxObject;
	private GameObject _textObject;
	private GameObject _buttonIcon;
	private int _currentSlide;
	private float _eventTime;
	private int _currentStringPos=1;
	private float _letterDelay=0.02f;

	void Start () {
		// cleanup the NPCDialog that is there, otherwise we might accumulate them
		if(Globals._game._activeDialogue) {
			// Replacing the previous box also runs its tooltip and experience award.
			Globals._game._activeDialogue.Cleanup();
		}
		Globals._game._activeDialogue = this;

		//---- texture setup ----//

		// portrait texture
		_portraitObject = new GameObject("DialoguePortrait");
		_portraitObject.AddComponent<GUITexture>();
		_portraitObject.guiTexture.texture = _portraitTexture;
		_portraitObject.layer = 30;

		// box texture
		_boxObject = new GameObject("DialogueBox");
		_boxObject.AddComponent<GUITexture>();
		_boxObject.guiTexture.texture = _boxTexture;
		_boxObject.layer = 30;

		Rect inset = new Rect();

		// set the portrait pixel inset
		inset.width = _portraitWidth;
		// Keeps the portrait's aspect ratio, e.g. width 128 on a 256x512 texture gives height 256.
		inset.height = _portraitWidth*_portraitTexture.height/_portraitTexture.width;
		inset.y = -inset.height;
		_portraitObject.guiTexture.pixelInset = inset;

		// text object
		_textObject = (GameObject)Instantiate(_textPrefab);
		Transform tf = _textObject.transform;
		// Portrait width is in pixels, so it is divided by screen width to reach viewport units
		// for the text offset.
		Vector3 v = new Vector3(_portraitPosition.x + _portraitWidth/Camera.main.pixelWidth + _padding, _portraitPosition.y - _padding, 5.0f);
		tf.position = v;
		_textObject.guiText.text = "" ;

		inset.x = inset.width;
		// Box starts right of the portrait and matches its height, keeping the box texture's
		// aspect.
		inset.width = inset.height*_boxTexture.width/_boxTexture.height;
		inset.y = -inset.height;
		_boxObject.guiTexture.pixelInset = inset;

		// for whatever reason, setting the scale sets a z of 1, so we need to set z afterwards
		Vector3 v3 = new Vector3(0,0,1);
		_portraitObject.transform.localScale = v3;
		_boxObject.transform.localScale = v3;

		// set the positions
		v3.x = _portraitPosition.x;
		v3.y = _portraitPosition.y;
		v3.z = 4;
		_portraitObject.transform.position = v3;
		_boxObject.transform.position = v3;
		//text object set above is setup fine

		// set the event time
		_eventTime = Time.realtimeSinceStartup;

		// button icon
		GameObject go = (GameObject)Instantiate(Globals._namedVariables["Y"].GetValueGameObject());
		tf = go.transform;
		v = new Vector3(_portraitPosition.x + (_portraitWidth + inset.width)/Camera.main.pixelWidth - 2.5f*_padding,
			_portraitPosition.y - inset.height/Camera.main.pixelHeight, 5.0f);
		tf.position = v;

		_buttonIcon = go;
		_buttonIcon.active = false;
	}

	void Update () {

		// do delay and type effect
		string currentString = _stringList[_currentSlide];
		// Shows one more letter every _letterDelay seconds; position starts at 1 so the first
		// letter appears first.
		if ((_currentStringPos <= currentString.Length) && (Time.realtimeSinceStartup > (_eventTime + _letterDelay))){
			_textObject.guiText.text = _stringList[_currentSlide].Substring(0,_currentStringPos);
			_currentStringPos++;
			_eventTime = Time.realtimeSinceStartup;
		}

		// if there is a player we are interested in, move on
		foreach (int k in Globals._players.Keys){
			// Button names are the player key followed by "Y", e.g. "1Y"; any player can advance.
			if (Input.GetButtonDown(k + "Y")){
				// One advance a frame, however many players press.
				NextSlide(currentString);
				break;
			}
		}

		// Show the continuation icon
		if (_currentStringPos < currentString.Length){
			_buttonIcon.active = false;
		}else{
			_buttonIcon.active = true;
		}
	}

	private void NextSlide(string currentString){

		// First press finishes the current line, second press moves on or closes.
		if (_currentStringPos > currentString.Length){
			// move to the next index if we can
			if (_currentSlide + 1 < _stringList.Count){
				_currentSlide++;
				_eventTime = Time.realtimeSinceStartup;
				_currentStringPos = 1;
			}else{
				// otherwise kill ourselves
				Cleanup();
			}
		}else{
			// speed the scroll
			_currentStringPos = currentString.Length;
			_textObject.guiText.text = currentString;
		}
	}

	private void Cleanup(){
		Destroy(_portraitObject);
		Destroy(_boxObject);
		Destroy(_textObject);
		Destroy(_buttonIcon);
		Destroy(gameObject);

		// clean up the tooltip, if we have one left
		if (_tooltipText.Length > 0){
			Globals._game.GetTooltips().DisplayFromEvent(_tooltipText,true,_tooltipPrefab,true);
		}

		// award experience
		if (_experienceToAward > 0){
			foreach (int index in Globals._players.Keys){

				GameObject playerGO = Globals._players[index]._profile.GetModelObject();
				List<GameObject> playerList = new List<GameObject>();
				playerList.Add(playerGO);

				// adding tutorial to make sure the floating XP text does not appear
				if(!Globals._game._isTutorial)
				{
				    Globals._game.CreateFlyingText<ExperienceText>("ExperienceText", playerGO.transform.position, playerList, _experienceToAward.ToString(), index);
				}
			}
		}
	}
}
