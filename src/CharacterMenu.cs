/*
 * Shows, for each controller slot, whether a player has signed in: a signed-in slot shows its
 * sign-out prompt, the player's name and a model in the player's texture, while an empty slot
 * shows its sign-in prompt and a blank name. Start hides every model, then each MainUpdate
 * refreshes the text first and the models second from Globals._players.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharacterMenuItem
{
	public GameObject _signInText;
	public GameObject _signOutText;
	public GameObject _playerModel;
	public GameObject _playerName;
}

public class CharacterMenu : SelectableMenu
{
	public List<CharacterMenuItem> _items;

	private void Start()
	{
		base.Start();
		UpdatePlayerText();

		// Hide models
		foreach( CharacterMenuItem item in _items )
		{
			SkinnedMeshRenderer renderer = item._playerModel.GetComponentInChildren<SkinnedMeshRenderer>();
			renderer.enabled = false;
		}
	}

	protected override void MainUpdate()
	{
		base.MainUpdate();
		UpdatePlayerText();
		UpdatePlayerModels();
	}

	private void UpdatePlayerText()
	{
		foreach( int i in Menu._controllerNumbers )
		{
			// Controller number i uses _items[i-1], so every number in Menu._controllerNumbers
			// must lie between 1 and _items.Count; controller 1 maps to the first item.
			CharacterMenuItem item = _items[i-1];

			// A signed-in slot turns on every child of the sign-out text and turns off every child
			// of the sign-in text; the else branch does the reverse.
			if( Globals._players.ContainsKey( i ) )
			{
				for(int k = 0; k < item._signOutText.transform.GetChildCount(); k++)
				{
					item._signOutText.transform.GetChild(k).gameObject.active = true;
				}

				for(int k = 0; k < item._signInText.transform.GetChildCount(); k++)
				{
					item._signInText.transform.GetChild(k).gameObject.active = false;
				}
				item._playerName.guiText.text = Globals._players[i]._name;
			}
			else
			{
				for(int k = 0; k < item._signOutText.transform.GetChildCount(); k++)
				{
					item._signOutText.transform.GetChild(k).gameObject.active = false;
				}
				for(int k = 0; k < item._signInText.transform.GetChildCount(); k++)
				{
					item._signInText.transform.GetChild(k).gameObject.active = true;
				}
				// Clearing the name means a player who signs out leaves no name behind in the
				// slot.
				item._playerName.guiText.text = "";
			}
		}
	}

	private void UpdatePlayerModels()
	{
		// Textures
		foreach( int i in Menu._controllerNumbers )
		{
			GameObject player = _items[i-1]._playerModel;
			SkinnedMeshRenderer renderer = player.GetComponentInChildren<SkinnedMeshRenderer>();

			if( Globals._players.ContainsKey( i ) )
			{
				// The renderer's enabled flag doubles as the shown state, so the intro animations
				// play only on the update where a slot becomes signed in, not on every update.
				if( !renderer.enabled )
				{
					renderer.enabled = true;

					// Play a full charge animation to help intro the character
					PlayerAnimations anim = player.GetComponent<PlayerAnimations>();
					anim.PlayAnimation( PlayerAnimations._veryIdleAnimationName );
					anim.PlayAnimation( PlayerAnimations._fullChargeSwingAnimationName );
				}
				// The texture is set on every update, so a change to the player's texture shows on
				// the next MainUpdate.
				renderer.material.SetTexture( "_MainTex", Globals._players[i]._texture._modelTexture );
			}
			else
			{
				if ( renderer.enabled )
				{
					renderer.enabled = false;
				}
			}
		}
	}

}
