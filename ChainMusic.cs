using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Tool to loop a list of music tracks.
/// Also can play a menu music track on loop for menu scenes.
/// Fades between tracks.
/// </summary>
public class ChainMusic : MonoBehaviour {
    /// <summary>
    /// Key to use for player preferences music enabled/disabled toggle.
    /// </summary>
    const string prefKey = "musicToggle";

    /// <summary>
    /// Singleton.
    /// </summary>
    public static ChainMusic instance;

    /// <summary>
    /// Track to play in menu scenes.
    /// </summary>
    public AudioClip menuTrack;

    /// <summary>
    /// Tracks to cycle (when not in a menu scene).
    /// </summary>
    public AudioClip[] tracks;

    /// <summary>
    /// If current scene is one of these then menu music will loop.
    /// </summary>
    public string[] menuSceneNames;

    /// <summary>
    /// Music plays in these scenes.
    /// </summary>
    public List<string> musicSceneNames;

    /// <summary>
    /// Curve to use for track fade-out/fade-in.
    /// </summary>
    public AnimationCurve transitionCurve;

    /// <summary>
    /// Toggle display for music state, helping to wrap interactions with player prefs.
    /// </summary>
    bool? _musicOn = null;

    /// <summary>
    /// Toggle display for music state, helping to wrap interactions with player prefs.
    /// </summary>
    public bool musicOn {
        // Read from PlayerPrefs on first access only; a missing key counts as on.
        get {
            if(!_musicOn.HasValue) {
                // musicOn is null, we haven't cached it yet
                _musicOn = PlayerPrefs.GetInt(prefKey, 1) == 1;
            }
            return _musicOn.Value;
        }
        set {
            // cache the value and store it in player prefs
            _musicOn = value;
            // Writing this triggers UpdateState, so turning music on starts it right away and off
            // stops both sources.
            PlayerPrefs.SetInt(prefKey, value ? 1 : 0);
            UpdateState();
        }
    }

    /// <summary>
    /// Whether autoplay is suppressed (based on whether the scene is in musicSceneNames)
    /// </summary>
    bool _suppress;

    /// <summary>
    /// Whether autoplay is suppressed (based on whether the scene is in musicSceneNames)
    /// </summary>
    public bool suppress {
        get {
            return _suppress;
        }
        set {
            _suppress = value;
            UpdateState();
        }
    }

    /// <summary>
    /// Check whether music should be playing
    /// </summary>
    bool shouldBeOn {
        get {
            return musicOn && !suppress;
        }
    }

    /// <summary>
    /// Print debug messages?
    /// </summary>
    public bool debug;

    /// <summary>
    /// How long (in seconds), to fade from one track to the next.
    /// </summary>
    public float transitionTime = 5;

    /// <summary>
    /// Minimum iterations of clips to play.
    /// </summary>
    public int minimumIterations = 2;

    /// <summary>
    /// Maximum iterations of clips to play.
    /// </summary>
    public int maximumIterations = 4;

    /// <summary>
    /// Track transition progress, or null (in which case we're not transitioning).
    /// </summary>
    float? transitionProgress = null;

    /// <summary>
    /// Iterations remaining for this clip (may decrement at 0 and re-pick things)
    /// </summary>
    int iterationsRemaining;

    /// <summary>
    /// Check whether start event has completed
    /// </summary>
    bool startComplete {
        // Always true after Awake has added the sources; it does not show whether Start has run.
        get {
            return currentTrack != null;
        }
    }

    /// <summary>
    /// Track time in last frame, so we can detect clock rollovers.
    /// </summary>
    float lastObservedTime = 0;

    /// <summary>
    /// Current track
    /// </summary>
    AudioSource currentTrack;

    /// <summary>
    /// Previous track (during fades only)
    /// </summary>
    AudioSource priorTrack;

    /// <summary>
    /// Check if we're playing the menu track
    /// </summary>
    bool isPlayingMenuTrack {
        get {
            // Needs currentTrack, so this is only valid on the surviving instance once Awake has
            // run.
            return this.currentTrack.clip == menuTrack;
        }
    }

    /// <summary>
    /// Check if a menu track is defined
    /// </summary>
    bool hasMenuTrack {
        get {
            return menuTrack != null;
        }
    }

    /// <summary>
    /// Check if scene is a menu
    /// </summary>
    bool isInMenu {
        get {
            return System.Array.IndexOf(menuSceneNames, Application.loadedLevelName) >= 0;
        }
    }

    /// <summary>
    /// Check if current scene is a menu which defines a menu music track
    /// </summary>
    bool shouldPlayMenuMusic {
        get {
            return this.isInMenu && this.hasMenuTrack;
        }
    }

