/*
 * Holds an array of audio clips and defines an empty OnDestroyHandler.
 */
using UnityEngine;

public class SoundOnDestroy : MonoBehaviour 
{
	public AudioClip[] audioClips;
	
	void OnDestroyHandler () 
	{
	}
}
