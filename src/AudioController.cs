/*
 * Plays music and sound effects through one controller object that is created on first use. Static
 * calls resolve Instance and check the editor, music and sfx switches. They then start coroutines
 * that take AudioSources from a growing pool or fade the looping music source. Loudness from 0 to
 * 1 maps to AudioSource volume through a power curve, and fades ease that loudness exponentially
 * over fadeTime. The music and sfx switches persist in PlayerPrefs, and looping effects are
 * tracked by clip name so they can be stopped later. AudioEvent pairs a clip with its loudness and
 * forwards to these statics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioController : MonoBehaviour 
{
	/// <summary>
	/// Set by Init, not by Awake, so it stays null until Instance or Init runs.
	/// </summary>
	static AudioController instance;
	/// <summary>
	/// Last music requested, kept even while music is off so that EnableMusic(true) can resume it.
	/// </summary>
	static AudioEvent currentMusic;
	/// <summary>
	/// Replaced by a fresh source during a crossfade, so the field points at whichever source is
	/// fading in.
	/// </summary>
	static AudioSource musicSource;

	/// <summary>
	/// Effect sources reused once they stop playing; the music source is not in this list, so
	/// StopAllSfx leaves music alone.
	/// </summary>
	List<AudioSource> audioSourcePool = new List<AudioSource>();
	bool _musicEnabled = true;
	bool _sfxEnabled = true;
	/// <summary>
	/// Keyed by clip name, so two different clips with the same name share one slot.
	/// </summary>
	Dictionary<string, AudioSource> loopingSfx = new Dictionary<string, AudioSource>();

	/// <summary>
	/// Init forces this to true outside the editor, so switching it off mutes only editor play
	/// sessions.
	/// </summary>
	[SerializeField]
	bool editorSoundEnabled = true;

	
	/// <summary>
	/// Paired exponents for the loudness curve: Set is log base 4 of 10 (about 1.661) and Get is
	/// its inverse (about 0.602).
	/// </summary>
	private class Exponents
	{
		public static readonly float Set = Mathf.Log(10, 4); // Set volume to achieve loudness changes proportional to human perception
		public static readonly float Get = 1f/Set;
	}
	static float fadeTime = 0.5f;

	/// <summary>
	/// Inverse of LoudnessToVolume, used to find where a fade-out starts from the current volume.
	/// </summary>
	static float VolumeToLoudness(float volume)
	{
		float loudness = Mathf.Pow(volume,Exponents.Get);
		return loudness;
	}

	/// <summary>
	/// Loudness is clamped to 0..1 first; for example, 0.5 becomes 0.5^1.661 ≈ 0.316 volume.
	/// </summary>
	static float LoudnessToVolume(float loudness)
	{
		float volume = Mathf.Pow(Mathf.Clamp01(loudness),Exponents.Set);
		return volume;
	}

	/// <summary>
	/// Uses an existing AudioController in the scene if there is one, otherwise creates a
	/// GameObject for it; Init then assigns the static instance.
	/// </summary>
	public static AudioController Instance
	{
		get
		{
			if(instance == null)
			{
				AudioController audioController = GameObject.FindObjectOfType<AudioController>();
				if (audioController == null)
				{
					audioController = new GameObject("AudioController", typeof(AudioController)).GetComponent<AudioController>();
				}
				audioController.Init();
			}
			return instance;
		}
	}
	
	public static bool MusicEnabled
	{ get { return Instance.musicEnabled; } }
	
	public static bool SfxEnabled
	{ get { return Instance.sfxEnabled; } }

	public static bool EditorSoundEnabled
	{ get { return Instance.editorSoundEnabled; } }

	/// <summary>
	/// Setter writes through to PlayerPrefs and saves on every assignment, including the load
	/// inside Init.
	/// </summary>
	bool musicEnabled
	{
		get { return _musicEnabled; }
		set
		{
			_musicEnabled = value;
			PlayerPrefsX.SetBool("MUSIC_ENABLED",_musicEnabled);
			PlayerPrefs.Save();
		}
	}
	bool sfxEnabled
	{
		get { return _sfxEnabled; }
		set
		{
			_sfxEnabled = value;
			PlayerPrefsX.SetBool("SFX_ENABLED",_sfxEnabled);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Returns early on a second call so only the first controller becomes the instance; it is
	/// parented under Master.instance's transform.
	/// </summary>
	void Init()
	{
		if (instance != null)
		{
			return;
		}
		instance = this;
		transform.parent = Master.instance.transform;
		sfxEnabled = PlayerPrefsX.GetBool("SFX_ENABLED",true);
		musicEnabled = PlayerPrefsX.GetBool("MUSIC_ENABLED",true);
		if (!Application.isEditor)
		{
			editorSoundEnabled = true;
		}
		musicSource = GetNewMusicSource();
	}

	/// <summary>
	/// Turning music on restarts the remembered track; PlayMusic ignores a null currentMusic.
	/// </summary>
	public static void EnableMusic(bool state)
	{
		Instance.musicEnabled = state;
		if (state) PlayMusic(currentMusic);
		else StopMusic();
	}

	public static void EnableSfx(bool state)
	{
		Instance.sfxEnabled = state;
		if (!state) StopAllSfx();
	}

	/// <summary>
	/// Returns before any audio work when the event or its clip is missing, and returns when the
	/// same clip is already playing on the music source.
	/// </summary>
	public static void PlayMusic(AudioEvent musicEvent, bool crossfade = false)
	{
		if (musicEvent == null ||  !musicEvent.clip)
		{
			return;
		}
		// Stored before the mute checks so the track is known once music is re-enabled.
		currentMusic = musicEvent;
		if (!Instance.editorSoundEnabled || !MusicEnabled) return;
		if (musicEvent.clip == musicSource.clip && musicSource.isPlaying) return;

		Instance.StartCoroutine(Instance._FadeToMusic(musicEvent,crossfade));
	}

	public static void StopMusic()
	{
		Instance.StartCoroutine(Instance._FadeOutSource(musicSource));
	}

	public static void PlaySfx(AudioClip clip, float loudness = 0.5f, float pan = 0, float delay = 0)
	{
		if (!Instance.editorSoundEnabled || 
			clip == null || !SfxEnabled) return;

		Instance.StartCoroutine(Instance._PlaySfx(clip,loudness,pan, delay));
	}
	
	public static void PlaySfx(AudioEvent audioEvent, float pan = 0, float delay = 0)
	{
		if (!Instance.editorSoundEnabled || 
			audioEvent.clip == null || !SfxEnabled) return;
		Instance.StartCoroutine(Instance._PlaySfx(audioEvent.clip,audioEvent.loudness,pan,delay));
	}

	public static void PlayLoopingSfxForX(AudioEvent audioEvent, float time, float pan = 0, float delay = 0)
	{
		if (!Instance.editorSoundEnabled || 
		    audioEvent.clip == null || !SfxEnabled) return;

		Instance.StartCoroutine(Instance._PlayLoopingSfxForX(audioEvent.clip,audioEvent.loudness,time,pan,delay));
	}

	/// <summary>
	/// Does nothing if a loop with this clip name is already running; otherwise takes a pooled
	/// source and registers it until StopLoopingSfx or FadeOutLoopingSfx.
	/// </summary>
	public static void StartLoopingSfx(AudioEvent audioEvent, float pan = 0)
	{
		if (!Instance.editorSoundEnabled || 
		    audioEvent.clip == null || !SfxEnabled) return;

		if (Instance.loopingSfx.ContainsKey(audioEvent.clip.name))
		{
			return;
		}
		AudioSource source = GetInactiveSource();
		source.loop = true;
		source.volume = LoudnessToVolume(audioEvent.loudness);
		source.clip = audioEvent.clip;
		source.panStereo = pan;
		source.Play();
		Instance.loopingSfx.Add(audioEvent.clip.name, source);
	}

	public static void StopLoopingSfx(AudioEvent audioEvent)
	{
		if (!Instance.editorSoundEnabled || 
		    audioEvent.clip == null || !SfxEnabled) return;

		// Stop and forget the looping source for this clip, if there is one
		if (Instance.loopingSfx.ContainsKey(audioEvent.clip.name))
		{
			Instance.loopingSfx[audioEvent.clip.name].Stop();
			Instance.loopingSfx.Remove(audioEvent.clip.name);
		}
	}

	public static void FadeOutLoopingSfx(AudioEvent audioEvent)
	{
		if (!Instance.editorSoundEnabled || 
		    audioEvent.clip == null || !SfxEnabled) return;
		if (Instance.loopingSfx.ContainsKey(audioEvent.clip.name))
		{
			Instance.StartCoroutine(Instance._FadeOutSource(Instance.loopingSfx[audioEvent.clip.name]));
			Instance.loopingSfx.Remove(audioEvent.clip.name);
		}
	}

	/// <summary>
	/// Clearing the dictionary lets StartLoopingSfx start those loops again afterwards.
	/// </summary>
	public static void StopAllSfx()
	{
		// Stop without fade
		foreach (AudioSource effect in Instance.audioSourcePool)
		{
			effect.Stop();
		}
		Instance.loopingSfx.Clear();
	}

	/// <summary>
	/// Applies the same loudness curve to the global AudioListener volume.
	/// </summary>
	public static float ListenerLoudness
	{
		get { return Mathf.Pow(AudioListener.volume,Exponents.Get); }
		set { AudioListener.volume = Mathf.Pow(Mathf.Clamp01(value),Exponents.Set); }
	}

	/// <summary>
	/// Returns the first pooled source that is not playing; if all are busy, it adds a new child
	/// source named by pool index with volume 0.
	/// </summary>
	static AudioSource GetInactiveSource()
	{
		foreach (AudioSource effect in Instance.audioSourcePool)
		{
			if (!effect.isPlaying)
			{
				// Resuse this effect source;
				return effect;
			}
		}
		GameObject go = new GameObject("Source " + Instance.audioSourcePool.Count, typeof (AudioSource));
		go.transform.parent = Instance.transform;
		AudioSource extraSource = go.GetComponent<AudioSource>();
		extraSource.playOnAwake = false;
		Instance.audioSourcePool.Add(extraSource);
		extraSource.volume = 0;
		return extraSource;
	}

	/// <summary>
	/// Music sources loop and skip effects and reverb zones; they start silent so the fade-in
	/// controls the volume.
	/// </summary>
	static AudioSource GetNewMusicSource()
	{
		GameObject go = new GameObject("Music Source", typeof(AudioSource));
		go.transform.parent = Instance.transform;
		AudioSource source = go.GetComponent<AudioSource>();
		source.playOnAwake = false;
		source.volume = 0;
		source.bypassEffects = true;
		source.bypassReverbZones = true;
		source.loop = true;
		return source;
	}
	/// <summary>
	/// With crossfade, the old source fades out alongside the fade-in on a new source. Without it,
	/// the coroutine waits for the fade-out and then reuses the same source.
	/// </summary>
	private IEnumerator _FadeToMusic(AudioEvent musicEvent, bool crossfade)
	{
		AudioSource existingMusicSource = musicSource;

		if (musicSource.isPlaying)
		{
			if (crossfade)
			{
				musicSource = GetNewMusicSource();
				Instance.StartCoroutine(_FadeOutSource(existingMusicSource));
			}
			else
			{
				yield return Instance.StartCoroutine(_FadeOutSource(musicSource));
			}
		}
		
		musicSource.clip = musicEvent.clip;
		musicSource.Play();
		float desiredVolume = LoudnessToVolume(musicEvent.loudness);
		
		float startTime = Time.time;
		float currentLoudness = 0;
		// The fade runs for fadeTime, then the volume is set to desiredVolume.
		while (Time.time - startTime < fadeTime)
		{
			// Eases from 0 up to the event loudness; at 0.25 of fadeTime that is only loudness ×
			// 2^-7.5 ≈ 0.0055 × loudness.
			currentLoudness = ExpoEaseIn(Time.time - startTime,0,musicEvent.loudness,fadeTime);
			musicSource.volume = LoudnessToVolume(currentLoudness);
			yield return new WaitForSeconds(0.01f);
		}
		// Sets the exact target, because the loop can end before the eased value reaches it.
		musicSource.volume = desiredVolume;

		// if it's a different object, destroy the original source!
		if (existingMusicSource != musicSource)
		{
			Destroy(existingMusicSource);
		}
		yield break;
	}
	
	/// <summary>
	/// Fades loudness from its current level to zero over fadeTime in 0.01 s steps, then stops the
	/// source; a source already at volume 0 stops at once.
	/// </summary>
	IEnumerator _FadeOutSource(AudioSource source)
	{
		float startTime = Time.time;
		float currentLoudness = VolumeToLoudness(source.volume);
		float startingLoudness = currentLoudness;
		while (source.volume != 0)
		{
			// Once elapsed time reaches fadeTime, the ease is clamped to startingLoudness, so the
			// loudness becomes 0 and the loop ends.
			currentLoudness = startingLoudness - ExpoEaseIn(Time.time - startTime,0,startingLoudness,fadeTime);
			source.volume = LoudnessToVolume(currentLoudness);
			yield return new WaitForSeconds(0.01f);
		}
		source.Stop();
		yield break;
	}

	IEnumerator _PlaySfx(AudioClip clip, float loudness, float pan, float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioSource currentSource = GetInactiveSource();
		currentSource.clip = clip;
		currentSource.volume = LoudnessToVolume(loudness);
		currentSource.loop = false;
		currentSource.panStereo = pan;
		currentSource.Play();
	}
	
	/// <summary>
	/// The looping source is not put in loopingSfx, so only the timer ends it, after delay plus
	/// time seconds.
	/// </summary>
	IEnumerator _PlayLoopingSfxForX(AudioClip clip, float loudness, float time, float pan, float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioSource currentSource = GetInactiveSource();
		currentSource.loop = true;
		currentSource.clip = clip;
		currentSource.volume = LoudnessToVolume(loudness);
		currentSource.panStereo = pan;
		currentSource.Play();
		yield return new WaitForSeconds(time);
		currentSource.loop = false;
		currentSource.Stop();
	}

	/// <summary>
	/// Exponential ease-in clamped to the range from startingValue to finalValue; it returns
	/// startingValue at time 0 and finalValue at time equal to duration.
	/// </summary>
	public float ExpoEaseIn (float currentTime, float startingValue, float finalValue, float duration)
	{
		return (currentTime == 0) ? startingValue : Mathf.Clamp(finalValue * Mathf.Pow (2, 10 * ((currentTime / duration) - 1)) + startingValue, startingValue, finalValue);
	}
}

/// <summary>
/// Serializable pair of a clip and a 0..1 loudness, with shortcuts that pass itself to the
/// AudioController statics.
/// </summary>
[System.Serializable]
public class AudioEvent
{
	public AudioClip clip;
	[Range(0.0f,1.0f)]
	public float loudness = 0.5f;
	
	public AudioEvent(){}
	public AudioEvent(AudioClip clip, float loudness)
	{
		this.clip = clip;
		this.loudness = loudness;
	}

	public void PlaySfx()
	{
		AudioController.PlaySfx(this);
	}

	public void PlaySfxPanStereo(float pan)
	{
		AudioController.PlaySfx(this,pan: pan);
	}
	
	public void PlayLoopingForX(float _time, float delay = 0)
	{
		AudioController.PlayLoopingSfxForX(this, _time,delay: delay);
	}

	public void StartLoopingSfx()
	{
		AudioController.StartLoopingSfx(this);
	}

	public void StopLoopingSfx()
	{
		AudioController.StopLoopingSfx(this);
	}

	public void FadeOutLoopingSfx()
	{
		AudioController.FadeOutLoopingSfx(this);
	}
	
	public void PlayMusic(bool crossfade = false)
	{
		AudioController.PlayMusic(this, crossfade);
	}

}
