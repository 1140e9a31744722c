/*
 * One selectable entry. Deactivate and Activate swap it between its regular and selected GUIText,
 * and it keeps its own instance of an optional background GUITexture placed beside it.
 * SelectableMenu positions it through SetPosition, which also moves the background because that
 * instance is not parented to the item.
 */
using UnityEngine;

public class MenuItem : MenuItemBase
{
	public GUIText _displayRegular;
	public GUIText _displaySelected;
	public GUITexture _backgroundPrefab;
	public float _scale;
	public Vector2 _offset; // Offsets the background.
	/// <summary>
	/// Multiplies the background's pixel size and offset; Deactivate resets it to _scale.
	/// </summary>
	public float _selectedFactor;
	
	private bool _active;
	private float _childZDepth;
	
	public void SetPosition( Vector3 pos )
	{
		transform.position = pos;
		SetBackground( );
	}
	
	// Sets the position of the background.
	private void SetBackground( )
	{
		if ( _backgroundPrefab )
		{
			Rect offset = new Rect( );
			offset.x = 0;
			offset.y = 0;
			// For example, a 256 x 64 texture at factor 0.5 gets a 128 x 32 inset.
			offset.width = _backgroundPrefab.texture.width * _selectedFactor;
			offset.height = _backgroundPrefab.texture.height * _selectedFactor;
			_backgroundPrefab.pixelInset = offset;
			Vector3 scale = new Vector3(0, 0, 1);
			_backgroundPrefab.transform.localScale = scale;
			
			Vector3 pos = transform.position;
			pos.x = transform.position.x + _offset.x * _selectedFactor;
			pos.y = transform.position.y + _offset.y * _selectedFactor;
			// Slightly lower z than the items, so the background draws behind the item text.
			pos.z = MenuManager._ITEM_Z_POS - 0.0001f;
			_backgroundPrefab.transform.position = pos;
		}
	}
	
	void Start( )
	{
		if (_backgroundPrefab)
		{
			// Replaces the prefab reference with a scene copy; Cleanup later destroys that copy.
			_backgroundPrefab = (GUITexture)Instantiate( _backgroundPrefab );
		}
	}
	
	protected void Update( ) 
	{ 
		if ( _active )
			base.Update( ); // Active menu item's Update method.
		
		// Keeps all of the children in front of this parent object.
		foreach ( Transform tran in GetComponentsInChildren<Transform>( ) )
		{
			// GetComponentsInChildren includes this transform itself, so it is skipped.
			if ( tran != transform )
			{
				tran.localPosition = new Vector3( tran.localPosition.x, tran.localPosition.y, _childZDepth );
			}
		}
	}
	
	// Hides the GUI text.
	public void Hide( )
	{
		_displayRegular.gameObject.active = false;
		_displaySelected.gameObject.active = false;
		// The item's own object is hidden too; SelectableMenu.PositionItems turns it back on.
		gameObject.active = false;
	}
	
	// Activates the menu item.
	public void Activate( )
	{
		if ( _displayRegular )
		{
			_displayRegular.gameObject.active = false;
		}
		if ( _displaySelected )
		{
			_displaySelected.gameObject.active = true;
		}
		if ( _backgroundPrefab )
		{
			// A selected background is drawn at alpha 0.5, an unselected one at 0.25.
			_backgroundPrefab.color = new Color( _backgroundPrefab.color.r, _backgroundPrefab.color.g, _backgroundPrefab.color.b, 0.5f );
		}
		_active = true;
	}
	
	// Deactivates the menu item.
	public void Deactivate( )
	{
		if ( _displayRegular )
		{
			_displayRegular.gameObject.active = true;
		}
		if ( _displaySelected )
		{
			_displaySelected.gameObject.active = false;
		}
		if ( _backgroundPrefab )
		{
			_backgroundPrefab.color = new Color( _backgroundPrefab.color.r, _backgroundPrefab.color.g, _backgroundPrefab.color.b, 0.25f );
		}
		_selectedFactor = _scale;
		_active = false;
	}
	
	public override bool IsActive( )
	{
		return _active;
	}
	
	public override void Cleanup( )
	{
		if ( _backgroundPrefab )
			Destroy( _backgroundPrefab.gameObject );
	}
}
