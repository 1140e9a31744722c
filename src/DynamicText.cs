/*
 * Base for screen-space GUIText labels. On Awake it scales the text so glyphs keep their shape for
 * the camera's aspect and the font texture. A static helper converts world positions to 0–1
 * viewport coordinates through a lazily cached main camera. Subclasses override DestroyFlyingText
 * to run their own work before the object is destroyed.
 */
using UnityEngine;

public class DynamicText : MonoBehaviour
{
    public float	_baseScale = 0.5f;
    protected float _xToYRatio;
    /// <summary>
    /// Static, so every label shares one camera reference. It is set by Start or on the first
    /// GetScreenCoordinates call.
    /// </summary>
    protected static Camera _mainCamera;

    void Awake()
    {
        // For example, a 16:9 aspect with a square font texture gives a ratio of 0.5625, so x is
        // scaled by _baseScale × 0.5625.
        _xToYRatio = 1.0f / Camera.main.aspect * guiText.material.mainTexture.width / guiText.material.mainTexture.height;
        //manage font scale
        transform.localScale = new Vector3( _baseScale * _xToYRatio, _baseScale, 1 );
    }

    protected void Start()
    {
        if( _mainCamera == null )
        { _mainCamera = Camera.main; }
    }

    public static Vector2 GetScreenCoordinates( Vector3 worldPos )
    {
        if( _mainCamera == null )
        { _mainCamera = Camera.main; }

        Vector2 screenPos = _mainCamera.WorldToScreenPoint( worldPos );

        // Dividing by the camera's pixel size turns screen pixels into the 0–1 range that GUIText
        // positions use.
        screenPos.x = screenPos.x / _mainCamera.pixelWidth;
        screenPos.y = screenPos.y / _mainCamera.pixelHeight;
        
        return screenPos;
    }

    protected virtual void DestroyFlyingText()
    {
        Destroy( gameObject );
    }
}
