/*
 * Spawns a hit effect at the position of a block or projectile that enters this trigger, using the
 * prefab that matches its kind.
 */
using UnityEngine;

public class EnemyHitEffects : MonoBehaviour {
	
	public GameObject _hitByBlockEffect;
	public GameObject _hitByProjectileEffect;
	public GameObject _hitBySwordEffect;
	public GameObject _peonAttackEffect;
	
	protected AudioController _audio;
	
	// Use this for initialization
	void Start () {
		_audio = transform.parent.GetComponent<AudioController>();
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Blocks are checked first, so an object that has both components gets only the block
		// effect.
		Block block = other.gameObject.GetComponent<Block>();
		if (block != null)
		{
			Globals.CreateEffect( _hitByBlockEffect, other.transform.position );
			return;
		}
		
		Projectile proj = other.gameObject.GetComponent<Projectile>();
		if (proj != null)
		{
			Globals.CreateEffect( _hitByProjectileEffect, other.transform.position );
			return;
		}
	}
	
}
