/*
 * Writes the fade alpha into this object's GUITexture colour, keeping its RGB, and starts the
 * timer at Awake.
 */
using UnityEngine;

public class FadingTexture : FadingText
{
    private void Awake()
    {
        _lastUpdateTime = Time.realtimeSinceStartup;
    }

    protected override void SetAlpha( float alpha )
    {
        guiTexture.color = new Color( guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, alpha );
    }
}
