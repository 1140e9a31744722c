/*
 * Spreads gyrocopters over stacked flight heights above the highest player, capped by this
 * marker's own height. Start fixes the top and the base cap, and AssignGyrocoptersToLanes gives
 * each copter, in list order, a YAirspace one lane lower than the one before.
 */
using UnityEngine;
using System.Collections.Generic;

public class GyrocopterLaneMarker : MonoBehaviour {

	public int _numOfLanes = 4;
	public float _spaceBetweenLanes = 3f;
	public float _distanceFromHighestPlayer = 3f;
	private float _topLaneLocation;
	private float _highestBottomLane;

	public bool DRAW_LANES = false;
	// Use this for initialization
	void Start () {
		_topLaneLocation = transform.position.y;
		_highestBottomLane = _topLaneLocation - (_numOfLanes * _spaceBetweenLanes);
	}

	public void AssignGyrocoptersToLanes(List<Gyrocopter> gyros) {
		List<PlayerMovement> players = new List<PlayerMovement>();
		foreach (Player currPlayer in Globals._players.Values) {
			if(currPlayer._gameObject) {
				players.Add(currPlayer._gameObject.GetComponentInChildren<PlayerMovement>());
			}
		}

		// Starting at 0 means players below 0 count as height 0.
		float highestPlayerElevation = 0;

		foreach (PlayerMovement currPlayer in players) {
			if(currPlayer.transform.position.y > highestPlayerElevation) {
				highestPlayerElevation = currPlayer.transform.position.y;
			}
		}

		// Example: top 20 with 4 lanes 3 apart gives a base cap of 8. With a player at 10 and
		// distance 3, 10 + 3 + 12 = 25 > 20, so the base drops to 8 and copters get 20, 17, 14,
		// 11; a fifth would get 8.
		if(highestPlayerElevation + _distanceFromHighestPlayer + (_numOfLanes * _spaceBetweenLanes) > _topLaneLocation) {
			highestPlayerElevation = _highestBottomLane;
		}

		int currLaneFactor = _numOfLanes - 1;
		foreach (Gyrocopter currGyro in gyros) {
			currGyro.YAirspace = highestPlayerElevation + (_spaceBetweenLanes * currLaneFactor + _distanceFromHighestPlayer);
			if(DRAW_LANES) {
				Vector3 lineBeg = new Vector3(currGyro.transform.position.x, currGyro.YAirspace, 0);
				Vector3 lineEnd = new Vector3(currGyro.transform.position.x + 10, currGyro.YAirspace, 0);
				Debug.DrawLine(lineBeg, lineEnd);
			}
			--currLaneFactor;
		}
	}

	public void OnDrawGizmos() {
		Gizmos.color = Globals.sBlue;
		Gizmos.DrawSphere(transform.position, 1f);
	}
}
