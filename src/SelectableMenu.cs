/*
 * In Start, turns item prefabs into live items, keeping exact MenuItem instances in a visible list
 * and all others as hidden button-bound items. During INTRO the items slide from y = 0 to _startY.
 * In IDLE the selection wraps through the list, and OUTRO destroys everything at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectableMenu : Menu
{
	public List<MenuItemBase> _itemPrefabs = new List<MenuItemBase>( );
	protected List<MenuItemBase> _hiddenItems = new List<MenuItemBase>( ); // Items that are bound to controller buttons.
	protected List<MenuItem> _menuItems = new List<MenuItem>( );
	public bool _shouldBackgroundSlide;
	
	protected void Start( )
	{
		base.Start( );
		Init( );
	}
	
	private void Init( )
	{
		for ( int key = 0; key < _itemPrefabs.Count; key++ )
		{
			// The type check is exact, so a subclass of MenuItem goes to the hidden list.
			if ( _itemPrefabs[key].GetType( ) == typeof( MenuItem ) )
			{
				_menuItems.Add( (MenuItem) Instantiate( _itemPrefabs[key] ) );
				_menuItems[_menuItems.Count - 1].Deactivate( );
				// Each visible item starts deactivated and hidden until PositionItems shows it.
				_menuItems[_menuItems.Count - 1].Hide( );
				_menuItems[_menuItems.Count - 1].SetParentMenu( this );
			}
			else
			{
				_hiddenItems.Add( (MenuItemBase) Instantiate( _itemPrefabs[key] ) );
				_hiddenItems[_hiddenItems.Count - 1].SetParentMenu( this );
			}
		}
		if ( _shouldBackgroundSlide )
		{
			_backgroundPrefab.gameObject.active = false;
		}
	}

	protected override void PositionItems( float startX, float startY )
	{
		base.IntroUpdate( );
		
		float xPos = startX, yPos = startY;
		
		// Position the background.
		if ( _shouldBackgroundSlide )
		{
			// The background trails the items by _startY: it is at y = 0 when they rest at _startY
			// and at -_startY when they start at 0.
			_backgroundPrefab.gameObject.transform.position = new Vector3( _backgroundPrefab.gameObject.transform.position.x, yPos - _startY, _backgroundPrefab.gameObject.transform.position.z );
		}
		
		// Position the items.
		for ( int key = 0; key < _menuItems.Count; key++ )
		{
			_menuItems[key].SetPosition( new Vector3( xPos, yPos, MenuManager._ITEM_Z_POS ) );
			_menuItems[key].gameObject.active = true;
			
			// With _startY 0.8 and _padding 0.1, items land at about 0.8, 0.7 and 0.6.
			yPos -= _padding;
		}
	}
	
	override protected void IntroUpdate( )
	{
		base.IntroUpdate( );
		_backgroundPrefab.gameObject.active = true;
		
		float x = _startX;
		float y = 0, startY = _startY;
		// Eases in along a quarter sine: halfway through _introTime, y is about 0.71 of _startY.
		y = startY * Mathf.Sin( ( Time.realtimeSinceStartup - _eventTime ) / _introTime * Mathf.PI / 2 );
		
		for ( int key = 0; key < _menuItems.Count; key++ )
		{
			_menuItems[key].Deactivate();
		}
		
		if ( Time.realtimeSinceStartup > _eventTime + _introTime )
		{
			if ( _menuItems.Count > 0 )
				_menuItems[_selectionIndex].Activate();
			_menuState = MenuState.IDLE;
			_eventTime = Time.realtimeSinceStartup;
			
			// Snaps to the exact rest position, since the sine value on the frame past _introTime
			// is not exactly 1.
			x = _startX;
			y = _startY;
		}
		
		PositionItems( x, y );
	}
	
	override protected void MoveDown( )
	{
		if ( _menuItems.Count > 1 )
		{
			MenuItem item = _menuItems[_selectionIndex];
			item.Deactivate();
			_selectionIndex--;
			// Wraps around, so with three items index 0 moves to 2.
			if ( _selectionIndex < 0 )
				_selectionIndex = _menuItems.Count - 1;
			item = _menuItems[_selectionIndex];
			item.Activate();
			// Menu.MainUpdate overwrites this with the current time right after the call.
			_curInputDelayTime = 0;
			
			PlayMoveSound( );
		}
	}
	
	override protected void MoveUp( )
	{
		if ( _menuItems.Count > 1 )
		{
			MenuItem item = _menuItems[_selectionIndex];
			item.Deactivate();
			_selectionIndex++;
			if ( _selectionIndex >= _menuItems.Count )
				_selectionIndex = 0;
			item = _menuItems[_selectionIndex];
			item.Activate();
			_curInputDelayTime = 0;
			
			PlayMoveSound( );
		}
	}
	
	public override void Cleanup( )
	{
		for ( int key = 0; key < _menuItems.Count; key++ )
		{
			_menuItems[key].Cleanup( );
			Destroy( _menuItems[key].gameObject );
		}
		for ( int key = 0; key < _hiddenItems.Count; key++ )
		{
			_hiddenItems[key].Cleanup( );
			Destroy( _hiddenItems[key].gameObject );
		}
		
		Destroy( gameObject );
		Destroy( _backgroundPrefab.gameObject );
	}
	
	override protected void OutroUpdate( )
	{
		// Destroy takes effect after the current frame, so the menu and its items vanish at the
		// end of the first OUTRO frame.
		Cleanup( );
	}
	
	// Adds a menu item on top of the stack.
	private void AddMenuItem( MenuItem item )
	{
		_menuItems.Add( item );
	}
}
