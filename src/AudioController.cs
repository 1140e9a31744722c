/*
 * Maps each sound identifier to a clip assigned in the inspector and plays it on an AudioSource
 * that the caller supplies. Awake fills the lookup table once, so PlaySound must not run before
 * Awake. Each identifier is added exactly once there, because Dictionary.Add throws on a repeated
 * key. The controller owns no source: each call replaces the clip and loop flag on whatever source
 * it is given, so looping and one-shot requests on one source override each other. A slot left
 * empty in the inspector turns a play request into a stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioController : MonoBehaviour 
{
    public AudioClip _menuNavigation;
	public AudioClip _menuSelection;
	public AudioClip _menuSuccess;
	public AudioClip _menuDenied;
	public AudioClip _menuBack;
	public AudioClip _menuLevelUp;
	public AudioClip _menuPickup;
	public AudioClip _menuSmack;
	
	public AudioClip _walkerLand;
	public AudioClip _walkerPlantFoot;
	public AudioClip _walkerLiftFoot;
	public AudioClip _walkerHatch;
	public AudioClip _walkerGearDestruction;
	
	public AudioClip _peonHit;
	
    public AudioClip playerJump;
	public AudioClip playerQuickAttack;
    public AudioClip _playerHit;
    public AudioClip _playerHitCannon;
    public AudioClip playerChargeUp;
    public AudioClip playerChargeRelease;
    public AudioClip playerChargeDynamite;
    public AudioClip playerReleaseDynamite;
    public AudioClip playerFireHookshot;
    public AudioClip playerPlaceBlock;
	public AudioClip playerPlaceGeneratorBlock;
    public AudioClip playerDie;
	public AudioClip playerLand;

    /// <summary>
    /// Filled only in Awake. Reading an identifier that Awake did not add throws
    /// KeyNotFoundException instead of returning null.
    /// </summary>
    protected Dictionary<GnomadSound, AudioClip> _soundDictionary = new Dictionary<GnomadSound, AudioClip>();

	public void Awake()
	{
	    _soundDictionary.Add(GnomadSound.M_NAVIGATION, _menuNavigation);
		_soundDictionary.Add(GnomadSound.M_SELECTION, _menuSelection);
		_soundDictionary.Add(GnomadSound.M_SUCCESS, _menuSuccess);
		_soundDictionary.Add(GnomadSound.M_DENIED, _menuDenied);
		_soundDictionary.Add(GnomadSound.M_BACK, _menuBack);
		_soundDictionary.Add(GnomadSound.M_LEVELUP, _menuLevelUp);
		_soundDictionary.Add(GnomadSound.M_PICKUP, _menuPickup);
	    _soundDictionary.Add(GnomadSound.M_SMACK, _menuSmack);
	
	    _soundDictionary.Add(GnomadSound.PL_JUMP, playerJump);
		_soundDictionary.Add(GnomadSound.PL_QUICKATTACK, playerQuickAttack);
	    _soundDictionary.Add(GnomadSound.PL_HIT, _playerHit);
        _soundDictionary.Add(GnomadSound.PL_HITCANNON, _playerHitCannon);
		_soundDictionary.Add(GnomadSound.PL_CHARGEUP, playerChargeUp);
	    _soundDictionary.Add(GnomadSound.PL_CHARGERELEASE, playerChargeRelease);
	    _soundDictionary.Add(GnomadSound.PL_CHARGEDYNAMITE, playerChargeDynamite);
	    _soundDictionary.Add(GnomadSound.PL_RELEASEDYNAMITE, playerReleaseDynamite);
	    _soundDictionary.Add(GnomadSound.PL_FIREHOOKSHOT, playerFireHookshot);
        _soundDictionary.Add(GnomadSound.PL_PLACEBLOCK, playerPlaceBlock);
		_soundDictionary.Add(GnomadSound.PL_PLACEGENERATORBLOCK, playerPlaceGeneratorBlock);
        _soundDictionary.Add(GnomadSound.PL_DIE, playerDie);
		_soundDictionary.Add(GnomadSound.PL_LAND, playerLand);
		
		_soundDictionary.Add(GnomadSound.W_LAND, _walkerLand);
		_soundDictionary.Add(GnomadSound.W_PLANTFOOT, _walkerPlantFoot);
		_soundDictionary.Add(GnomadSound.W_HATCH, _walkerHatch);
		_soundDictionary.Add(GnomadSound.W_GEARDESTRUCTION, _walkerGearDestruction);
		_soundDictionary.Add(GnomadSound.W_LIFT, _walkerLiftFoot);
		
		_soundDictionary.Add(GnomadSound.PE_HIT, _peonHit);
	}
	
	public void PlaySound(GnomadSound sound, AudioSource source, bool shouldLoop)
	{
		// Any identifier passed here must be one of those registered in Awake, or the indexer
		// throws.
		AudioClip clip = _soundDictionary[sound];
		// A UnityEngine.Object converts to false when it is null or destroyed, so an unassigned
		// clip slot takes the Stop branch below.
		if(clip)
		{
			if(shouldLoop)
			{
				// Looping requests are idempotent: a matching clip already on the source is only
				// restarted if stopped. Switching to a new clip sets it and plays it.
				if(source.clip != clip)
				{
					source.clip = clip;
					source.loop = true;
					source.Play();
				}
				else if (!source.isPlaying)
				{
					source.Play();
				}
			}
			else
			{
				// A one-shot request restarts from the beginning even when this clip is already
				// playing. It also clears a loop flag left by an earlier looping request on the
				// same source.
				source.clip = clip;
				source.loop = false;
				source.Play();
			}
		}
		else
		{
			// With no clip for the sound, whatever the source was playing is stopped, so the
			// request silences it instead of being ignored.
			source.Stop();
		}
	}
	
	public void StopSound(AudioSource source)
	{
		source.Stop();
	}
}
