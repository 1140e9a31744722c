/*
 * Runs the level-up screen for one player at a time, walking player slots 1 to 4. In the IDLE
 * state, MainUpdate reads that player's stick or d-pad to move a cursor over the HorizontalList
 * rows, and the A button buys the next rank in the highlighted row. UpdatePlayer redraws every
 * label, overlay and the model texture from the profile. While no purchase is pending, it also
 * snapshots points and ranks so B can roll purchases back. Start, inside a level, calls
 * NextPlayer, which moves to the next registered player, through a fade or directly, or loads the
 * win level once slot 4 is passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelUpMenu : Menu
{
    public GUIText _playerNameText = null;
    public GUIText _skillPointsRemainingText = null;
    public GUIText _levelText = null;
    public GUIText _descriptionText = null;
    public GUIText _xpText = null;
    public GUIText _healthText = null;
    public GUIText _meleeBonusText = null;
    public GUIText _rangedBonusText = null;
    public GUIText _buildBonusText = null;
    
    /// <summary>
    /// Both prompts are shown and hidden together with their first child.
    /// </summary>
    public GameObject _purchaseSkill = null;
    public GameObject _cancelPurchases = null;

    /// <summary>
    /// Rows are indexed by _currentMeter; SetupPlayer uses elements 0 to 2 directly, so the list
    /// needs at least three.
    /// </summary>
    public List<HorizontalList> _meters = null;
    public GameObject _model = null;
    public PlayerAttack _playerAttack = null;
    public Bow _playerBow = null;
    public Hookshot _playerHookshot = null;

    /// <summary>
    /// This index is 1-indexed because the _players dictionary is 1-indexed.
    /// </summary>
    int _currentPlayer = 1;
    /// <summary>
    /// The currently selected row, 0-indexed.
    /// </summary>   
    int _currentMeter = 0;
    /// <summary>
    /// The currently selected item in the row, 1-indexed.
    /// </summary>
    int _currentHorizPosition = 1;
    /// <summary>
    /// Holds the object NextPlayer creates for a fade. While it compares non-null, stick navigation
    /// and Start are ignored and NextPlayer will not create another.
    /// </summary>
    GameObject _fade = null;

    bool _playerPressedStart = false;

    /// <summary>
    /// Set by any A press that passes CanBuyRank. While it is true, UpdatePlayer keeps the snapshot
    /// below instead of retaking it and shows the cancel prompt.
    /// </summary>
    bool _skillPointsSpent = false;
    /// <summary>
    /// Snapshot of the profile that B writes back.
    /// </summary>
    int _initialUnusedPoints = 0;
    int _initialMeleeRank = 0;
    int _initialRangedRank = 0;
    int _initialBuildRank = 0;

    private void Start()
    {
        Globals.ResetPerGameStats();

        _currentPlayer = 1;
        _currentMeter = 0;
        _currentHorizPosition = 1;
        base.Start();

        // Shows player 1, or steps forward to the first registered slot if slot 1 is empty.
        SetupPlayer();

        // The main camera is moved away and made orthographic; clearing only depth lets this GUI
        // draw over what is already on screen.
        Camera.main.transform.position = new Vector3( -1000, -1000, -1000 );
        Camera.main.isOrthoGraphic = true;
        Camera.main.cullingMask = 1; // Only show GUI on GUI layer.
        Camera.main.clearFlags = CameraClearFlags.Depth;

        // Globals._game is checked for null before its level flag is read.
        if ( Globals._game && Globals._game._isLevel )
        {
            Instantiate( Resources.Load( "Cameras/GUICamera" ) );
        }
    }

    protected override void IntroUpdate()
    {
        base.IntroUpdate();
        // The intro is cut short: after the base step the state is forced to IDLE and the current
        // player is redrawn.
        _menuState = MenuState.IDLE;
        UpdatePlayer();
    }


    protected void SetupPlayer()
    {
        // An unregistered slot is skipped by advancing. NextPlayer calls back here, so the two
        // recurse until a registered slot or the end of the slots.
        if ( !Globals._players.ContainsKey( _currentPlayer ) )
        {
            NextPlayer();
        }
        else
        {
            // Each player starts on row 0 at position 1, which CanBuyRank accepts when that row's
            // rank is 0.
            _currentMeter = 0;
            _currentHorizPosition = 1;
            UpdatePlayer();
            _meters[0].GetComponent<LevelUpIcons>().Activate();
            _meters[1].GetComponent<LevelUpIcons>().Deactivate();
            _meters[2].GetComponent<LevelUpIcons>().Deactivate();
            _meters[0].GetComponent<LevelUpIcons>().SetCursor( _currentHorizPosition );
        }
    }

    protected void UpdatePlayer()
    {
        // Each row rebuilds its overlays: a check below the current rank, none on it, and a lock
        // above it.
        foreach ( HorizontalList meter in _meters )
        {
            meter.SetCurrentPlayer( _currentPlayer );
        } 
        
        Player player = Globals._players[_currentPlayer];
        PlayerProfile profile = player._profile;

        _playerNameText.text = player._name;
        SkinnedMeshRenderer renderer = _model.GetComponentInChildren<SkinnedMeshRenderer>();
        renderer.material.SetTexture( "_MainTex", Globals._players[_currentPlayer]._texture._modelTexture );

        profile.CheckLevel();

        int xp = profile.GetXPToNextLevel();
        int meleeRank = profile._namedVariables["meleeRank"].GetValueInt();
        int rangedRank = profile._namedVariables["rangedRank"].GetValueInt();
        int buildRank = profile._namedVariables["buildRank"].GetValueInt();
        // Each bonus line multiplies a base value from the player prefab by the _bonus of the tick
        // at the current rank. For example, rank 2 reads tick 2, so each list needs more ticks
        // than the highest rank.
        _meleeBonusText.text = "Melee damage: " + _playerAttack._quickAttackDamage * PlayerProfile._meleeMeterDefinitions.GetValueMeterTickList()[meleeRank]._bonus.GetValueFloat();
        _rangedBonusText.text = "Dynamite charge time: " + _playerBow._maxChargeTime * PlayerProfile._rangedMeterDefinitions.GetValueMeterTickList()[rangedRank]._bonus.GetValueFloat();
        _buildBonusText.text = "Hookshot length: " + _playerHookshot.hookshotDistance * PlayerProfile._buildMeterDefinitions.GetValueMeterTickList()[buildRank]._bonus.GetValueFloat();
        
        UpdateAbilityText();

        CheckPurchaseSkillStatus();

        // With no points left, every row also locks the slot at its current rank, which
        // SetCurrentPlayer had left open.
        var unusedPoints = profile._unusedSkillPoints.GetValueInt();
        if ( unusedPoints == 0 )
        {
            foreach ( HorizontalList meter in _meters )
            {
                meter.LockRemainingItems();
            }
        }

        // Without a pending purchase the snapshot is retaken on each redraw. After a purchase it
        // stays fixed until Start or B clears the flag.
        if ( !_skillPointsSpent )
        {
            _initialUnusedPoints = profile._unusedSkillPoints.GetValueInt();
            _initialMeleeRank = profile._namedVariables["meleeRank"].GetValueInt();
            _initialRangedRank = profile._namedVariables["rangedRank"].GetValueInt();
            _initialBuildRank = profile._namedVariables["buildRank"].GetValueInt();

            _cancelPurchases.active = false;
            _cancelPurchases.transform.GetChild( 0 ).gameObject.active = false;
        }
        else
        {
            _cancelPurchases.active = true;
            _cancelPurchases.transform.GetChild( 0 ).gameObject.active = true;
        }

        _skillPointsRemainingText.text = "Skill points: " + profile._unusedSkillPoints.GetValueInt();

        int level = (int)profile.GetStat( Stats.level );
        // The level stat is 0-based and shown 1-based: stat 0 shows "Level 1" and reads
        // _levelDefinitions[0]. Hit points are 100 plus that entry's bonus, so a bonus of 20 shows
        // 120.
        _levelText.text = "Level " + (1 + level);
        _xpText.text = "XP to next level: " + xp;
        _healthText.text = "Hit points: " + (100 + PlayerProfile._levelDefinitions[level]._bonus.GetValueInt()); 
    }

    protected override void MainUpdate()
    {
        // Input names join the player number and control name; for example, player 2's stick X is
        // "2LStickX".
        float xPlayerPad = Input.GetAxis( "" + _currentPlayer + "LStickX" );
        float yPlayerPad = Input.GetAxis( "" + _currentPlayer + "LStickY" );

        // The d-pad is read only while the stick is inside the deadzone, so the stick wins when
        // both are used; the d-pad's Y is negated before the same tests.
        if ( Mathf.Abs( yPlayerPad ) < PlayerControls._leftStickDownDeadzone )
        {
            yPlayerPad = -Input.GetAxis( "" + _currentPlayer + "DpadY" );
        }
        if ( Mathf.Abs( xPlayerPad ) < PlayerControls._leftStickDownDeadzone )
        {
            xPlayerPad = Input.GetAxis( "" + _currentPlayer + "DpadX" );
        }

        if ( _fade == null )
        {
            // Repeat delay: a move is taken only once _maxInputDelayTime has passed since
            // _curInputDelayTime, and each move stamps the current time.
            if ( Time.realtimeSinceStartup > _maxInputDelayTime + _curInputDelayTime )
            {
                // The branch order allows one move per step, and a diagonal push moves between
                // rows rather than along one.
                if ( Mathf.Abs( yPlayerPad ) < PlayerControls._leftStickDownDeadzone && Mathf.Abs( xPlayerPad ) < PlayerControls._leftStickDownDeadzone )
                {
                    // Releasing the stick sets the stamp to -_maxInputDelayTime, so the sum is 0
                    // and the next push moves at once.
                    _curInputDelayTime = -_maxInputDelayTime;
                }
                else if ( yPlayerPad < -PlayerControls._leftStickDownDeadzone )
                {
                    MoveDown();
                    _curInputDelayTime = Time.realtimeSinceStartup;
                }
                else if ( yPlayerPad > PlayerControls._leftStickDownDeadzone  )
                {
                    MoveUp();
                    _curInputDelayTime = Time.realtimeSinceStartup;
                }
                else if ( xPlayerPad < -PlayerControls._leftStickDownDeadzone )
                {
                    MoveLeft();
                    _curInputDelayTime = Time.realtimeSinceStartup;
                }
                else if ( xPlayerPad > PlayerControls._leftStickDownDeadzone )
                {
                    MoveRight();
                    _curInputDelayTime = Time.realtimeSinceStartup;
                }
            }
        }

        if ( Input.GetButtonDown( "" + _currentPlayer + "A" ) )
        {
            // Only the slot right after the row's current rank can be bought.
            if ( _meters[_currentMeter].CanBuyRank( _currentHorizPosition ) )
            {    
                string ability = _meters[_currentMeter].BuyRank();
                // This is set even when BuyRank returns "0", so the snapshot stays fixed from here
                // on.
                _skillPointsSpent = true;

                // BuyRank returns "0" when denied; otherwise the returned ability string is passed
                // to the model as an animation name.
                if ( ability != "0" )
                {
                    UpdatePlayer();
                    PlayerParticles.SpawnLevelUpEffect( _model );
                    PlayerAnimations animations = _model.GetComponent<PlayerAnimations>();
                    animations.PlayAnimation( ability );
                    LevelUpIcons icons = _meters[_currentMeter].GetComponent<LevelUpIcons>();
                    icons.SetCursor( _currentHorizPosition );
                }
            }
            else
            {
                Globals.PlaySound( GnomadSound.M_DENIED, Globals.GetMenuAudioSource(), false );
            }
        }

        // Start ends the turn only inside a level, and not while a player-change fade runs; the
        // flag makes later player changes use a fade.
        if ( _fade == null && Input.GetButtonDown( "" + _currentPlayer + "Start" ) && Globals._game._isLevel )
        {
            // The outgoing player's cursor is hidden; SetupPlayer activates row 0 again for the
            // next player.
            _meters[_currentMeter].GetComponent<LevelUpIcons>().Deactivate();

            _playerPressedStart = true;
            NextPlayer();
            _skillPointsSpent = false;
        }
        else if ( Input.GetButtonDown( "" + _currentPlayer + "B" ) )
        {
            // B restores the snapshot of points and all three ranks for the current player, then
            // redraws.
            PlayerProfile profile = Globals._players[_currentPlayer]._profile;
            profile._unusedSkillPoints.SetValueInt( _initialUnusedPoints );
            profile._namedVariables[ "meleeRank" ].SetValueInt( _initialMeleeRank );
            profile._namedVariables[ "rangedRank" ].SetValueInt( _initialRangedRank );
            profile._namedVariables[ "buildRank" ].SetValueInt( _initialBuildRank );

            _skillPointsSpent = false;
            UpdatePlayer();
        }
    }

    private void Update()
    {
        if ( _menuState == MenuState.INTRO )
        {
            IntroUpdate();
        }

        if ( _menuState == MenuState.IDLE )
        {
            MainUpdate();

            // Outside a level, B or Start backs out. When the game is paused, only the pausing
            // player can do this; otherwise only the dominant player can.
            if ( _backMenu && !Globals._game._isLevel )
            {
                int pauseController = Globals._dominantPlayer;
                if ( Globals._isGamePaused )
                {
                    pauseController = Globals._pausedPlayerNumber;
                }

                if ( Input.GetButton( "" + pauseController + "B" ) || Input.GetButton( "" + pauseController + "Start" ) )
                {
                    TriggerOutro();
                    Globals._currentMenu =
                        (GameObject)Instantiate( _backMenu );
                    PlayBackSound();
                }
            }
        }

        if ( _menuState == MenuState.OUTRO )
        {
            // OutroUpdate destroys this menu and its background at once.
            OutroUpdate();
        }

        // Reset idle animation if it is done playing.
        PlayerAnimations animation = _model.GetComponent<PlayerAnimations>();
        if ( !animation.IsAnimationPlaying( PlayerAnimations._veryIdleAnimationName ) )
        {
            animation.PlayAnimation( PlayerAnimations._veryIdleAnimationName );
        }
    }

    /// <summary>
    /// Transitions to next player's result screen
    /// or to victory screen when finished.
    /// </summary>
    protected void NextPlayer()
    {
        // Slots run 1 to 4; passing 4 loads the win level named by the scene's Game object and
        // resets the slot to 1.
        _currentPlayer++;
        if ( _currentPlayer > 4 )
        {
            Globals.LoadLevel( GameObject.Find( "Game" ).GetComponent<Game>()._winLevel, .5f );
            _currentPlayer = 1;
        }
        else if ( Globals._players.ContainsKey( _currentPlayer ) )
        {
            if ( _fade == null )
            {
                // Just fade in place if this is a level menu.
                if ( Globals._game._isLevel && _playerPressedStart )
                {
                    _fade = new GameObject( "Fade" );
                    Fade fade = _fade.AddComponent<Fade>();
                    // SetupPlayer is handed to the fade rather than called, so the new player's
                    // screen is set up from the fade.
                    fade.DoFade( .25f, SetupPlayer );

                    Globals.PlaySound( GnomadSound.M_SELECTION, Globals.GetMenuAudioSource(), false );
                }
                else
                {
                    SetupPlayer();
                }
            }
            else
            {
                Debug.LogError( "Trying to create a fade object but one already existed!" );
            }

        }
        else
        {
            // With players 1 and 3 registered, leaving player 1 reaches slot 2 here, and
            // SetupPlayer calls back in to reach 3.
            SetupPlayer();
        }
    }

    protected override void MoveUp()
    {
        _meters[_currentMeter].GetComponent<LevelUpIcons>().Deactivate();
        // Up moves to the next row index and stops at the last row; the position is then clamped
        // to that row's LastPosition.
        _currentMeter = Mathf.Min( _currentMeter + 1, _meters.Count - 1 );
        _currentHorizPosition = Mathf.Min( LastPosition(), _currentHorizPosition );
        _meters[_currentMeter].GetComponent<LevelUpIcons>().Activate();
        _meters[_currentMeter].GetComponent<LevelUpIcons>().SetCursor( _currentHorizPosition );
        UpdateAbilityText();

        Globals.PlaySound( GnomadSound.M_NAVIGATION, Globals.GetMenuAudioSource(), false );
        CheckPurchaseSkillStatus();
    }
    protected override void MoveDown()
    {
        _meters[_currentMeter].GetComponent<LevelUpIcons>().Deactivate();
        // Down moves toward row 0 and stops there.
        _currentMeter = Mathf.Max( 0, _currentMeter - 1 );
        _currentHorizPosition = Mathf.Min( LastPosition(), _currentHorizPosition );
        _meters[_currentMeter].GetComponent<LevelUpIcons>().Activate();
        _meters[_currentMeter].GetComponent<LevelUpIcons>().SetCursor( _currentHorizPosition );
        UpdateAbilityText();

        Globals.PlaySound( GnomadSound.M_NAVIGATION, Globals.GetMenuAudioSource(), false );
        CheckPurchaseSkillStatus();
    }

    protected void CheckPurchaseSkillStatus()
    {
        PlayerProfile profile = Globals._players[_currentPlayer]._profile;
        // The purchase prompt shows only when the cursor is on the next buyable slot and at least
        // one point remains.
        if ( _meters[_currentMeter].CanBuyRank( _currentHorizPosition ) && profile._unusedSkillPoints.GetValueInt() > 0 )
        {
            _purchaseSkill.active = true;
            _purchaseSkill.transform.GetChild( 0 ).gameObject.active = true;
        }
        else
        {
            _purchaseSkill.active = false;
            _purchaseSkill.transform.GetChild( 0 ).gameObject.active = false;
        }
    }

    protected void MoveLeft()
    {
        // Left stops at position 1, while right stops at LastPosition.
        _currentHorizPosition = Mathf.Max( 1, _currentHorizPosition - 1 );
        _meters[_currentMeter].GetComponent<LevelUpIcons>().SetCursor( _currentHorizPosition );
        UpdateAbilityText();

        Globals.PlaySound( GnomadSound.M_NAVIGATION, Globals.GetMenuAudioSource(), false );
        CheckPurchaseSkillStatus();
    }

    protected void MoveRight()
    {
        _currentHorizPosition = Mathf.Min( LastPosition(), _currentHorizPosition + 1 );
        _meters[_currentMeter].GetComponent<LevelUpIcons>().SetCursor( _currentHorizPosition );
        UpdateAbilityText();

        Globals.PlaySound( GnomadSound.M_NAVIGATION, Globals.GetMenuAudioSource(), false );

        _purchaseSkill.active = true;
        _purchaseSkill.transform.GetChild( 0 ).gameObject.active = true;
        CheckPurchaseSkillStatus();
    }

    // The right limit is one less than the current row's tick count.
    int LastPosition()
    {
        // For a row of 5 ticks this returns 4, so the cursor runs from 1 to 4.
        return Globals._namedVariables[_meters[_currentMeter]._definitions].GetValueMeterTickList().Count - 1;
    }

    private void UpdateAbilityText()
    {
        // The cursor position is used directly as the tick index, so position 3 reads tick 3.
        MeterTick tick = Globals._namedVariables[_meters[_currentMeter]._definitions].GetValueMeterTickList()[Mathf.Max( 0, _currentHorizPosition )];
        int ability = tick._ability.GetValueInt();

        string description = null;

        // A negative ability id leaves no description. Otherwise the loop does not break, so the
        // last stat definition with a matching id supplies the text.
        if ( ability >= 0 )
        {      
            foreach ( StatDefinition def in PlayerProfile._statDefinitions )
            {
                
                if ( def._statID.GetValueInt() == ability )
                {
                    description = def._displayName.GetValueString();
                }
            }
        }
 
        // Clearing first means a tick with no match blanks the previous description.
        _descriptionText.text = "";
        if ( description != null )
        {
            _descriptionText.text += description;
        }
    }

    public override void Cleanup()
    {
        Destroy( gameObject );
        Destroy( _backgroundPrefab.gameObject );
    }

    /// <summary>
    /// There is no outro step here; the menu cleans up straight away.
    /// </summary>
    protected override void OutroUpdate()
    {
        Cleanup();
    }
}