    /// <summary>
    /// Reset iterations counter to a random number within bounds.
    /// </summary>
    void refreshIterationCount() {
        // The int overload of Random.Range leaves out the maximum, so with 2 and 4 a clip plays 2
        // or 3 loops.
        this.iterationsRemaining = Random.Range(this.minimumIterations, this.maximumIterations);
        if(debug) Debug.Log("Iterations remaining: " + this.iterationsRemaining);
    }
    #region Start
    /// <summary>
    /// It's called when the script instance is being loaded implement the singleton.
    /// </summary>
    void Awake() {
        if(instance == null) {
            // this is the first instantiation, make it a singelton
            instance = this;
            // Survives scene loads so music keeps playing across scenes. Later copies destroy
            // themselves in Awake.
            DontDestroyOnLoad(this.gameObject);

            // create enough audio sources
            this.currentTrack = gameObject.AddComponent<AudioSource>();
            // Two sources let one fade out while the other fades in.
            this.priorTrack = gameObject.AddComponent<AudioSource>();
        } else if(instance != this) {
            // there is a singleton but it's not this gameobject, destroy it    
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// It's called on the frame when start in enabled.
    /// </summary>
    void Start() {
        // Both sources loop; iterations are counted when the play position wraps.
        this.currentTrack.loop = true;
        this.priorTrack.loop = true;

        // shuffle tracks
        List<AudioClip> tempTracks = new List<AudioClip>(this.tracks);
        List<AudioClip> shuffledTracks = new List<AudioClip>(this.tracks.Length);

        // move tracks from one also to here at random
        while(tempTracks.Count > 0) {
            // Picks from the rest and removes it, so every track appears once in a random order.
            int index = Random.Range(0, tempTracks.Count);
            shuffledTracks.Add(tempTracks[index]);
            tempTracks.RemoveAt(index);
        }

        // use hte new shuffled track system
        this.tracks = shuffledTracks.ToArray();

        this.UpdateState();
    }
    #endregion

    /// <summary>
    /// Called on start or whenever the user gives input.
    /// Checks if music should be playing, and starts it if not.
    /// </summary>
    void UpdateState() {
        if(this.shouldBeOn) {
            if(!this.currentTrack.isPlaying) {
                // Restarted only if not already playing, so repeated calls leave the current track
                // alone.
                this.ColdStart();
            }
        } else {
            this.currentTrack.Stop();
            this.priorTrack.Stop();
        }
    }

    #region Action and State Update Functions
    /// <summary>
    /// Plays a track, optionally as a transition/fade-in
    /// </summary>
    /// <param name="clip">Track to play</param>
    /// <param name="transition">If true, fade-from-black, otherwise just play</param>
    void StartTrack(AudioClip clip, bool transition = false) {
        // Every new clip gets a new loop count, including the menu track.
        this.refreshIterationCount();

        if(transition) {
            // we're transitioning, so switch which source is current

            this.SwapTracks();

            // flag to start fading
            this.transitionProgress = 0;
        }

        // prepare to play it
        this.currentTrack.clip = clip;
        this.currentTrack.Play();
    
        // Volume is set after Play; with a transition, Update raises it along transitionCurve.
        if(transition) {
            // start transitions muted
            this.currentTrack.volume = 0;
        } else {
            // normal playback on full
            this.currentTrack.volume = 1;
        }
    }

    /// <summary>
    /// Initializes music.
    /// </summary>
    void ColdStart() {

        if(this.shouldPlayMenuMusic) {
            // we're in a menu, play the menu track
            this.StartTrack(this.menuTrack); 
        } else {
            // pick a track, without a transition
            this.StartTrack(this.tracks[Random.Range(0, this.tracks.Length)]);
        }
        // prepare for a clock fallover
        this.lastObservedTime = 0;
    }

    /// <summary>
    /// Swap the current and the prior audio source.
    /// </summary>
    void SwapTracks() {
        AudioSource tempTrack = this.priorTrack;
        this.priorTrack = this.currentTrack;
        this.currentTrack = tempTrack;
    }
    #endregion
    #region Update   
    /// <summary>
    /// It's called every frame, if the MonoBehaviour is enabled.
    /// Iterate tracks as needed.
    /// </summary>
    void Update () {
        // Music is suppressed outside both the music and menu scene lists. The setter only runs on
        // change so UpdateState is not called every frame.
        if(!musicSceneNames.Contains(Application.loadedLevelName) && !isInMenu) {
            suppress = true;
        } else if(suppress) {
            suppress = false;
        }

        if(!shouldBeOn) {
            // if music is suppressed or disabled, skip all this
            return;
        }

        if(this.transitionProgress.HasValue) {
            // we're fading

            // calculate fade step
            this.currentTrack.volume = this.transitionCurve.Evaluate(this.transitionProgress.Value);
            // The old source plays the same curve backwards, from 1 down to 0.
            this.priorTrack.volume = this.transitionCurve.Evaluate(1 - this.transitionProgress.Value);

            // work out step size as a fraction of the transition time
            float step = Time.deltaTime / this.transitionTime;

            // check if fade completed
            if(float.IsNaN(step)) { // transition time not defined
                this.transitionProgress = 1;
            } else {
                // continue fade
                this.transitionProgress += step;
            }

            if(this.transitionProgress >= 1) {
                // fade in done, cancel state
                this.priorTrack.Stop();
                // Full volume is forced because the curve may not end at 1.
                this.currentTrack.volume = 1;
                this.transitionProgress = null;
            }
        } else {
            // we're not fading, so either switch to (or remain playing) menu or switch tracks as needed
            if(this.shouldPlayMenuMusic) {
                // we're in the menu
                if(!this.isPlayingMenuTrack) {
                    // we're not playing the menu track, do it
                    this.StartTrack(this.menuTrack, true);
                }
            } else {
                // we're not in menu

                // check if we are intered in clock fallover
                if(this.currentTrack.time < this.lastObservedTime) {
                    this.iterationsRemaining--;
                    if(debug) Debug.Log("Clock passed");
                    if(this.iterationsRemaining > 0 && debug)
                        Debug.Log("Iterations remaining: " + this.iterationsRemaining);
                }

                // check if we need to advance (or advance to a track from menu)
                if(this.iterationsRemaining == 0 || this.isPlayingMenuTrack) {
                    if(debug) Debug.Log("Cycling track.");

                    int index = System.Array.IndexOf(
                        this.tracks,
                        this.currentTrack.clip);
                    int next = index + 1;
                    if(next >= this.tracks.Length) {
                        next = 0;
                    }
                    if(debug) Debug.Log("Switching from track " + index + " to " + next);
                    this.StartTrack(this.tracks[next], true);
                }
            }
        }
        // Also runs during fades, so a wrap is never counted twice.
        this.lastObservedTime = currentTrack.time;
    }
    #endregion
}
