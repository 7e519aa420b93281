/*
 * Starts the object's default clip at a random offset into its length.
 */
using UnityEngine;

public class RandomAnimationState : MonoBehaviour 
{
	void Start () 
	{
		gameObject.animation.Play();
		gameObject.animation.Stop();
		
		gameObject.animation[gameObject.animation.clip.name].speed = 1;
		gameObject.animation[gameObject.animation.clip.name].enabled = true;
		// Random.Range with int arguments excludes the maximum, so a 3.7 s clip starts at 0, 1 or
		// 2.
		gameObject.animation[gameObject.animation.clip.name].time = Random.Range(0, (int)animation.clip.length);
		
		gameObject.animation.Play();
	}
	
	void Update() 
	{
	
	}
}
