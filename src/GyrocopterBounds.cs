using UnityEngine;

public class GyrocopterBounds : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Shows the collider's size as a translucent box in the editor; needs a collider.
	/// </summary>
	void OnDrawGizmos() {
		Color tempColor = new Color(0.5f, 0.5f, 0.5f, 0.2f);
		Gizmos.color = tempColor;
		Gizmos.DrawCube(transform.position, collider.bounds.size);
	}
}
