/*
 * Copies a named global's string value into this object's GUIText every frame; Start sets the text
 * colour to opaque black.
 */
using UnityEngine;

public class LinkGlobal : MonoBehaviour
{
    public string _globalToLink;

    void Start()
    {
        // Force black.
        gameObject.guiText.material.color = new Color( Color.black.r, Color.black.g, Color.black.b, 1.0f );
    }

    void Update () 
    {
        gameObject.guiText.text = Globals._namedVariables[_globalToLink].GetValueString();
    }
}
