using UnityEngine;

// Used as a baseclass for multi-part models
// With one main script on the object at the root 
// and having child objects with colliders the main can use
// The main script sets the Character property to itself and the child objects can use `Flesh.Character`
//
// Example: Teagan's hitboxes, particularly for attacks, are centered around her arms & weapons
// Both get this script -> When an attack hits either, it should impact Teagan
public class Flesh : MonoBehaviour
{
    /// <summary>
    /// Set by the root script. Attacks hitting any child part damage this object instead.
    /// </summary>
    public GameObject Character;
}
