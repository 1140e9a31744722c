using System;
using UnityEngine;

/// <summary>
/// Drives the cannon enemy's animation, facing and invincibility flashing; it expects a CannonEnemy
/// on the same object and an Animation assigned in the inspector.
/// </summary>
public class CannonEnemyAnimationManager : MonoBehaviour
{


    public Animation _animation; // This will hold the model's animation
    private CannonEnemy _cannonEnemy;
    private SkinnedMeshRenderer _model; // Only need one material since the coloring scheme is entirely black

    //////Invincibility flashing
    private bool _invincibilityFlash = false; // This determines if the invincible frames are happening for this cannoneenmy
    private int _currentInvincibilityFrames = 0; // This keeps track of how many frames have passed since the flashing has begun
    private int _invincibilityFrames = 7;  // This determines the speed that the color will invincibility fash between the default color and full flash kind of


    public Animation MyAnimation
    {
        get { return _animation; }
    }
	// Use this for initialization
	void Start() 
    {
        // We don't want to allow this to be default so let's print something to the console to let the level designer/programmer
        // know that what they have done requires some additional work.
        if (_animation == null)
            Debug.Log("CannonEnemy at " + this.transform.position + " has no aniamtion set, this needs to be set in the inspector!");

	}

    void Awake()
    {
        _cannonEnemy = this.GetComponent<CannonEnemy>(); // This is used to determine what direction the cannon enemy is facing and that it is facing the correct direction

        // An unassigned _animation is left to Start's warning.
        if (_animation)
            _model = _animation.GetComponentInChildren<SkinnedMeshRenderer>(); // This is used for invincibility frames
    }
	
	void FixedUpdate() 
    {
        
	}

    public void PlayAnimation(string animationName)
    {
        if (_animation)
        {
            // Make sure the animation isn't already running
            if (_animation && !_animation.IsPlaying(animationName))
            {
                _animation.CrossFade(animationName, 0.1f);
                // Both loop clips get a random phase so several cannon enemies don't move and idle
                // in lockstep.
                if (animationName == "move" || animationName == "idle")
                {
                    _animation["move"].normalizedTime = UnityEngine.Random.Range(0.0f, 1.0f);
                    _animation["idle"].normalizedTime = UnityEngine.Random.Range(0.0f, 1.0f);
                }
            }
        }
        else
        {
            Debug.LogError("CannonEnemy animation is null!");
        }
    }


    /// <summary>
    /// This function will play the animation for when the Cannon Enemy has gotten hit
    /// </summary> 
    public void GetHit()
    {
        // We want to make sure that during the invincibility we don't want any other stuff playing, just the invincibility stuff
        if(!_invincibilityFlash)
            this._animation.PlayQueued("gethit", QueueMode.PlayNow); // Play the "get hit" animation
    }

    public void Fire()
    {
        this._animation.PlayQueued("fire", QueueMode.PlayNow);
    }

    /// <summary>
    /// This function determines what direction we want the cannon to be facing based on where the player is at
    /// </summary>
    public void TurnAround()
    {

        // MoveDirection of exactly 1 means facing right; any other value, including 0, takes the
        // left-facing layout.
        if (_cannonEnemy.MoveDirection == 1f)
        {
            MyAnimation.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            // The model and turret offsets are paired per facing; changing one without the other
            // misplaces the muzzle relative to the mesh.
            MyAnimation.transform.localPosition = new Vector3(-1.53f, 0.55f, 0f);
            _cannonEnemy._turret.transform.localPosition = new Vector3(1.2f, _cannonEnemy._turret.transform.localPosition.y, _cannonEnemy._turret.transform.localPosition.z);
        }
        else
        {
            MyAnimation.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            MyAnimation.transform.localPosition = new Vector3(0, 0.55f, 0f);
            _cannonEnemy._turret.transform.localPosition = new Vector3(-2.75f, _cannonEnemy._turret.transform.localPosition.y, _cannonEnemy._turret.transform.localPosition.z);
        }
    }

    /// <summary>
    /// This function allows the object to flash between the model and the transparenct version of itself and back again.
    /// </summary>
    public void StartInvincibilityFrames()
    {
        // Set the alpha of the material to full before the flashing starts
        if (!_invincibilityFlash)
        {
            // Color components run from 0 to 1, so 255 and anything above 1 read as fully opaque.
            _model.renderer.material.SetColor("_Color", new Color(_model.renderer.material.color.r, _model.renderer.material.color.g, _model.renderer.material.color.b, 255));
            _invincibilityFlash = true;
        }

        // Meant to be called every frame while invulnerable; with _invincibilityFrames at 7 the
        // alpha toggles on every eighth call.
        if (_currentInvincibilityFrames < _invincibilityFrames)
        {
            _currentInvincibilityFrames++;

        }
        else
        {
            _currentInvincibilityFrames = 0; 

            // This exact comparison only matches because the alpha was set to 255 earlier; an
            // alpha set any other way always takes the else branch.
            if (_model.renderer.material.color.a == 255)
                _model.renderer.material.SetColor("_Color", new Color(_model.renderer.material.color.r, _model.renderer.material.color.g, _model.renderer.material.color.b, 0));
            else
                _model.renderer.material.SetColor("_Color", new Color(_model.renderer.material.color.r, _model.renderer.material.color.g, _model.renderer.material.color.b, 255));

        }
    }

    /// <summary>
    /// This function forces the object to go back to their default color to ensure that the object is visible
    /// </summary>
    public void StopInvincibilityFrames()
    {
        // The counter isn't reset here, so the next flash picks up from the frame count it stopped
        // at.
        _model.renderer.material.SetColor("_Color", new Color(_model.renderer.material.color.r, _model.renderer.material.color.g, _model.renderer.material.color.b, 255));
        _invincibilityFlash = false;
    }
}
