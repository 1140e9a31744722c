using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An EnemyLeveledList is essentially a container and way to organize Enemy GameObjects. The game
/// will loop through this list and instance one of these enemies based on an associated "Spawn Chance"
/// value with each object.
/// </summary>
public class EnemyLeveledList : MonoBehaviour {
    public GameObject[] _tierList = new GameObject[5];
    public int[] _level01Chances = { 100, 0, 0, 0, 0 };
    public int[] _level02Chances = { 100, 0, 0, 0, 0 };
    public int[] _level03Chances = { 100, 0, 0, 0, 0 };
    public int[] _level04Chances = { 100, 0, 0, 0, 0 };
    public int[] _level05Chances = { 100, 0, 0, 0, 0 };
    public int[] _level06Chances = { 100, 0, 0, 0, 0 };
    public int[] _level07Chances = { 100, 0, 0, 0, 0 };
    public int[] _level08Chances = { 100, 0, 0, 0, 0 };
    public int[] _level09Chances = { 100, 0, 0, 0, 0 };
    public int[] _level10Chances = { 100, 0, 0, 0, 0 };
    public int[] _level11Chances = { 100, 0, 0, 0, 0 };
    public int[] _level12Chances = { 100, 0, 0, 0, 0 };
    public int[] _level13Chances = { 100, 0, 0, 0, 0 };
    public int[] _level14Chances = { 100, 0, 0, 0, 0 };
    public int[] _level15Chances = { 100, 0, 0, 0, 0 };

    List<int[]> _chancePerLevel;

    /// <summary>
    /// Built once on first access, in order, so index 0 is party level 1. Later replacements of the
    /// _levelNNChances arrays are not picked up.
    /// </summary>
    public List<int[]> ChancePerLevel
    {
        get
        {
            if (_chancePerLevel == null)
            {
                _chancePerLevel = new List<int[]>(15);
                _chancePerLevel.Add(_level01Chances);
                _chancePerLevel.Add(_level02Chances);
                _chancePerLevel.Add(_level03Chances);
                _chancePerLevel.Add(_level04Chances);
                _chancePerLevel.Add(_level05Chances);
                _chancePerLevel.Add(_level06Chances);
                _chancePerLevel.Add(_level07Chances);
                _chancePerLevel.Add(_level08Chances);
                _chancePerLevel.Add(_level09Chances);
                _chancePerLevel.Add(_level10Chances);
                _chancePerLevel.Add(_level11Chances);
                _chancePerLevel.Add(_level12Chances);
                _chancePerLevel.Add(_level13Chances);
                _chancePerLevel.Add(_level14Chances);
                _chancePerLevel.Add(_level15Chances);
            }
            return _chancePerLevel;
        }
    }
    void Awake()
    {
    }

    /// <summary>
    /// averagePartyLevel is a zero-based index from 0 to 14. Values outside that range throw from
    /// the list indexer.
    /// </summary>
    public GameObject getPrefabToInstantiate(int averagePartyLevel)
    {
        int tierIndex = getTierIndex(ChancePerLevel[averagePartyLevel]);

        // -1 means the roll was not covered because the row sums to less than 100. An index beyond
        // the 5-entry _tierList would still throw.
        if(tierIndex != -1 && tierIndex < 15)
        {
            return _tierList[tierIndex];
        }
        return null;
    }

    /// <summary>
    /// loops through a line of the spawn chance list for the party level to find the
    /// appropriate tier.
    /// 
    /// Example Chances by Party Level
    /// [100, 0, 0, 0, 0]   means 100% chance for Tier0
    /// [80, 20, 0, 0, 0]   means 80%  for Tier0
    ///                           20%  Tier1
    /// 
    /// </summary>
    private int getTierIndex(int[] spawnChances)
    {
        // The roll runs from 1 to 100 inclusive. Each entry is subtracted in order and the first
        // entry that brings it to zero or below is chosen. Example: with [80, 20, ...], a roll of
        // 85 gives 5 after tier 0, then -15 at tier 1, so tier 1 is returned.
        int roll = Random.Range(0, 100) + 1;

        for (int i = 0; i < spawnChances.Length; i++)
        {
            roll -= spawnChances[i];
            if(roll <= 0)
            {
                return i;
            }
        }
        return -1;
    }
}
