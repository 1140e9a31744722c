using UnityEngine;

public class ButtonImage : MonoBehaviour
{
    public string _buttonName;

    public Texture2D _texture;
    private Vector2 _startingPos;

    public float _scale = 1.0f;
    public Vector3 _offset = Vector3.zero;

    /// <summary>
    /// The value is used directly as radians per second in Mathf.Cos, so 5 gives one pulse about
    /// every 1.26 seconds.
    /// </summary>
    public float _pulseFrequency = 5;       // Waves per second
    public float _growAmount = 0.05f;

    public void SetStartingPos(Vector2 newStartingPos)
    {
        _startingPos = newStartingPos;
    }
   
    private void Awake()
    {
        // Get a texture
        gameObject.AddComponent<GUITexture>();
        guiTexture.texture = _texture;

        // Make sure it's hidden
        transform.localScale = Vector3.zero;

        // Start in the correct position
        guiTexture.pixelInset = new Rect( _startingPos.x + _offset.x / _scale, 
                                          _startingPos.y + _offset.y / _scale,
                                          _texture.width * _scale,
                                          _texture.height * _scale );
    }

    public void SetPosition( Vector2 position )
    {
        transform.position = new Vector3(position.x, position.y, 0.5f);
    }

    private void Start()
    {

    }

    private void Update()
    {
        // Real time keeps the pulse going while Time.timeScale is 0.
        float cosVal = 0.5f * ( Mathf.Cos( Time.realtimeSinceStartup * _pulseFrequency ) + 1 ); // Ranges from 0 to 1

        // Scale up and down
        float growth = _scale + _growAmount * cosVal;
        // Dividing the offset by growth pulls it inward as the image grows.
        guiTexture.pixelInset = new Rect( _startingPos.x + ( _offset.x / growth ), 
                                          _startingPos.y + ( _offset.y / growth ), 
                                          _texture.width * growth,
                                          _texture.height * growth );
    }

    // Utility method for creating a GUITexture that is prepared for the button images
    public static GameObject PrepGUIImage( string name, Texture2D texture, Vector2 offset, float scale )
    {
        // Get a new GO
        GameObject image = new GameObject( name );
		image.transform.localScale = Vector3.zero;                      // Hide this right away	
		// Layer 30 is treated as the GUI layer.
		image.layer = 30;	// Fake GUI layer

        image.AddComponent<GUITexture>();
        image.guiTexture.texture = texture;
        image.guiTexture.pixelInset = new Rect( offset.x, 
                                                offset.y, 
                                                texture.width * scale,
                                                texture.height * scale );
        return image;
    }

    // Show it (after snapped); the pulse stops so Update does not put the offset back.
    public void RemoveOffset()
    {
        enabled = false;
        // Centres the image on the starting position with no offset; a 100 px texture at scale 1
        // starting at x 200 spans 150 to 250.
        guiTexture.pixelInset = new Rect( _startingPos.x - ( _texture.width * _scale / 2 ),
                                          _startingPos.y - ( _texture.height * _scale / 2 ),
                                          _texture.width * _scale,
                                          _texture.height * _scale );
    }
}
