using UnityEngine;

public class Hookshotable : MonoBehaviour {

	public bool canBeCarried = true;					// Can the object be carried around above peons/player's heads? Default True
	public bool isCurrentlyCarried;						// Is the object being carried? Defauult False
	public bool isCurrentlyTargeted;					// Is the hookshot currently targeting this object? Default False
	public CanBeHitBy myCanBeHitBy;						// What hookshots can hit this object? See the CanBeHitBy enum below.
	
	private Glower _glower;								// The glower object that is able to glow/unglow material

	public enum CanBeHitBy {
		NO_HOOKSHOTS, 			// No hookshots
		ALL_HOOKSHOTS,			// All Hookshot Players
		UPGRADED_GRAB_ENEMIES,	// Players with upgraded hookshots that grab enemies.
		UPGRADED_GRAB_PLAYERS	// Players with upgraded hookshots that grab other players.
	}

	// Use this for initialization
	void Start () {
		// The Glower is looked up once at Start; the glow methods assume one was found on this
		// object or a child.
		_glower = GetComponentInChildren<Glower>();
	}
	
	/// <summary>
	/// Glow, InstantGlow and StopGlow all forward to the Glower and depend on Start having run
	/// first.
	/// </summary>
	public void Glow(Color color, float strength) {
		_glower.Glow(color, strength);
	}

	public void InstantGlow(Color color, float strength) {
		_glower.InstantGlow(color, strength);
	}

	public void StopGlow() {
		_glower.StopGlow();
	}
}
