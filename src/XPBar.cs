using UnityEngine;

public class XPBar : StatusBar {

	private PlayerControls _player;
	
	PlayerProfile _playerProfile;
	
	void Awake()
	{
		_player = transform.parent.gameObject.GetComponent<PlayerControls>();
		base.Awake();
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();

		if (_playerProfile == null)
		{
			// The profile may be unavailable during the first frames. The bar is not drawn until
			// it is found.
			_playerProfile = Globals._players[_player._playerNumber]._profile;
            return;
        }

		int currentLevel = (int)_playerProfile.GetStat(Stats.level);
		// This progress includes experience earned this session on top of the stored total.
		int currentXP = (int)_playerProfile.GetStat(Stats.totalexp) + (int)_playerProfile.GetStat(Stats.pgexpearned);

		int currentLevelMin = PlayerProfile._levelDefinitions[currentLevel]._xp.GetValueInt();
	
		int xp = currentXP - currentLevelMin;
		
		// _maxValue changes with each level, so textures already cached were cut for the old
		// range. At the last level the bar shows full.
		if (currentLevel + 1 < PlayerProfile._levelDefinitions.Count)
			_maxValue = PlayerProfile._levelDefinitions[currentLevel + 1]._xp.GetValueInt() - currentLevelMin;
		else
			xp = _maxValue;
		
		if( xp != _lastValue )
		{
			UpdateTexture( xp, _maxValue );
		}
		_lastValue = xp;
		SetDimensions( _player.GetPlayerNumber() );
	}
}
