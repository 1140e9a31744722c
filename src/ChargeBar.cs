/*
 * Shows a flat yellow bar above the owner while a shot charges; StartCharging and SetChargeAmount
 * drive it, StopCharging hides it, and setBarDimensions sets the full-charge size in pixels, which
 * stays zero until it is called.
 */
using UnityEngine;

/*
   This class is used to display shot chargeup ball when the player is using hookshot/freeze/dynamite.
*/
public class ChargeBar : MonoBehaviour
{
	private bool _charging;
	private float _chargeAmount;
    private GameObject _bar;
    
	private Camera _cameraToLookAt;
    private Vector3 _offset;
    
    private GUITexture _barTexture;

    private int _barWidth;
	private int _barHeight;
	
	private void Start()
	{
		_offset = Vector3.zero;
		
		_offset.y = 3.0f;
		
		_bar = new GameObject("ChargeBar");
        
        _barTexture = _bar.AddComponent<GUITexture>();
        
        _bar.transform.position = new Vector3(0.5f, 0.5f, 0);
        
        _bar.transform.localScale = new Vector3(0, 0, 0);
        
        Texture2D texture = new Texture2D( 1, 1 );

        texture.SetPixel(0, 0, Globals.sYellow);
        texture.Apply();
        
        _bar.guiTexture.texture = texture;
        
        _bar.active = false;
        
	    _cameraToLookAt = GameObject.Find("Main Camera").GetComponent<Camera>();
	}
	
	public void Update()
	{
		if (_charging)
		{
	        // The world point 3 units above the owner is turned into pixels, then divided by the
	        // camera's pixel size to give the 0 to 1 screen position a GUITexture uses.
	        Vector3 pos = _cameraToLookAt.WorldToScreenPoint(transform.position + _offset);
			pos.x /= _cameraToLookAt.pixelWidth;
			pos.y /= _cameraToLookAt.pixelHeight;
	        _bar.transform.position = pos;
            
		    Rect r = new Rect();
            
			// The bar grows from its centre: with width 100 and charge 0.4 it is 40 pixels wide
			// and starts 20 pixels left of the point.
			r.width = _chargeAmount * _barWidth;
            r.height = _barHeight;
            r.x = -r.width * 0.5f;
            
            _barTexture.pixelInset = r;

			if (!_bar.active)
			{
                _bar.active = true;
			}
		}
		
	}
	
	
	public void SetChargeAmount(float chargeAmount)
	{
		_chargeAmount = Mathf.Clamp01(chargeAmount);
	}
	
	public void StartCharging()
	{
		_charging = true;
		_chargeAmount = 0;
	}
	
	public void StopCharging()
	{
		_charging = false;
        _bar.active = false;
        _chargeAmount = 0;
	}
	
	public void setBarDimensions(int width, int height)
	{
		_barWidth = width;
		_barHeight = height;
	}
}
