using UnityEngine;

/*
 * A "player" object encapsulates all of the data required for a player who is currently playing
 * the game. This includes which of the profiles is used, as well as all of the GameObject references
 * directly related to the player in-game (e.g., the player's Blob GameObject)
 */
public class Player
{
	public GameObject _gameObject;
	public PlayerTexture _texture;
	public PlayerProfile _profile;
	public Mover _mover;
	public PlayerControls _controls;
	public CenterMarker _centerMarker;
	
	/* Cached per-game info about the player. Currently, this includes whether 
	 * or not they are living and whether or not they are a winner.
	 */	
	public class PerGamePlayerInfo
	{
		public bool _hasWon = false;
		/// <summary>
		/// A player counts as dead until the game marks them living.
		/// </summary>
		public bool _isDead = true;
	}
	public PerGamePlayerInfo _gameInfo;
	
	
	public string _name = "Player";
	public Color _color = Globals.sRed;

	public Player(string name)
	{
		_name = name;
	}
}

/*
 * A PlayerTexture is a simple container for a model texture and a portrait texture.
 */
public struct PlayerTexture
{	
	public PlayerTexture(Texture modelTexture, Texture portraitTexture)
	{
		_modelTexture = modelTexture;
		_portraitTexture = portraitTexture;
	}
	
	public Texture _modelTexture;
	public Texture _portraitTexture;
}
