// A stand-in for Unity's standard-asset camera effect GlowEffect (see README): nothing is drawn, so
// the effect is only a behaviour that can be switched off.
using UnityEngine;

public class GlowEffect : MonoBehaviour { }
