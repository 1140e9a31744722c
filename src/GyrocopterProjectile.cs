/*
 * Moves a projectile under a downward pull that grows every frame and is taken off its rigidbody
 * velocity. On trigger contact it damages a player or is destroyed by blocks and walls.
 */
using UnityEngine;

public class GyrocopterProjectile : MonoBehaviour {
	public int _damage;
	private float _currentGravity = 0.0f;
	public float _gravity = 9.8f;
	public Enemy _launcher;
	
	// Use this for initialization
	void Start () {
		// This replaces any inspector value, so every projectile deals 10.
		_damage = 10;
	}
	
	// Update is called once per frame
	void Update () {
		// From zero with deltaTime 0.02 this gives 0.00196, then about 0.00396 on the next frame.
		_currentGravity = _currentGravity + _currentGravity*Time.deltaTime + 0.5f*_gravity*Mathf.Pow(Time.deltaTime, 2);
		Vector3 v = rigidbody.velocity;
		Vector3 N = new Vector3(0, _currentGravity, 0);
		rigidbody.velocity = v - N;
	}
	
	void OnTriggerEnter(Collider c)
	{
		if(c.GetComponent<PlayerMovement>())
		{
			c.GetComponent<PlayerKillableControls>().MonsterAttack(_damage, transform.position, _launcher);
		}
		if(c.GetComponent<Block>())
		{
			Destroy(gameObject);
		}
		if(c.GetComponent<Wall>())
		{
			Destroy(gameObject);
		}
	}
}
