/*
 * Plays level music, stingers and a looping heartbeat through two AudioSources added to this
 * object at runtime, using static methods that act on the shared instance. Start registers with
 * GameState for location changes. The first change creates any missing sources, marks the
 * dispenser initialised and passes the current level to OnLevelWasLoaded, which starts
 * PlayMusicRoutine. That coroutine fades out the old music and picks a clip; for normal music it
 * alternates two tracks and restarts itself when one ends. Update applies the music and sound
 * toggles every frame and eases the pitch toward the urgency target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dalvizo;

public class MusicDispenser : MinotiaSingleton<MusicDispenser>
{
    [SerializeField]
    private AudioClip track1;
    [SerializeField]
    private AudioClip track2;
    [SerializeField]
    private AudioClip bossTrack;
    [SerializeField]
    private AudioClip negativeTrack;
    [SerializeField]
    private AudioClip thumperTrack;
    [SerializeField]
    private AudioClip rewardSound;
    [SerializeField]
    private AudioClip popupSound;
    [SerializeField]
    private AudioClip requirementMetSound;
    [SerializeField]
    private List<AudioClip> gibberish = new List<AudioClip>();

    private AudioSource audioSource;
    private AudioSource thumperSource;
    /// <summary>
    /// Set after a lost or boss track starts, so the next level load restarts the music even if the
    /// level index is unchanged.
    /// </summary>
    private bool negativeReset = false;
    private bool hasInitialised = false;
    /// <summary>
    /// Music volume that Update applies while music is enabled; it is lowered during the fade-out
    /// so that Update and the coroutine agree.
    /// </summary>
    private float maxVolume = 1f;
    /// <summary>
    /// Makes the next routine reset the pitch to 1, so urgency from one level does not carry into
    /// the next; chained tracks leave the pitch as it is.
    /// </summary>
    private bool resetPitchOfNext = false;
    private int lastLevel = -1;
    /// <summary>
    /// Starts at 2 so that the first AssignNextClip call returns track1.
    /// </summary>
    private int currentTrackIndex = 2;
    private float targetPitch = 1f;

    private bool IsMainInstance()
    {
        return instance == this;
    }

    public void HandleSceneChange(GameState.GameLocation fromLocation, GameState.GameLocation toLocation)
    {
        // check if this is not the main instance of music dispenser, destroy if so
        if (!IsMainInstance())
        {
            DestroyImmediate(gameObject);
            return;
        }

        if (!hasInitialised)
        {
            if (!audioSource)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            if (!thumperSource)
            {
                thumperSource = gameObject.AddComponent<AudioSource>();
            }

            hasInitialised = true;

            // play whatever music is associated with the current level
            OnLevelWasLoaded(Application.loadedLevel);
        }
    }

    void Start()
    {
        // check if this is not the main instance of music dispenser, destroy if so
        if (!IsMainInstance())
        {
            DestroyImmediate(gameObject);
            return;
        }

        GameState.TrackGameLocationChange(HandleSceneChange);
        
        if (!audioSource)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        if (!thumperSource)
        {
            thumperSource = gameObject.AddComponent<AudioSource>();
        }
    }

    void Update()
    {
        audioSource.volume = AudioController.MusicEnabled ? maxVolume : 0f;
        thumperSource.volume = AudioController.SfxEnabled ? 1f : 0f;

        // Lerp by deltaTime closes a fraction of the gap each frame, so a change to 1.2 is
        // approached gradually, with a time constant of roughly one second.
        audioSource.pitch = Mathf.Lerp(audioSource.pitch, targetPitch, Time.deltaTime);
    }

    public void OnLevelWasLoaded(int level)
    {
        if (!IsMainInstance())
        {
            return;
        }

        if (!hasInitialised)
        {
            return;
        }

        // When the last recorded level is 0, the new level is only recorded and the current music
        // keeps playing.
        if (lastLevel == 0)
        {
            lastLevel = level;
            return;
        }

        if (negativeReset || level != lastLevel)
        {
            negativeReset = false;
            lastLevel = level;
            resetPitchOfNext = true;
            PlayMusic();
        }
    }

    //heartbeat sound
    public static void EnableHeartbeat()
    {
        // Returns early if the heartbeat is already playing, so repeated calls do not restart the
        // loop from its beginning.
        if (instance.thumperSource.isPlaying)
            return;

        instance.thumperSource.loop = true;
        instance.thumperSource.clip = instance.thumperTrack;
        instance.thumperSource.Play();
    }

    public static void DisableHeartbeat()
    {
        if (!instance.thumperSource.isPlaying)
            return;

        instance.thumperSource.Stop();
    }

    public static void EnableUrgency()
    {
        instance.targetPitch = 1.2f;
    }

    public static void DisableUrgency(bool instant = false)
    {
        instance.targetPitch = 1f;

        if (instant)
        {
            instance.audioSource.pitch = 1f;
        }
    }

    public static void PlayMusic(MusicType type = MusicType.Normal)
    {
        instance.StartMusic(type);
    }

    public static void PlayBossMusic()
    {
        instance.StartMusic(MusicType.Boss);
    }

    void StartMusic(MusicType type = MusicType.Normal)
    {
        // Stopping by name before starting by name keeps at most one music routine running;
        // StopCoroutine with a string only affects routines that were started with a string.
        StopCoroutine("PlayMusicRoutine");
        StartCoroutine("PlayMusicRoutine", type);
    }

    public static void PlayRewardSound()
    {
        instance.audioSource.PlayOneShot(instance.rewardSound);
    }

    public static void PlayPopupSound()
    {
        instance.audioSource.PlayOneShot(instance.popupSound);
    }

    public static void PlayRequirementMetSound()
    {
        instance.audioSource.PlayOneShot(instance.requirementMetSound);
    }

    public static void PlayGibberish()
    {
        if (instance.gibberish.Count > 0)
        {
            instance.audioSource.PlayOneShot(instance.gibberish[Random.Range(0, instance.gibberish.Count)]);
        }
    }

    IEnumerator PlayMusicRoutine(MusicType type)
    {
        // Avoid Null #Exceptions if the Coroutine
        // is fired but the AudioSource has been destroyed
        if (!audioSource)
        {
            audioSource = gameObject.AddComponent<AudioSource>();

            if (!audioSource)
            {
                Destroy(gameObject);
                yield break;
            }
        }

        if (IsPlayingMusic())
        {
            // Fade-out: maxVolume drops by 0.05 per step with at least a 0.01 s wait, which gives
            // about 20 steps from full volume. If music is disabled, the volume is already 0 and
            // the loop is skipped.
            while (audioSource.clip != null && audioSource.volume > 0)
            {
                maxVolume -= 0.05f;

                if (maxVolume < 0f)
                {
                    maxVolume = 0;
                }

                audioSource.volume = maxVolume;

                yield return new WaitForSeconds(0.01f);
            }

            audioSource.volume = 0f;
        }

        audioSource.Stop();

        if (resetPitchOfNext)
        {
            resetPitchOfNext = false;
            audioSource.pitch = targetPitch = 1f;
        }

        // Lost and boss tracks loop until another routine replaces them, while normal tracks play
        // once and are chained.
        audioSource.loop = type == MusicType.Lost || type == MusicType.Boss;
        audioSource.clip = type == MusicType.Lost ? negativeTrack : (type == MusicType.Boss ? bossTrack : AssignNextClip());
        audioSource.volume = maxVolume = 1f;

        if (audioSource.clip != null)
        {
            audioSource.Play();
        }
        else
        {
            yield break;
        }

        if (type == MusicType.Lost || type == MusicType.Boss)
        {
            negativeReset = true;
            yield break;
        }

        // Waits for a normal track to finish and then starts the next one, so track1 and track2
        // alternate indefinitely.
        while (audioSource.clip != null && audioSource.isPlaying)
        {
            yield return null;
        }

        PlayMusic();
    }

    bool IsPlayingMusic()
    {
        return audioSource.isPlaying;
    }

    AudioClip AssignNextClip()
    {
        currentTrackIndex = currentTrackIndex == 2 ? 1 : 2;

        if (currentTrackIndex == 1)
            return track1;
        else
            return track2;
    }
}
