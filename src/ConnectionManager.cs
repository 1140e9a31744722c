using UnityEngine;
using System.Collections.Generic;

// Keeps track of connections and updates them every frame.
public class ConnectionManager : MonoBehaviour {

	private List<Connection> _connections = new List<Connection>();
	private List<Connection> _connectionsToDestroy = new List<Connection>();

	void Update()
	{
		// Removals requested by Destroy are applied here, before the loop, because
		// Connection.Update can call Destroy and changing a List inside its own foreach throws.
		foreach(Connection connection in _connectionsToDestroy)
		{
			_connections.Remove (connection);
		}
		_connectionsToDestroy.Clear();

		foreach(Connection connection in _connections)
		{
			connection.Update ();
		}
	}

	internal void AddConnection(Connection connection)
	{
		this._connections.Add (connection);
	}

	internal void RemoveConnection(Connection connection)
	{
		// Deferred to the start of the next Update.
		_connectionsToDestroy.Add (connection);
	}
}
