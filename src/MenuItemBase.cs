using UnityEngine;

public class MenuItemBase : MonoBehaviour
{
	public bool _pausePlayerOnly;
	public bool _shouldTriggerOutro = true;
	public bool _dominantPlayerOnly = true;
	
	protected Menu _parentMenu;
	
	protected void Awake( )
	{
	}
	
	public void SetParentMenu( Menu parentMenu )
	{
		_parentMenu = parentMenu;
	}
	
	private void Start( )
	{
	}
	
	protected void Update( ) 
	{ }
	
	// Has the player select this item.
	public void Fire( int playerNum )
	{
		// While paused, only the pausing player may select an item that is for them alone.
		if ( _pausePlayerOnly && Globals._isGamePaused && playerNum != Globals._pausedPlayerNumber )
			return;
		
		// Pull up the next menu!
		if ( _shouldTriggerOutro )
		{
			_parentMenu.TriggerOutro( );
			_parentMenu.PlaySelectionSound( );
		}
	}
	
	// Cleans all the active stuff.
	public virtual void Cleanup( )
	{
	}
	
	// Tells whether or not the menu item is active or not.
	public virtual bool IsActive( )
	{
		return true;
	}
}
