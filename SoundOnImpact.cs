/*
 * Plays a random clip from sounds on fast collisions or when Damage is called, but only while
 * SoundHandler.toggle is on. Start adds an AudioSource when none exists.
 */
using UnityEngine;

public class SoundOnImpact : MonoBehaviour 
{
	public AudioClip[] sounds;
	
	private AudioSource audioSource;
	
	void Start () 
	{
		audioSource = GetComponent<AudioSource>();
		if(audioSource == null)
		{
			audioSource = gameObject.AddComponent<AudioSource>();
		}
	}
	
	void OnCollisionEnter(Collision other) 
	{		
		
		if(SoundHandler.toggle && rigidbody != null)
		{
			if(Mathf.Abs(rigidbody.velocity.magnitude) > 1.5f)
			{
				// A time of 0 means the source is not playing. Past 0.5 s, a new hit may restart
				// the clip.
				if (audioSource.time > 0.5f || audioSource.time==0)
				{
					audioSource.clip = sounds[Random.Range(0, sounds.Length)];
					audioSource.Play();
				}
				
			}
		}
	}
	
	public void Damage(float damage)
	{
		if(SoundHandler.toggle)
		{
			audioSource.clip = sounds[Random.Range(0, sounds.Length)];
			audioSource.Play();
		}
	}
}
