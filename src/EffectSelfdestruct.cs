using UnityEngine;

public class EffectSelfdestruct : MonoBehaviour {

	// Use this for initialization
	void Start () {	}
	
	// Update is called once per frame
	void Update () 
	{
		// Destroys the object once no ParticleRenderer is left in it or its children.
		if( GetComponentsInChildren<ParticleRenderer>().Length == 0 )
		{
			Destroy( gameObject );
		}
	}
}
