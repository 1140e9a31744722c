/*
 * Tracks ground and side contacts in a dictionary keyed by instance ID, fed by trigger enter, stay
 * and exit. Valid resolves each collider to the object that counts as a contact. Carried blocks
 * and destroyed or no-longer-valid objects are dropped on contact and in each Update scrub.
 * IsGrounded and NearestCollidingObject read this set, and JumpOff with Jumped enforces a minimum
 * delay between jumps.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloorSensor : MonoBehaviour
{
    //The FloorSensor acts as an extension for the 
    //the gnomes feet. These objects hold the logic for
    //detecting if the current gnome is on the ground and 
    //provide the nearest object on the ground for the gnome.
    //FloorSensors hold a collection of floor objects.
    private Dictionary<int, GameObject> _collisions = new Dictionary<int, GameObject>();
    private float _lastJumpTime = 0;
    public float _minDotForFloorCollision = 0.5f;
    public float _minJumpDelay = 0.1f;

    void Update()
    {
        ScrubNullCollisions();
    }

    public bool IsGrounded
    {
        get
        {
            // Any valid contact counts, including walls touched from the side.
            return _collisions.Count != 0;
        }
    }

    public GameObject NearestCollidingObject
    {
        get
        {
            ScrubNullCollisions();
            float closestDistance = float.MaxValue;
            GameObject closestGameObject = null;
            bool isFloorStanding = false;
            foreach (GameObject g in _collisions.Values)
            {
                float sqrMag = (g.transform.position - transform.position).sqrMagnitude;
                bool isFloorJump = IsFloorJump(g);
                // Once a standing contact has been chosen, side contacts are ignored even if
                // closer. Before that, any closer contact wins, and the first standing contact
                // wins over a side one.
                if (isFloorJump || !isFloorStanding)
                {
                    // For example, with a side contact at squared distance 1 listed before a
                    // standing contact at 4, the side one is picked first. The standing one then
                    // replaces it even though it is farther away.
                    if (sqrMag < closestDistance || (isFloorJump && !isFloorStanding))
                    {
                        closestDistance = sqrMag;
                        closestGameObject = g;
                        isFloorStanding = isFloorStanding || isFloorJump;
                    }
                }
            }
            return closestGameObject;
        }
    }

    void ScrubNullCollisions()
    {
        //Finds if it still references any null objects
        //which would result from a floor object being destroyed
        List<int> toRemove = new List<int>();
        foreach (KeyValuePair<int, GameObject> kvp in _collisions)
        {
            GameObject val = kvp.Value;
            Block block = val == null ? null : val.GetComponent<Block>();
            // Contacts whose object no longer passes Valid are also removed.
            if (val == null || Valid(val) == null || (block != null && block.IsBeingCarried))
            {
                toRemove.Add(kvp.Key);
            }
        }
        foreach (int key in toRemove)
        {
            _collisions.Remove(key);
        }
    }

    /// <summary>
    /// A BlockSensor resolves to its parent's Block, so a block and its sensor share one key. Floor
    /// blocks fall through to the other checks. Children of a MachineHeart count as contacts.
    /// </summary>
    GameObject Valid(GameObject obj)
    {
        Block block = obj.GetComponent<Block>();
        BlockSensor blockSensor = obj.GetComponent<BlockSensor>();
        if (blockSensor != null)
        {
            block = blockSensor.transform.parent.GetComponent<Block>();
        }
        if (block != null && !block.IsFloor)
        {
            return block.gameObject;
        }
        if (obj.GetComponent<Wall>() != null || obj.GetComponent<Enemy>() != null || obj.GetComponent<OneWayWall>() != null)
        {
            return obj;
        }
        if (obj.GetComponent<MachineHeart>() != null)
        {
            return obj;
        }
        Transform parent = obj.transform.parent;
        if (parent && parent.GetComponent<MachineHeart>())
        {
            return obj;
        }
        return null;
    }

    void OnTriggerEnter(Collider collider)
    {
        GameObject obj = Valid(collider.gameObject);
        if (obj != null)
        {
            Block block = obj.GetComponent<Block>();
            
            if (block != null && block.IsBeingCarried)
            {
                _collisions.Remove(obj.GetInstanceID());
            }
            else
            {
                // Indexing by instance ID overwrites rather than duplicates. Stay re-adds contacts
                // removed earlier, such as a block that stopped being carried.
                _collisions[obj.GetInstanceID()] = obj;
            }
        }
    }

    void OnTriggerStay(Collider collider)
    {
        GameObject obj = Valid(collider.gameObject);
        if (obj != null)
        {
            Block block = obj.GetComponent<Block>();
            if (block != null && block.IsBeingCarried)
            {
                _collisions.Remove(obj.GetInstanceID());
            }
            else
            {
                _collisions[obj.GetInstanceID()] = obj;
            }
        }
    }

    void OnTriggerExit(Collider collider)
    {
        GameObject obj = Valid(collider.gameObject);
        if (obj != null)
        {
            if (_collisions.ContainsKey(obj.GetInstanceID()))
            {
                _collisions.Remove(obj.GetInstanceID());
            }
        }
    }

    /// <summary>
    /// obj is only checked for null. The answer depends only on fixed time since Jumped, so with a
    /// 0.1 delay after a jump at 5.00 it is false until 5.10.
    /// </summary>
    public bool JumpOff(GameObject obj)
    {
        if (obj == null)
        {
            return false;
        }
        return Time.fixedTime - _lastJumpTime >= _minJumpDelay;
    }

    public bool IsFloorJump(GameObject obj)
    {
        // Uses the point Gnomath.NearestPointOnOOBB returns for obj's transform, relative to this
        // sensor.
        Vector3 closestPoint = Gnomath.NearestPointOnOOBB(obj.transform, transform.position);
        Vector3 delta = closestPoint - transform.position;
        // Counts as standing when that point is within 0.1 units, or lies within 60 degrees of
        // straight down or straight up, since a dot of 0.5 is a 60 degree angle.
        return delta.sqrMagnitude < 0.01f ||
            Vector3.Dot(delta.normalized, Vector3.down) >= _minDotForFloorCollision ||
            Vector3.Dot(delta.normalized, Vector3.up) >= _minDotForFloorCollision;
    }

    public void Jumped()
    {
        _lastJumpTime = Time.fixedTime;
    }
}
