/*
 * Plays a given clip on this object's own AudioSource, which is looked up once at start; if there
 * is no source or no clip, the call does nothing.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
	public AudioClip 			_swordSwingSound;
	public AudioClip 			_swordHitSound;
	public AudioClip 			_bowChargeSound;
	public AudioClip 			_bowReleaseSound;
	public AudioClip 			_hookshotFireSound;
	public AudioClip 			_jumpSound;
    public AudioClip            _jumpOffEnemySound;
	private AudioSource			_audioSource;
	
	void Start ()
	{
		_audioSource = GetComponent<AudioSource>();
		if (_audioSource == null)
			Debug.Log("The player has no audio source attached to him (he won't make any sounds)");
	}
	
	public void PlaySound(AudioClip sound, bool shouldLoop)
	{
		if (_audioSource != null && sound != null)
		{
			// All sounds share this one source, so starting a new clip cuts off whatever was
			// playing.
			_audioSource.clip = sound;
			_audioSource.Play();
		}
	}
}
