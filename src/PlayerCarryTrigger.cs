/*
 * Forwards enter and exit events of the carry trigger to the registered CarriedObjectManager, and
 * ignores them while none is set.
 */
using UnityEngine;

public class PlayerCarryTrigger : MonoBehaviour
{
	/// <summary>
	/// Set and cleared from outside; null means events are dropped.
	/// </summary>
	CarriedObjectManager _carriedObjectManager;

	public void setCarriedObjectManager(CarriedObjectManager carriedObjectManager)
	{
		this._carriedObjectManager = carriedObjectManager;
	}
	public void clearCarriedObjectManager()
	{
		_carriedObjectManager = null;
	}

	public void OnTriggerEnter(Collider other)
	{
		if (_carriedObjectManager)
		{
			_carriedObjectManager.alertPlayerCarryTriggerEnter(other.gameObject);
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (_carriedObjectManager)
		{
			_carriedObjectManager.alertPlayerCarryTriggerExit(other.gameObject);
		}
	}
}
