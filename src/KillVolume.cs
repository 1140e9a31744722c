/*
 * Trigger volume that, on entry, destroys blocks or sets them on fire and kills enemies, and keeps
 * hitting non-floor blocks while they stay inside. The gizmo is drawn from separately set location
 * and size fields, not from the collider.
 */
using UnityEngine;

public class KillVolume : MonoBehaviour {

	// Position vector for death region
	public Vector3 _deathLocation;
	// Vector for death region
	public Vector3 _deathRegion;
	// Should this affect players?
	public bool _shouldAffectPlayers;
	// Should this affect enemies?
	public bool _shouldAffectEnemies;
	public bool _shouldAffectBlocks;
	public bool _shouldAffectFloorBlocks;
	
	public bool _burnsBlocks;
	public bool _teleportsPlayersRatherThanKills;
	public int _fireDamageAmount;
	public float _fireDamageTimeInterval;
	public float _fireDuration;
	
	void OnDrawGizmos() {
		Color c = new Color(Globals.sBlue.r, Globals.sBlue.g, Globals.sBlue.b, 0.5f);
		Gizmos.color = c;
		Gizmos.DrawCube(_deathLocation, _deathRegion);
	}
	
	// Use this for initialization
	void Start () {
		// Flattens the volume onto the z = 0 plane at start.
		Vector3 v = transform.position;
		v.z = 0.0f;
		transform.position = v;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnTriggerEnter(Collider other){
		if (_shouldAffectBlocks || _shouldAffectFloorBlocks){
			Block block = other.GetComponent<Block>();
			if(block){
				// This reads as (!IsFloor && !_shouldAffectFloorBlocks) ||
				// _shouldAffectFloorBlocks. With the floor flag set, every block is hit; otherwise
				// only non-floor blocks are.
				if (!block.IsFloor && !_shouldAffectFloorBlocks || _shouldAffectFloorBlocks) {
					if( _burnsBlocks ){
						BurnBlock(block);
					}else{
						block.DestroyBlock();
					}
				}
			}
		}
		if (_shouldAffectEnemies){
			Enemy enemy = other.GetComponent<Enemy>();
			if( enemy ){
				enemy.CalculatePreDeathExperience( 0 );
				enemy.KillEnemyAndCreateBlock();
			}
		}
		
	}
	void OnTriggerStay(Collider other){
		// Continuing contact checks only _shouldAffectBlocks and skips floor blocks and enemies.
		if (_shouldAffectBlocks){
			Block block = other.GetComponent<Block>();
			if(block && !block.IsFloor) {
				if( _burnsBlocks ){
					BurnBlock(block);
				}else{
					block.DestroyBlock();
				}
			}
		}
	}
	
	private void BurnBlock(Block other){
		FireDamage fire = other.GetComponent<FireDamage>();
		// An existing fire only has its duration restarted, so repeated contact never stacks fire
		// components or changes their damage settings.
		if( fire == null ){
			fire = other.gameObject.AddComponent<FireDamage>();
			fire._damageAmount = _fireDamageAmount;
			fire._damageTimeInterval = _fireDamageTimeInterval;
			fire._duration = _fireDuration;
		}else{
			fire.RefreshDuration();
		}
	}
}
