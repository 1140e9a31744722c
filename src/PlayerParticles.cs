/*
 * Spawns a dust cloud where the player's character controller lands hard on a wall or Block
 * object, and offers a shared helper that attaches a level-up effect to a given object.
 */
using UnityEngine;

public class PlayerParticles : MonoBehaviour {

    private static GameObject _levelUpEffect;

    public GameObject _dustCloudEffect;
    public float _speedToSpawnDust = 10.0f; // The falling speed after which to trigger
    public float _angleFromNormal = 45.0f; // Get effects below <angle> from the normal only

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        GameObject hitObj = hit.gameObject;

        if( hitObj == null )
        {
            return;
        }

        bool isBlock = Wall.IsWall( hitObj ) || hitObj.GetComponent("Block") != null;
        if (isBlock)
        {
            // Requires falling faster than the threshold: the default of 10 needs a y velocity
            // below -10.
            if (hit.controller.velocity.y < -_speedToSpawnDust)
            {
                // Hits within _angleFromNormal of the normal: 45 degrees gives a cutoff of 0.71.
                float normalCutoff = Mathf.Cos(_angleFromNormal * Mathf.Deg2Rad);
                // The absolute value lets hits from either side of the normal count; landing
                // straight down on a floor gives 1 and spawns dust.
                float dotProd = Mathf.Abs(Vector2.Dot(hit.controller.velocity.normalized, hit.normal));
                if (dotProd > normalCutoff)
                {
                    Globals.CreateEffect(_dustCloudEffect, hit.point, Quaternion.Euler(hit.normal));
                }
            }
        }
    }

    public static void SpawnLevelUpEffect( GameObject obj )
    {
        if( _levelUpEffect == null )
        {
            // Loaded on first use and cached for every later call.
            _levelUpEffect = Resources.Load("Effects/LevelUpEffect", typeof(GameObject)) as GameObject;
        }

        GameObject effect = Instantiate(_levelUpEffect, obj.transform.position, Quaternion.identity) as GameObject;
        effect.transform.parent = obj.transform;        
    }
}
