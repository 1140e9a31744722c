/*
 * Loads tooltip definitions from an XML resource into a static dictionary keyed by ID and tracks
 * the highest ID seen. Each TooltipManager instance gets a seen-flag array sized from that highest
 * ID. Loading happens once: later calls return early while any definition exists, and an instance
 * created before loading gets a one-slot array. TooltipDisplay reads these struct entries and
 * writes them back to track display status.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Settings for one tooltip: its text and optional button icon, the skip, initial, repeat and pause
/// thresholds, the stats those thresholds compare against, and the current display status.
/// </summary>
public struct TooltipDefinition
{
    public string			_tooltipText;
    public GameObject		_buttonPrefab;
    public int				_skipValue;
    public int				_initialValue;
    public int				_repeatValue;
    public int				_pauseValue;
    public Stats			_skipStat;
    public Stats			_showStat;
    public bool				_isTimeBased;
    public TooltipStatus	_displayStatus;

    // copying data constructor
    public TooltipDefinition( TooltipDefinition oldDef )
    {
        _tooltipText = oldDef._tooltipText;
        _buttonPrefab = oldDef._buttonPrefab;
        _skipValue = oldDef._skipValue;
        _initialValue = oldDef._initialValue;
        _repeatValue = oldDef._repeatValue;
        _pauseValue = oldDef._pauseValue;
        _skipStat = oldDef._skipStat;
        _showStat = oldDef._showStat;
        _isTimeBased = oldDef._isTimeBased;
        _displayStatus = oldDef._displayStatus == TooltipStatus.Undisplayed ? TooltipStatus.Once : TooltipStatus.Twice;
    }
}

public class TooltipManager
{
    public static Dictionary<int, TooltipDefinition>	_definitions = new Dictionary<int, TooltipDefinition>();
    public static int _maxID = 0;

    public bool[] _seenTooltip;

    public TooltipManager()
    {
        // Holds one flag per ID from 0 to _maxID inclusive, so a highest ID of 7 gives 8 entries.
        // Only IDs loaded before construction are covered.
        _seenTooltip = new bool[_maxID+1];
        for( int i=0; i < _maxID+1; i++ )
        {
            _seenTooltip[i] = false;
        }
    }

    public void Update()
    {
    }
	
    public static void LoadTooltipDefinitions( string path )
    {
        if( _definitions.Count > 0 )
        { return; }

        // A resource that does not exist makes Resources.Load return null, and ToString then
        // throws.
        string tooltipsXmlLayoutString = Resources.Load( "XML/" + path ).ToString();

        XmlDocument doc = new XmlDocument();
        // With a null resolver, external entities and DTDs referenced by the XML are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml( tooltipsXmlLayoutString );

        //get definition nodes
        XmlNodeList definitionNodes = doc.GetElementsByTagName( "definitions" );

        //for each definition node, find all definitions!
        for( int i = 0; i < definitionNodes.Count; ++i )
        {
            // Every child of every "definitions" element is a candidate. Non-element children such
            // as text or comments have null Attributes and are skipped below.
            XmlNodeList tooltipElements = definitionNodes[ i ].ChildNodes;

            //for each tooltip element, find
            for( int j = 0; j < tooltipElements.Count; ++j )
            {
                // Sets the defaults for absent attributes: empty text, no button, zero thresholds,
                // timeplayed for both stats, Undisplayed and not time based.
                TooltipDefinition td = new TooltipDefinition();
                td._tooltipText      = "";
                td._buttonPrefab     = null;
                td._skipValue        = 0;
                td._initialValue     = 0;
                td._repeatValue      = 0;
                td._pauseValue       = 0;
                td._skipStat         = Stats.timeplayed;
                td._showStat         = Stats.timeplayed;
                td._displayStatus    = TooltipStatus.Undisplayed;
                td._isTimeBased      = false;

                //from each element, extract necessary data!
                if( tooltipElements[ j ].Attributes != null )
                {
                    int id = -1;

                    // Attribute names are matched exactly and unknown ones are ignored. Malformed
                    // numbers or booleans make int.Parse or bool.Parse throw, and stat attributes
                    // are integer values cast to Stats.
                    for( int z = 0; z < tooltipElements[ j ].Attributes.Count; ++z )
                    {
                        if( tooltipElements[ j ].Attributes[ z ].Name == "text" )
                        {
                            td._tooltipText = tooltipElements[ j ].Attributes[ z ].Value;
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "button" )
                        {
                            // The button attribute names a global variable whose GameObject
                            // becomes the icon prefab, and the dictionary indexer throws if that
                            // name is unknown.
                            td._buttonPrefab = Globals._namedVariables[ tooltipElements[ j ].Attributes[ z ].Value ].GetValueGameObject();
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "skip" )
                        {
                            td._skipValue = int.Parse( tooltipElements[ j ].Attributes[ z ].Value );
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "initial" )
                        {
                            td._initialValue = int.Parse( tooltipElements[ j ].Attributes[ z ].Value );
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "repeat" )
                        {
                            td._repeatValue = int.Parse( tooltipElements[ j ].Attributes[ z ].Value );
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "pause" )
                        {
                            td._pauseValue = int.Parse( tooltipElements[ j ].Attributes[ z ].Value );
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "id" )
                        {
                            id = int.Parse( tooltipElements[ j ].Attributes[ z ].Value );
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "skipstat" )
                        {
                            td._skipStat = (Stats)int.Parse( tooltipElements[ j ].Attributes[ z ].Value );
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "showstat" )
                        {
                            td._showStat = (Stats)int.Parse( tooltipElements[ j ].Attributes[ z ].Value );
                        }
                        else if( tooltipElements[ j ].Attributes[ z ].Name == "timebased" )
                        {
                            td._isTimeBased = bool.Parse( tooltipElements[ j ].Attributes[ z ].Value );
                        }
                    }

                    // An element without a non-negative id is logged and left out.
                    if( id < 0 )
                    {
                        Debug.LogError("Missing proper ID");
                        continue;
                    }

                    //add tooltip to dictionary of tooltips
                    if( id > _maxID ) { _maxID = id; }
                    // Dictionary.Add throws on a duplicate id. _maxID keeps the highest id loaded
                    // so far.
                    _definitions.Add( id, td );
                }
            }
        }
    }
}
