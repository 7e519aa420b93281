using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Persistent sound player: the first instance survives scene loads and later copies destroy
/// themselves. The static methods act on that instance and do nothing without one. Effects play
/// only while toggle is on, music only while toggleMusic is on.
/// </summary>
public class SoundHandler : MonoBehaviour {

	public static bool toggle = true;
	public static bool toggleMusic = true;
	public AudioClip[] gameTracks;
	/// <summary>
	/// Seconds a music fade out takes, and a game track's fade in.
	/// </summary>
	public float fadeTime = 2f;

	private static SoundHandler instance;
	private List<AudioSource> effectSources = new List<AudioSource>();
	/// <summary>
	/// Sources on temporary objects at a position; each object is destroyed once its sound ends.
	/// </summary>
	private List<AudioSource> positionedSources = new List<AudioSource>();
	private AudioSource musicSource;
	private float musicVolume;
	/// <summary>
	/// Music volume change per second: above 0 fades in, below 0 fades out.
	/// </summary>
	private float fadeSpeed;
	/// <summary>
	/// Music to start once the playing music has faded out.
	/// </summary>
	private AudioClip nextClip;
	private bool nextLoop;
	private float nextFadeIn;

	void Awake () {
		if(instance == null){
			instance = this;
			DontDestroyOnLoad(gameObject);
			// Music starts as last saved under ChainMusic's key, so both agree after a restart.
			toggleMusic = PlayerPrefs.GetInt("musicToggle", 1) == 1;
			musicSource = gameObject.AddComponent<AudioSource>();
		}else if(instance != this){
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Plays the clip once on a free source of the handler, adding a source when all are busy.
	/// </summary>
	public static void PlaySound(AudioClip clip){
		if(!toggle || instance == null || clip == null){
			return;
		}
		AudioSource source = null;
		foreach(AudioSource s in instance.effectSources){
			if(!s.isPlaying){
				source = s;
				break;
			}
		}
		if(source == null){
			source = instance.gameObject.AddComponent<AudioSource>();
			instance.effectSources.Add(source);
		}
		source.clip = clip;
		source.loop = false;
		source.Play();
	}

	/// <summary>
	/// Plays the clip once from a temporary object at the position.
	/// </summary>
	public static void PlaySound(AudioClip clip, Vector3 position){
		if(!toggle || instance == null || clip == null){
			return;
		}
		GameObject soundObject = new GameObject("Sound " + clip.name);
		soundObject.transform.position = position;
		AudioSource source = soundObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.Play();
		instance.positionedSources.Add(source);
	}

	/// <summary>
	/// Fades out the playing music, then plays the clip on loop, fading in over duration seconds.
	/// </summary>
	public static void FadeAndPlayMusic(AudioClip clip, float duration){
		if(!toggleMusic || instance == null){
			return;
		}
		instance.QueueMusic(clip, true, duration);
	}

	/// <summary>
	/// Fades out the playing music, then plays one of the game tracks once.
	/// </summary>
	public static void PlayRandomGameTrack(){
		if(!toggleMusic || instance == null || instance.gameTracks == null || instance.gameTracks.Length == 0){
			return;
		}
		instance.QueueMusic(instance.gameTracks[Random.Range(0, instance.gameTracks.Length)], false, instance.fadeTime);
	}

	public static void FadeOutMusic(){
		if(!toggleMusic || instance == null){
			return;
		}
		instance.nextClip = null;
		if(instance.musicSource.isPlaying){
			instance.fadeSpeed = -1f / instance.fadeTime;
		}
	}

	void QueueMusic(AudioClip clip, bool loop, float fadeIn){
		nextClip = clip;
		nextLoop = loop;
		nextFadeIn = fadeIn;
		if(musicSource.isPlaying){
			fadeSpeed = -1f / fadeTime;
		}else{
			StartNextClip();
		}
	}

	void StartNextClip(){
		if(nextClip == null){
			return;
		}
		musicSource.clip = nextClip;
		musicSource.loop = nextLoop;
		nextClip = null;
		if(nextFadeIn > 0f){
			musicVolume = 0f;
			fadeSpeed = 1f / nextFadeIn;
		}else{
			musicVolume = 1f;
			fadeSpeed = 0f;
		}
		musicSource.volume = musicVolume;
		musicSource.Play();
	}

	void Update () {
		if(instance != this){
			return;
		}
		for(int i = positionedSources.Count - 1; i >= 0; i--){
			if(positionedSources[i] == null){
				positionedSources.RemoveAt(i);
			}else if(!positionedSources[i].isPlaying){
				Destroy(positionedSources[i].gameObject);
				positionedSources.RemoveAt(i);
			}
		}

		// Turning music off stops it at once.
		if(!toggleMusic){
			if(musicSource.isPlaying){
				musicSource.Stop();
			}
			nextClip = null;
			fadeSpeed = 0f;
			return;
		}
		if(fadeSpeed != 0f){
			musicVolume = Mathf.Clamp(musicVolume + fadeSpeed * Time.deltaTime, 0f, 1f);
			musicSource.volume = musicVolume;
			if(fadeSpeed < 0f && musicVolume <= 0f){
				fadeSpeed = 0f;
				musicSource.Stop();
				StartNextClip();
			}else if(fadeSpeed > 0f && musicVolume >= 1f){
				fadeSpeed = 0f;
			}
		}
	}
}
