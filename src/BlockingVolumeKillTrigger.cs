/*
 * Kills or removes whatever overlaps this trigger, depending on the kill flags of the
 * BlockingVolume on its parent object. Start caches that parent, so the trigger must sit directly
 * under a BlockingVolume. Blocks are swept a few at a time each FixedUpdate from the director's
 * block list. Players, enemies and projectiles are handled as they enter, and enemies again while
 * they stay inside.
 */
using UnityEngine;

public class BlockingVolumeKillTrigger : MonoBehaviour {

    BlockingVolume _parent;
    /// <summary>
    /// Cursor into the director's block list; it persists across physics steps so the sweep resumes
    /// where the last batch stopped.
    /// </summary>
    int _blockListIndex = 0;

    /// <summary>
    /// Batch size per FixedUpdate. With 200 blocks, one full sweep takes 20 steps plus one more
    /// step that only wraps the cursor.
    /// </summary>
    int _blocksCheckedPerFrame = 10;
    // Use this for initialization
    void Start () 
    {
        _parent = transform.parent.GetComponent<BlockingVolume>();
    }

    void FixedUpdate () 
    {
        if(_parent._killBlocks)
        {
            for (int i = 0; i < _blocksCheckedPerFrame; i++)
            {
                // Checked before indexing, so a list that shrank since the last step just restarts
                // the sweep. The break ends this step's batch.
                if (_blockListIndex >= _parent.Director._blocks.Count)
                {
                    _blockListIndex = 0;
                    break;
                }
                Block curBlock = _parent.Director._blocks[_blockListIndex];

                // Destroyed or missing entries are skipped, but the cursor still advances past
                // them.
                if (curBlock)
                {
                    if (!curBlock.IsFloor)
                    {
                        // Overlap is tested with the bounds of both colliders, not by trigger
                        // events.
                        if (Gnomath.IntersectAABB(collider.bounds, curBlock.collider.bounds))
                        {
                            curBlock.GetComponent<BlockHitPoints>().Kill();
                        }
                    }
                }
                _blockListIndex++;
            }
        }
    }

    /// <summary>
    /// Categories are tried in order: players, enemies, then projectiles. The first one that
    /// matches returns, so one collider is handled at most once per entry.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if(_parent._killPlayers)
        {
            if (other.GetComponent<PlayerName>())
            {
                // Hit points live on the parent of the collider that carries PlayerName.
                other.transform.parent.GetComponent<PlayerHitPoints>().Kill();
                return;
            }
        }

        if(_parent._killEnemies)
        {
            Enemy enemy = other.GetComponent<Enemy>();
            if (enemy)
            {
                enemy.CalculatePreDeathExperience(0); // don't leave chalice dust
                enemy.KillEnemyAndCreateBlock();
                return;
            }
        }

        Projectile proj = other.GetComponent<Projectile>();
        
        if(proj != null)
        {
            // Whether a projectile was fired by an enemy decides which of the two projectile flags
            // applies.
            if (!proj.IsFiredByEnemy)
            {
                if(_parent._killPlayerProjectiles)
                {
                    proj.destroyObject();
                    return;
                }
            }
            else
            {
                if(_parent._killEnemyProjectiles)
                {
                    proj.destroyObject();
                    return;
                }
            }
        }

    }

    void OnTriggerStay(Collider other)
    {
        // ensure that the player isn't stuck in a killtrigger
        if(_parent._killEnemies)
        {
            Enemy enemy = other.GetComponent<Enemy>();
            if(enemy)
            {
                enemy.KillEnemyAndCreateBlock();
            }
        }
        else
        {
            // Any collider staying inside, players included, stops colliding physically with this
            // trigger's collider from here on.
            Physics.IgnoreCollision(other, collider);
        }
    }
}
