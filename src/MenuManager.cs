/// <summary>
/// Settings shared by the menus.
/// </summary>
public class MenuManager
{
	// The GUI depth of menu items, above the pause menu's dimming overlay at 1000; each item's
	// background sits just behind its item.
	public const float _ITEM_Z_POS = 2000.0f;
}
