/*
 * Shows the object's current health in a child TextMesh only while a Peon or Gyrocopter on the
 * same object has DEBUG set, and blanks the text otherwise.
 */
using UnityEngine;

public class DisplayHealth : MonoBehaviour 
{
    public GameObject	_textPrefab;
    public HitPoints	_hitPoints;
    private TextMesh _text;

    private Peon _peon;
    private Gyrocopter _gyro;


    void Start() 
    {
        _hitPoints = GetComponent< HitPoints >();
        _text = GetComponentInChildren< TextMesh >();

        _peon = GetComponent<Peon>();
        _gyro = GetComponent<Gyrocopter>();
    }

    void Update() 
    {
        if(_peon && _peon.DEBUG)
        {
            _text.text = "" + _hitPoints.GetHealth();
        }
        else
        {
            _text.text = "";
        }
        
        if(_gyro && _gyro.DEBUG)
        {
            _text.text = "" + _hitPoints.GetHealth();
        }
        else if(!(_peon && _peon.DEBUG))
        {
            _text.text = "";
        }
    }
}
