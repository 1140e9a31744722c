/*
 * Holds one player's persistent data: a float array of stats indexed by Stats values, a dictionary
 * of named settings and progress flags, and the set of seen tooltips. Static loaders read XML
 * resources once into shared tables: stat definitions, which fix the stats array size; level XP
 * thresholds and bonuses; and one meter tick list per skill tree. LoadStatDefinitions must run
 * before Load, because Load sizes the stats array from the highest stat id found. Load and Dump
 * read and write the profile XML under the game data path. Rank buying and levelling then read the
 * shared tables and push bonuses onto the player's in-game components when they exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;

/// <summary>
/// Subclass constructors pass _dataItems and a name to each NamedVariable. The XML loaders then set
/// each entry whose Name equals an attribute name.
/// </summary>
public class DataCollection
{
    public Dictionary<string, NamedVariable> _dataItems = new Dictionary<string, NamedVariable>();
}

/// <summary>
/// One stat entry. Its id is its slot in the stats array, and UnlockAbility also writes to the stat
/// named by linkid when this one is unlocked.
/// </summary>
public class StatDefinition : DataCollection
{
    public NamedVariableString _displayName;
    public NamedVariableStatDisplayType _displayType;
    public NamedVariableStatDisplayCondition _displayCondition;
    public NamedVariableInt _statID;
    public NamedVariableInt _linkID;

    public StatDefinition()
    {
        _displayName = new NamedVariableString("name", _dataItems, "");
        _displayType = new NamedVariableStatDisplayType("type", _dataItems, StatDisplayType.Bool);
        _displayCondition = new NamedVariableStatDisplayCondition("condition", _dataItems, StatDisplayCondition.Always);
        _statID = new NamedVariableInt("id", _dataItems, 0, 0, 300);
        _linkID = new NamedVariableInt("linkid", _dataItems, 0, 0, 300);
    }
}

/// <summary>
/// One rank step of a skill tree: the stat it unlocks, the scale and bonus that
/// UpdateLevelSpecificBonuses applies, and the animation name that BuyRank returns.
/// </summary>
public class MeterTick : DataCollection
{
    public NamedVariableInt _ability;
    public NamedVariableFloat _scale;
    public NamedVariableFloat _bonus;
    public NamedVariableString _animationName;

    public MeterTick()
    {
        _ability = new NamedVariableInt("ability", _dataItems, 0, 0, 300);
        _scale = new NamedVariableFloat("scale", _dataItems, 0f, 0f, 100f);
        _bonus = new NamedVariableFloat("bonus", _dataItems, 0f, 0f, 100f);
        _animationName = new NamedVariableString("animation", _dataItems, "");
    }
}

/// <summary>
/// XP threshold to reach a level and the health bonus used at it. Its index in _levelDefinitions is
/// the level number.
/// </summary>
public class LevelDefinition : DataCollection
{
    public NamedVariableInt _xp;
    public NamedVariableInt _bonus;

    public LevelDefinition()
    {
        _xp = new NamedVariableInt("xp", _dataItems, 0, 0, 1000000);
        _bonus = new NamedVariableInt("bonus", _dataItems, 0, 0, 1000000);
    }
}

public class PlayerProfile
{   
    /// <summary>
    /// Indexed by the int value of Stats. It stays null until Load allocates it with _numStats
    /// entries.
    /// </summary>
    float[] _stats;
    NamedVariableSfxVolume _sfxVolume;
    NamedVariableFloat _musicVolume;
    NamedVariableBool _rumbleEnabled;
    NamedVariableInt _meleeRank;
    NamedVariableInt _rangedRank;
    NamedVariableInt _buildRank;
    public NamedVariableInt _unusedSkillPoints;
    public NamedVariableBool _playedTutorial;
    public NamedVariableBool _hasSeenGenerator;
    public NamedVariableBool _hasSeenTurret;
    public NamedVariableBool _hasHeldBlock;
    public NamedVariableBool _hasDazedGyrocopter;
    TooltipManager _tooltipManager;
    /// <summary>
    /// Every variable created in the constructor is entered here under its key. Dump writes each as
    /// an attribute, and Load looks each saved attribute up by name.
    /// </summary>
    public Dictionary<string, NamedVariable> _namedVariables = new Dictionary<string, NamedVariable>();
    int _playerNumber;
    /// <summary>
    /// One more than the highest stat id read by LoadStatDefinitions. It stays 0 until that runs.
    /// </summary>
    static int _numStats = 0;
    public static List<StatDefinition> _statDefinitions = new List<StatDefinition>();
    public static List<string> _abilityDefinitions = new List<string>();
    public static List<LevelDefinition> _levelDefinitions = new List<LevelDefinition>();
    /// <summary>
    /// Also entered in Globals._namedVariables under these keys, which is how BuyRank and
    /// DebugUpgradeFully reach the same lists by name.
    /// </summary>
    public static NamedVariableMeterTickList _meleeMeterDefinitions = 
        new NamedVariableMeterTickList("meleeMeter", Globals._namedVariables, new List<MeterTick>());
    public static NamedVariableMeterTickList _rangedMeterDefinitions =
        new NamedVariableMeterTickList("rangedMeter", Globals._namedVariables, new List<MeterTick>());
    public static NamedVariableMeterTickList _buildMeterDefinitions =
        new NamedVariableMeterTickList("buildMeter", Globals._namedVariables, new List<MeterTick>());

    /// <summary>
    /// Stat accessors index _stats, which this constructor leaves null, so they need Load to have
    /// run first.
    /// </summary>
    public PlayerProfile(int playerNumber)
    {
        _sfxVolume = new NamedVariableSfxVolume("sfxVolume", _namedVariables, 0.5f, 0f, 1f);
        _musicVolume = new NamedVariableFloat("musicVolume", _namedVariables, 0.5f, 0f, 1f);
        _rumbleEnabled = new NamedVariableBool("rumbleEnabled", _namedVariables, true);
        _meleeRank = new NamedVariableInt("meleeRank", _namedVariables, 0, 0, 15);
        _rangedRank = new NamedVariableInt("rangedRank", _namedVariables, 0, 0, 15);
        _buildRank = new NamedVariableInt("buildRank", _namedVariables, 0, 0, 15);
        _unusedSkillPoints = new NamedVariableInt("unusedSkillPoints", _namedVariables, 0, 0, 45);
        _playedTutorial = new NamedVariableBool("playedTutorial", _namedVariables, false);
        _hasSeenTurret = new NamedVariableBool("seenTurret", _namedVariables, false);
        _hasSeenGenerator = new NamedVariableBool("seenGenerator", _namedVariables, false);
        _hasHeldBlock = new NamedVariableBool("heldBlock", _namedVariables, false);
        _hasDazedGyrocopter = new NamedVariableBool("dazedGyrocopter", _namedVariables, false);
        _tooltipManager = new TooltipManager();
        _playerNumber = playerNumber;
    }

    public int CurrentLevel
    {
        get
        {
            // Zero-based level. LevelUp's flying text shows it plus one.
            return (int)_stats[(int)Stats.level];
        }
    }

    //-----------------------------------------------------------------------------------------
    // level progression loading
    //-----------------------------------------------------------------------------------------
    static void LoadTreeDefinitions(XmlNodeList xmlDefinitions, SkillTrees tree)
    {
        // Every child of a matching element becomes one MeterTick, appended in document order, so
        // its list index is its rank number. Child nodes without an attribute collection, such as
        // text or comments, are skipped. Attributes that match no field are ignored.
        for (int i = 0; i < xmlDefinitions.Count; i++)
        {
            XmlNodeList tickList = xmlDefinitions[i].ChildNodes;
            for (int j = 0; j < tickList.Count; j++)
            {
                MeterTick newTick = new MeterTick();
                if(tickList[j].Attributes != null)
                {
                    for(int k = 0; k < tickList[j].Attributes.Count; k++)
                    {
                        foreach(NamedVariable variable in newTick._dataItems.Values)
                        {
                            if(tickList[j].Attributes[k].Name == variable.Name)
                            {
                                variable.SetValueFromString(tickList[j].Attributes[k].Value);
                            }
                        }
                    }

                    // Any tree other than Melee or Ranged is stored in the build list.
                    if(tree == SkillTrees.Melee)
                    {
                        _meleeMeterDefinitions.GetValueMeterTickList().Add(newTick);
                    }
                    else if(tree == SkillTrees.Ranged)
                    {
                        _rangedMeterDefinitions.GetValueMeterTickList().Add(newTick);
                    }
                    else
                    {
                        _buildMeterDefinitions.GetValueMeterTickList().Add(newTick);
                    }
                }
            }
        }
    }

    public static void LoadCharacterProgressionInfo(string path)
    {
        if (_abilityDefinitions.Count > 0)
        {
            return;
        }

        // The path is relative to a Resources folder, under its XML subfolder. ToString on the
        // loaded text asset yields its contents.
        var textSet = Resources.Load("XML/" + path);
        string output = textSet.ToString();
        XmlDocument charDoc = new XmlDocument();
        charDoc.LoadXml(output);

        // LEVELS
        XmlNodeList leveldata = charDoc.GetElementsByTagName("levels");
        // Each child element of a levels element becomes the next LevelDefinition, so level N uses
        // the Nth child, counting from zero.
        for (int i = 0; i < leveldata.Count; i++)
        {
            XmlNodeList statList = leveldata[i].ChildNodes;
            for (int j = 0; j < statList.Count; j++)
            {
                LevelDefinition def = new LevelDefinition();

                if (statList[j].Attributes != null)
                {
                    // iterate over all attributes
                    for (int a = 0; a < statList[j].Attributes.Count; a++)
                    {
                        foreach (NamedVariable variable in def._dataItems.Values)
                        {
                            if (statList[j].Attributes[a].Name == variable.Name)
                            {
                                variable.SetValueFromString(statList[j].Attributes[a].Value);
                            }
                        }
                    }
                    _levelDefinitions.Add(def);
                }
            }
        }

        // METER DATA
        leveldata = charDoc.GetElementsByTagName("meleemeter");
        LoadTreeDefinitions(leveldata, SkillTrees.Melee);

        leveldata = charDoc.GetElementsByTagName("rangedmeter");
        LoadTreeDefinitions(leveldata, SkillTrees.Ranged);

        leveldata = charDoc.GetElementsByTagName("buildmeter");
        LoadTreeDefinitions(leveldata, SkillTrees.Build);
    }

    //-----------------------------------------------------------------------------------------
    // stat name, type loading
    //-----------------------------------------------------------------------------------------
    public static void LoadStatDefinitions(string path)
    {
        // Returns at once when definitions already exist, so repeat calls neither add duplicate
        // entries nor change _numStats.
        if (_statDefinitions.Count > 0)
        {
            return;
        }

        var textSet = Resources.Load("XML/" + path);
        string output = textSet.ToString();
        XmlDocument statDoc = new XmlDocument();
        statDoc.LoadXml(output);
        int highestStatID = 0;

        XmlNodeList statdefs = statDoc.GetElementsByTagName("definitions");
        for (int i = 0; i < statdefs.Count; i++)
        {
            XmlNodeList statList = statdefs[i].ChildNodes;
            for (int j = 0; j < statList.Count; j++)
            {
                StatDefinition def = new StatDefinition();

				if (statList[j].Attributes != null)
                {
                    // iterate over all attributes
                    for (int a = 0; a < statList[j].Attributes.Count; a++)
                    {
                        foreach (NamedVariable variable in def._dataItems.Values)
                        {
                            if (statList[j].Attributes[a].Name == variable.Name)
                            {
                                variable.SetValueFromString(statList[j].Attributes[a].Value);
                            }
                        }
                    }

                    // Tracks the highest id rather than counting entries, so ids may have gaps:
                    // ids 0, 2 and 7 give _numStats 8.
                    int id = def._statID.GetValueInt();
                    if (id > highestStatID)
                    {
                        highestStatID = id;
                    }
                    _statDefinitions.Add(def);
                }
            }
        }
        _numStats = highestStatID + 1;
    }

    //-----------------------------------------------------------------------------------------
    // profile save and loading
    //-----------------------------------------------------------------------------------------
    public void Load(string path)
    {
        // A fresh zeroed array on every call, sized by _numStats.
        _stats = new float[_numStats];
        XmlDocument saveGame = new XmlDocument();
        // With no resolver, external resources the file refers to are not fetched while parsing.
        saveGame.XmlResolver = null;

		// load data if it exists; else create appropriate data structures.
        if (File.Exists(Globals._gamedataPath + path))
        {
            saveGame.Load(Globals._gamedataPath + path);
        }
        else
        {
            // No save file yet: stats stay zero, and tooltips and named variables keep their
            // constructor defaults.
            for (int i = 0; i < _numStats; i++)
            {
                _stats[i] = 0f;
            }
            return;
        }

        // STATS
        XmlNodeList statdata = saveGame.GetElementsByTagName("stats");
        for (int i = 0; i < statdata.Count; i++)
        {
            XmlNodeList statList = statdata[i].ChildNodes;
            for (int j = 0; j < statList.Count; j++)
            {
                // A stat element with empty text keeps the value 0.
                float statValue = 0f;
                int statID = -1;

                // find the id
                for (int a = 0; a < statList[j].Attributes.Count; a++)
                {
                    if (statList[j].Attributes[a].Name == "id")
                    {
                        statID = int.Parse(statList[j].Attributes[a].Value);
                    }
                }

				// parse out the value - will be 0 by default
                if (statList[j].InnerText != "")
                {
                    statValue = float.Parse(statList[j].InnerText);
                }

				// check to see if the stat type exists in the game's stat table
                if (statID >= _numStats)
                {
                    Debug.LogError("StatID " + statID + " is higher than the total number of stats minus one: " + _numStats);
                }
                else
                {
                    _stats[statID] = statValue;
                }
            }
        }

        // TOOLTIPS
        XmlNodeList tooltipdata = saveGame.GetElementsByTagName("tooltips");
        // Marks a tooltip seen for each child's id attribute. The element name, tooltipN as Dump
        // writes it, is not read.
        for (int i = 0; i < tooltipdata.Count; i++)
        {
            XmlNodeList tooltipList = tooltipdata[i].ChildNodes;
            for (int j = 0; j < tooltipList.Count; j++)
            {
                for (int a = 0; a < tooltipList[j].Attributes.Count; a++)
                {
                    if (tooltipList[j].Attributes[a].Name == "id")
                    {
                        SeeTooltip(int.Parse(tooltipList[j].Attributes[a].Value));
                    }
                }

            }
        }

        // NAMED VARIABLES
        XmlNodeList variableData = saveGame.GetElementsByTagName("variables");
        // Only the first variables element is read. Each attribute name must be a key in
        // _namedVariables, or the dictionary lookup throws.
        for (int i = 0; i < variableData[0].Attributes.Count; i++)
        {
            _namedVariables[variableData[0].Attributes[i].Name].SetValueFromString(variableData[0].Attributes[i].Value);
        }
    }

    //-----------------------------------------------------------------------------------------
    // every value in this structure goes into the file.
    //-----------------------------------------------------------------------------------------
    public void Dump(string path)
    {
        // Writes the whole profile in one pass, replacing any file already at the path. numstats
        // is written but not read back, because Load sizes the array from the definitions.
        if (!Directory.Exists(Globals._gamedataPath))
        {
            Directory.CreateDirectory(Globals._gamedataPath);
        }
        // A null encoding makes XmlTextWriter write UTF-8.
        XmlTextWriter writer = new XmlTextWriter(Globals._gamedataPath + path, null);
        writer.WriteStartElement("profile");

        writer.WriteStartElement("numstats");
        writer.WriteString(_numStats.ToString());
        writer.WriteEndElement();

        // STATS DUMP
        writer.WriteStartElement("stats");
        for (int i = 0; i < _numStats; i++)
        {
            writer.WriteStartElement("stat");
            writer.WriteStartAttribute("id");
            writer.WriteString(i.ToString());
            writer.WriteEndAttribute();
            // Written with float.ToString, and Load reads it back with float.Parse. Both use the
            // current culture.
            writer.WriteValue(_stats[i].ToString());
            writer.WriteEndElement();
        }
        writer.WriteEndElement();

        //  TOOLTIP DUMP
        writer.WriteStartElement("tooltips");
        for (int i = 0; i < _tooltipManager._seenTooltip.Length; i++)
        {
            if (_tooltipManager._seenTooltip[i])
            {
                // The element name carries the index, for example tooltip3, and the same index is
                // written as the id attribute that Load reads.
                writer.WriteStartElement("tooltip" + i);
                writer.WriteStartAttribute("id");
                writer.WriteString(i.ToString());
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();

        // NAMED VARIABLES DUMP
        writer.WriteStartElement("variables");
        // All named variables become attributes of one variables element. Load reads them back by
        // attribute name.
        foreach (string key in _namedVariables.Keys)
        {
            writer.WriteStartAttribute(key);
            writer.WriteString(_namedVariables[key].GetValueString());
            writer.WriteEndAttribute();
        }
        writer.WriteEndElement();

        writer.WriteEndElement();
        writer.Close();
    }
    //-----------------------------------------------------------------------------------------

    public void SetStat(Stats index, float value)
    {
        _stats[(int)index] = value;
    }

    public void IncStat(Stats index, float value)
    {
        _stats[(int)index] += value;
    }

    public float GetStat(Stats index)
    {
        return _stats[(int)index];
    }

    public void SeeTooltip(int index)
    {
        // The index must fall within the tooltip manager's array. Load passes saved ids straight
        // through.
        _tooltipManager._seenTooltip[index] = true;
    }

    public bool HasSeenTooltip(int index)
    {
        return _tooltipManager._seenTooltip[index];
    }

    public string BuyRank(string rank, string definitions)
    {
        // Rank is a key into this profile's variables, and definitions is a key into
        // Globals._namedVariables for the tick list. Tick 0 is the starting rank, so with 4 ticks
        // ranks run 0 to 3. At rank 3, 3 + 1 >= 4 returns an empty string and changes nothing.
        List<MeterTick> meterList = Globals._namedVariables[definitions].GetValueMeterTickList();

        // make sure we're not at the max rank already
        if (_namedVariables[rank].GetValueInt() + 1 >= meterList.Count)
        {
            return "";
        }
        else
        {
			// increment our rank
            _namedVariables[rank].IncValueInt(1);

            // get the next set of bonus info
            MeterTick nextTick = meterList[_namedVariables[rank].GetValueInt()];

            // only update the character values if we're in a game
            if(Globals._players[_playerNumber]._gameObject)
            {
                UpdateLevelSpecificBonuses();
            }

            // Zero or more is read as a Stats index to unlock. A negative value unlocks nothing.
            if (nextTick._ability.GetValueInt() >= 0)
            {
                UnlockAbility((Stats)nextTick._ability.GetValueInt());
            }

            return nextTick._animationName.GetValueString();
        }
    }

    void UnlockAbility(Stats ability)
    {
        // Sets the ability's stat to 1. Then, for each definition with that id and a linkid of
        // zero or more, it copies the unlock_ability stat into the linked stat.
        Globals.CalculateTeamStats();

		// unlock the base ability
        _stats[(int)ability] = 1f;
        Debug.Log("unlocking " + ability + "(" + (int)ability + ")");

        // unlock example: shovel or alt shockwave
        // search stat definitions, find any links, and unlock those too!
        foreach (StatDefinition d in _statDefinitions)
        {
            if (d._statID.GetValueInt() == (int)ability)
            {
                if (d._linkID.GetValueInt() >= 0)
                {
                    // copy value from first spot in stats, which is unlock_ability please
                    _stats[d._linkID.GetValueInt()] = _stats[(int)Stats.unlock_ability];
                }
            }
        }

    }

    public void DebugUpgradeFully()
    {
        // bring to top of their offense trees
        for (int i = _meleeRank.GetValueInt(); i < Globals._namedVariables["meleeMeter"].GetValueMeterTickList().Count; i++)
        {
            BuyRank("meleeRank", "meleeMeter");
        }
        for (int i = _rangedRank.GetValueInt(); i < Globals._namedVariables["rangedMeter"].GetValueMeterTickList().Count; i++)
        {
            BuyRank("rangedRank", "rangedMeter");
        }
        for (int i = _buildRank.GetValueInt(); i < Globals._namedVariables["buildMeter"].GetValueMeterTickList().Count; i++)
        {
            BuyRank("buildRank", "buildMeter");
        }

        // level character up once
        DebugLevelUp();
    }

    public void DebugLevelUp()
    {
        LevelUp();
    }

    public void CheckLevel()
    {
        // Total XP is totalexp plus pgexpearned. While it meets the next level's threshold, the
        // loop levels up once and recomputes, so one call can gain several levels. With thresholds
        // 0, 100, 250 and 400, 300 XP at level 0 levels twice and stops at level 2.
        int playerLevel = (int)GetStat(Stats.level);
        // Keeps playerLevel + 1 a valid index before the loop reads it. It also means LevelUp
        // always advances, so the loop ends.
        if((playerLevel + 1) >= _levelDefinitions.Count)
        {
            return;
        }
        int playerXP = (int)GetStat(Stats.totalexp) + ((int)GetStat(Stats.pgexpearned));

        while (playerXP >= _levelDefinitions[playerLevel + 1]._xp.GetValueInt())
        {
            // The particle effect needs a mover. LevelUp separately checks for the game object.
            if(Globals._players[_playerNumber]._mover)
            {
                PlayerParticles.SpawnLevelUpEffect(Globals._players[_playerNumber]._mover.gameObject);
            }
            LevelUp();
            playerLevel = (int)GetStat(Stats.level);
            playerXP = (int)GetStat(Stats.totalexp) + ((int)GetStat(Stats.pgexpearned));
            Debug.Log("currentlevel = " + playerLevel);
            Debug.Log("current XP = " + playerXP);
            Debug.Log("current level xp = " + _levelDefinitions[playerLevel]._xp.GetValueInt());

            // Stops at the last level, where no next threshold exists.
            if ((playerLevel + 1) >= _levelDefinitions.Count)
            {
                return;
            }
        }
    }

	// take all of the rank-specific values stored in the XML, and apply them to the player.
    public void UpdateLevelSpecificBonuses()
    {
        // Health bonus comes from the current level's definition, bone scale and melee damage from
        // the melee tick, bow charge time from the ranged tick, and hookshot range from the build
        // tick. The game object and mover must carry the components used here.
        Player player = Globals._players[_playerNumber];

        player._gameObject.GetComponent<HitPoints>().SetHealthBonus(_levelDefinitions[(int)_stats[(int)Stats.level]]._bonus.GetValueInt());

        int meleeRank = _namedVariables["meleeRank"].GetValueInt();
        int rangedRank = _namedVariables["rangedRank"].GetValueInt();
        int buildRank = _namedVariables["buildRank"].GetValueInt();

        // Ranks index the tick lists directly, so each rank must be below its list's count.
        player._gameObject.SendMessage("SetBoneScale", _meleeMeterDefinitions.GetValueMeterTickList()[meleeRank]._scale.GetValueFloat());
        player._mover.GetComponent<PlayerAttack>().SetMeleeDamageScale(_meleeMeterDefinitions.GetValueMeterTickList()[meleeRank]._bonus.GetValueFloat());
        player._mover.GetComponent<Bow>().SetMaxChargeTime(_rangedMeterDefinitions.GetValueMeterTickList()[rangedRank]._bonus.GetValueFloat());
        player._mover.GetComponent<Hookshot>().SetHookshotRangeMultiplier(_buildMeterDefinitions.GetValueMeterTickList()[buildRank]._bonus.GetValueFloat());
    }

    public GameObject GetModelObject()
    {
        // Falls back to the center marker when the player has no mover.
        Mover mover = Globals._players[_playerNumber]._mover;
        GameObject obj = null;

        if (mover)
        {
            obj = mover.gameObject;
        }
        else
        {
            obj = Globals._players[_playerNumber]._centerMarker.gameObject;
        }

        return obj;
    }

    
    private void LevelUp()
    {
        // Nothing happens at the last level. Otherwise it grants one skill point and one level. In
        // a game, it then reapplies bonuses, restores full health, shows flying text and plays the
        // level-up sound.
        if (_stats[(int)Stats.level] < (_levelDefinitions.Count-1))
        {
            _unusedSkillPoints.IncValueInt(1);
            _stats[(int)Stats.level]++;

            GameObject player = Globals._players[_playerNumber]._gameObject;

            if(Globals._players[_playerNumber]._gameObject)
            {
                List<GameObject> objList = new List<GameObject>();
                GameObject cameraFocusObject = GetModelObject();

                // display text
                UpdateLevelSpecificBonuses();
                player.SendMessage("ToFullHealth");
                objList.Add(cameraFocusObject);
                // The text shows the stored level plus one, so stored level 1 displays as "Level
                // up: 2".
                Globals._game.CreateFlyingText<FlyingText>("LevelUpText", cameraFocusObject.transform.position, objList, "Level up: " + (_stats[(int)Stats.level] + 1), _playerNumber);

                // play sound
                Globals.PlaySound(GnomadSound.M_LEVELUP, Globals._players[_playerNumber]._mover.GetComponent<AudioSource>(), false);
            }
        }
    }

    /// <summary>
    /// At the last level there is no next level, and this returns 0.
    /// For example, a threshold of 250 with 180 XP returns 70. The result is zero or negative when
    /// CheckLevel has not yet applied a reached level.
    /// </summary>
    public int GetXPToNextLevel()
    {
        int playerLevel = (int)GetStat(Stats.level);
        if((playerLevel + 1) >= _levelDefinitions.Count)
        {
            return 0;
        }
        int playerXP = (int)GetStat(Stats.totalexp) + ((int)GetStat(Stats.pgexpearned));
        int result = _levelDefinitions[playerLevel + 1]._xp.GetValueInt() - playerXP;
        return result;
    }

	// allows us to do a one-liner to unlock something for every player who's logged in.
    public static void DoAction(string key)
    {
        // Sets the flag on every player's profile. The key must exist in each profile's variables,
        // or the lookup throws.
        foreach (Player p in Globals._players.Values)
        {
            p._profile._namedVariables[key].SetValueBool(true);
        }
    }

    public static bool HaveAllDoneAction(string key)
    {
        // Returns true with no players, since the loop never finds a false flag.
        foreach (Player p in Globals._players.Values)
        {
            if (!p._profile._namedVariables[key].GetValueBool())
            {
                return false;
            }
        }
        return true;
    }

    public static bool RemainingPlayersAreDead()
    {
        // A player who has won counts as finished along with the dead. With no players it returns
        // true.
        foreach (Player p in Globals._players.Values)
        {
            if(!p._gameInfo._hasWon && !p._gameInfo._isDead)
            {
                return false;
            }
        }
        return true;
    }
}
