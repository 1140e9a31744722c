/*
 * Named, typed settings values held in a shared dictionary: each variable adds itself under its
 * name when constructed, and callers then read and write it through the base class's virtual
 * accessors. A subclass overrides only the accessors for its own type, and the base versions do
 * nothing or return fixed defaults. Numeric variables clamp every write into their min and max.
 * The two enum variables store a clamped int and parse lowercase keywords, and the SFX volume
 * variable copies each write to the audio listener.
 */
using System.Collections.Generic;
using UnityEngine;

public class NamedVariable {
	private string _name;

	public NamedVariable(string name, Dictionary<string, NamedVariable> dictionary){
		_name = name;
		// Dictionary.Add throws on a duplicate or null name, so each name can be registered only
		// once per dictionary.
		dictionary.Add(_name, this);
	}

	public string Name {
		get { return _name; }
	}

	/// <summary>
	/// SetValueFromString is the path for text input; subclasses without an override, such as the
	/// GameObject and list variables, ignore it.
	/// </summary>
	public virtual void SetValueFloat( float value ){}
	public virtual void SetValueInt( int value ){}
	public virtual void SetValueBool( bool value ){}
	public virtual void SetValueFromString(string s){}
	public virtual void IncValueFloat( float value ){}
	public virtual void IncValueInt( int value ){}
	public virtual void Toggle(){}

	public virtual float GetValueFloat(){ return 0; }
	public virtual int GetValueInt(){ return 0; }
	public virtual bool GetValueBool(){ return false; }
	public virtual string GetValueString(){ return ""; }
	public virtual GameObject GetValueGameObject(){ return null; }
	public virtual List<MeterTick> GetValueMeterTickList(){ return null; }
	public virtual void SetValueStatDisplayCondition(StatDisplayCondition value){}
	public virtual StatDisplayCondition GetValueStatDisplayCondition(){ return StatDisplayCondition.Always; }
	public virtual void SetValueStatDisplayType(StatDisplayType value){}
	public virtual StatDisplayType GetValueStatDisplayType(){ return StatDisplayType.Bool; }
}

public class NamedVariableString : NamedVariable
{
	private string _value;

	public NamedVariableString( string name, Dictionary<string, NamedVariable> dictionary, string defaultValue ) : base(name, dictionary)
	{
		_value = defaultValue;
	}
	
	public override void SetValueFromString(string s){ _value = s; }
	public override string GetValueString(){ return _value; }
}

public class NamedVariableBool : NamedVariable
{
	private bool _value;

	public NamedVariableBool( string name, Dictionary<string, NamedVariable> dictionary, bool defaultValue ) : base(name, dictionary)
	{
		_value = defaultValue;
	}

	public override void Toggle(){ _value = !_value; }
	public override void SetValueBool(bool value){ _value = value; }
	/// <summary>
	/// bool.Parse accepts True or False in any case; other text throws FormatException and leaves
	/// the value unchanged.
	/// </summary>
	public override void SetValueFromString(string s){ SetValueBool( bool.Parse(s) ); }
	public override bool GetValueBool(){ return _value; }
	public override string GetValueString(){ return _value.ToString(); }
}

public class NamedVariableFloat : NamedVariable
{
	private float _value;
	private float _minValue;
	private float _maxValue;

	public NamedVariableFloat( string name, Dictionary<string, NamedVariable> dictionary, float defaultValue, float minValue, float maxValue ) : base(name, dictionary)
	{
		// The default is stored without clamping, so it can lie outside the range until the first
		// write.
		_value = defaultValue;
		_minValue = minValue;
		_maxValue = maxValue;
	}

	/// <summary>
	/// With a range of 0 to 1, 1.5 becomes 1 and -0.2 becomes 0; if min exceeds max, every write
	/// yields max.
	/// </summary>
	public override void SetValueFloat( float value ){ _value = Mathf.Min( Mathf.Max( _minValue, value ), _maxValue ); }
	/// <summary>
	/// float.Parse follows the current culture's number format; invalid text throws before any
	/// change is made.
	/// </summary>
	public override void SetValueFromString(string s){ SetValueFloat( float.Parse(s) ); }
	/// <summary>
	/// The sum is clamped after adding: 0.9 plus 0.3 with a max of 1 gives 1.
	/// </summary>
	public override void IncValueFloat( float value ){ _value = Mathf.Min( Mathf.Max( _minValue, _value + value ), _maxValue ); }
	public override float GetValueFloat(){ return _value; } 
	/// <summary>
	/// Any nonzero value reads as true.
	/// </summary>
	public override bool GetValueBool(){ return _value!=0; }
	public override string GetValueString(){ return _value.ToString(); }
}

public class NamedVariableInt : NamedVariable
{
	private int _value;
	private int _minValue;
	private int _maxValue;
	
	public NamedVariableInt( string name, Dictionary<string, NamedVariable> dictionary, int defaultValue, int minValue, int maxValue ) : base(name, dictionary)
	{
		_value = defaultValue;
		_minValue = minValue;
		_maxValue = maxValue;
	}
	
