/*
 * Draws one row of icons, one per texture, with check and lock overlays and a movable cursor.
 * Awake builds the cursor and sizes both overlay arrays from _textures, so _textures must already
 * be assigned then. Obtain and Lock add at most one overlay per slot. Unlock and ClearOverlays
 * destroy overlays, and SetCursor places the cursor by 1-based index.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelUpIcons : MonoBehaviour
{
    public List<Texture2D> _textures = null;
    /// <summary>
    /// Initial startposition for all the icons.
    /// </summary>
    public Vector2 _startPosition = new Vector2();
    public int _xPadding = 96;
    public Texture2D _obtainedTexture = null;
    public Texture2D _lockedTexture = null;
    public Texture2D _cursorTexture = null;
    public float _scale = .205f;

    /// <summary>
    /// This game object that is used as the cursor that traverses the icon list.
    /// </summary>
    GameObject _cursor = null;

    /// <summary>
    /// Both arrays hold one overlay slot per texture, null where none exists; a non-null entry
    /// stops a second overlay from being made.
    /// </summary>
    GameObject[] _obtainedIcons;
    GameObject[] _lockedIcons;

    void Awake()
    {
        _cursor = ButtonImage.PrepGUIImage( "Cursor", _cursorTexture, new Vector2(), _scale );
        
        _obtainedIcons = new GameObject[_textures.Count];
        _lockedIcons = new GameObject[_textures.Count];
    }

    void Start()
    {
        for ( int i = 0; i < _textures.Count; i++ )
        {
            Texture2D tex = _textures[i];
            // Slot i gets an x of _xPadding * i (0, 96, 192 with the default padding). The local
            // position set next is the same for every icon, so the spacing comes only from this
            // argument.
            GameObject icon = ButtonImage.PrepGUIImage( "Icon", tex, new Vector2( _xPadding * i, 0f ), _scale );
            icon.transform.parent = transform;
            // A z of 4.0 orders icons under the overlays (4.1) and the cursor (4.5).
            icon.transform.localPosition = new Vector3( _startPosition.x, _startPosition.y, 4.0f );
        }

        _cursor.transform.parent = transform;
        _cursor.transform.localPosition = new Vector3( _startPosition.x, _startPosition.y, 4.5f );
    }

    public void Obtain( int index )
    {
        // A repeat call for the same slot does nothing; an index outside the arrays throws.
        if ( _obtainedIcons[index] == null )
        {
            GameObject overlay = ButtonImage.PrepGUIImage( "Check", _obtainedTexture, new Vector2( _xPadding * index, 0f ), _scale );
            overlay.transform.parent = transform;
            overlay.transform.localPosition = new Vector3( _startPosition.x, _startPosition.y, 4.1f );
            _obtainedIcons[index] = overlay;
        }
    }

    public void Lock( int index )
    {
        if ( _lockedIcons[index] == null )
        {
            GameObject overlay = ButtonImage.PrepGUIImage( "Lock", _lockedTexture, new Vector2( _xPadding * index, 0f ), _scale );
            overlay.transform.parent = transform;
            overlay.transform.localPosition = new Vector3( _startPosition.x, _startPosition.y, 4.1f );
            _lockedIcons[index] = overlay;
        }
    }

    public void Unlock( int index )
    {
        // Unlike Obtain and Lock, this checks bounds, so a rank equal to the icon count (all ranks
        // bought) is ignored rather than throwing.
        if ( index < _textures.Count && _lockedIcons[index] )
        {
            Destroy( _lockedIcons[index] );
            _lockedIcons[index] = null;
        }
    }

    /// <summary>
    /// Move the cursor to the specified icon position.
    /// 1-indexed.
    /// </summary>    
    public void SetCursor( int index )
    {
        // Index 1 puts the cursor at x 0 and index 3 at 2 * 96 = 192, sized as the cursor texture
        // times _scale.
        Rect position = new Rect( _xPadding * ( index-1 ), 0, _cursorTexture.width * _scale, _cursorTexture.height * _scale );
        _cursor.guiTexture.pixelInset = position;
    }

    public void Activate()
    {
        _cursor.active = true;
    }

    public void Deactivate()
    {
        _cursor.active = false;
    }

    /// <summary>
    /// Removes "obtained" or "locked" icons.
    /// </summary>
    public void ClearOverlays()
    {
        // Each overlay is destroyed and its slot nulled so later Obtain and Lock calls create
        // fresh ones.
        for ( int i = 0; i < _textures.Count; i++ )
        {
            GameObject icon = _obtainedIcons[i];
            if ( icon )
            {
                Destroy( icon );
                _obtainedIcons[i] = null;
            }
            icon = _lockedIcons[i];
            if ( icon )
            {
                Destroy( icon );
                _lockedIcons[i] = null;
            }
        }
    }
}
