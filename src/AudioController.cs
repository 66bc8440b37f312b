/*
 * Plays the game's sounds. Start loops the background music on one source. Hit, drink and jump
 * effects go through a separate source with PlayOneShot, so they can overlap one another and the
 * music.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class AudioController : MonoBehaviour
{ 
	public AudioSource effectsSource;			
	public AudioSource musicSource;             	
    
	public AudioClip hitSound;
	public AudioClip drinkSound;
	public AudioClip jumpSound;
	public AudioClip backgroundMusic;
    
	void Start()
	{
		PlayBackgroundMusic();
	}

	public void PlayHit()
	{
		effectsSource.PlayOneShot(hitSound);
	}

	public void PlayBackgroundMusic()
	{
		musicSource.loop = true;
		musicSource.clip = backgroundMusic;
		musicSource.Play();
	}
	
	public void PlayDrink()
	{
		effectsSource.PlayOneShot(drinkSound);
	}
	
	public void PlayJump()
	{
		effectsSource.PlayOneShot(jumpSound);
	}
}