	public override void SetValueInt( int value ){ _value = Mathf.Min( Mathf.Max( _minValue, value ), _maxValue ); }
	public override void SetValueFromString(string s){ SetValueInt( int.Parse(s) ); }
	public override void IncValueInt( int value ){ _value = Mathf.Min( Mathf.Max( _minValue, _value + value ), _maxValue ); }
	public override int GetValueInt(){ return _value; }
	public override bool GetValueBool(){ return _value!=0; }
	public override string GetValueString(){ return _value.ToString(); }
}

public class NamedVariableStatDisplayCondition : NamedVariableInt
{
	/// <summary>
	/// The value is stored as an int clamped to 0..6, so a cast value outside that range is pinned
	/// to an end.
	/// </summary>
	public NamedVariableStatDisplayCondition( string name, Dictionary<string, NamedVariable> dictionary, StatDisplayCondition defaultValue ) : base(name, dictionary, (int)defaultValue, 0, 6) {}
	public override void SetValueStatDisplayCondition( StatDisplayCondition value ){ SetValueInt((int)value); }
	/// <summary>
	/// Matching is exact and case-sensitive; any other string, including mixed case, sets Always.
	/// </summary>
	public override void SetValueFromString(string s){ 
		if (s == "never") {
				SetValueStatDisplayCondition (StatDisplayCondition.Never);
		} else if (s == "postgame") {
				SetValueStatDisplayCondition (StatDisplayCondition.Postgame);
		} else if (s == "postgameteam") {
				SetValueStatDisplayCondition (StatDisplayCondition.PostgameTeam);
		} else if (s == "statsscreen") {
				SetValueStatDisplayCondition (StatDisplayCondition.StatsScreen);
		} else if (s == "persistent") {
				SetValueStatDisplayCondition (StatDisplayCondition.Persistent);
		} else {
				SetValueStatDisplayCondition (StatDisplayCondition.Always);
		}
	}
	/// <summary>
	/// The value is read back by casting the clamped int to the enum.
	/// </summary>
	public override StatDisplayCondition GetValueStatDisplayCondition(){ return (StatDisplayCondition)GetValueInt(); }
}

public class NamedVariableStatDisplayType : NamedVariableInt
{
	public NamedVariableStatDisplayType( string name, Dictionary<string, NamedVariable> dictionary, StatDisplayType defaultValue ) : base(name, dictionary, (int)defaultValue, 0, 5) {}
	public override void SetValueStatDisplayType( StatDisplayType value ){ SetValueInt((int)value); }
	/// <summary>
	/// Matching is exact here too, and anything unrecognised falls back to Float.
	/// </summary>
	public override void SetValueFromString(string s){ 
		if (s == "int") {
			SetValueStatDisplayType (StatDisplayType.Int);
		} else if (s == "time") {
				SetValueStatDisplayType (StatDisplayType.Time);
		} else if (s == "percentage") {
				SetValueStatDisplayType (StatDisplayType.Percentage);
		} else if (s == "bool") {
				SetValueStatDisplayType (StatDisplayType.Bool);
		} else {
				SetValueStatDisplayType (StatDisplayType.Float);
		}
	}
	public override StatDisplayType GetValueStatDisplayType(){ return (StatDisplayType)GetValueInt(); }
}

public class NamedVariableSfxVolume : NamedVariableFloat
{
	public NamedVariableSfxVolume( string name, Dictionary<string, NamedVariable> dictionary, float defaultValue, float minValue, float maxValue ) : base(name, dictionary, defaultValue, minValue, maxValue) {}
	
	/// <summary>
	/// The clamped value is pushed to the global AudioListener.volume on each set or increment. The
	/// constructor does not push the default, so the listener keeps its level until the first
	/// write.
	/// </summary>
	public override void SetValueFloat( float value ){ 
		base.SetValueFloat (value);

		AudioListener.volume = GetValueFloat();
	}

	public override void IncValueFloat( float value ){ 
		base.IncValueFloat (value);

		AudioListener.volume = GetValueFloat();
	}
}

public class NamedVariableGameObject : NamedVariable
{
	private GameObject _value;

	public NamedVariableGameObject( string name, Dictionary<string, NamedVariable> dictionary, GameObject value ) : base(name, dictionary)
	{
		_value = value;
	}
	
	public override GameObject GetValueGameObject(){ return _value; }
}

public class NamedVariableMeterTickList : NamedVariable
{
	private List<MeterTick> _value;

	/// <summary>
	/// The list is held by reference, so callers that change the returned list change the stored
	/// value; there is no setter.
	/// </summary>
	public NamedVariableMeterTickList( string name, Dictionary<string, NamedVariable> dictionary, List<MeterTick> value ) : base(name, dictionary)
	{
		_value = value;
	}
	
	public override List<MeterTick> GetValueMeterTickList(){ return _value; }
}
