/*
 * Acts as the single scene-wide audio service: on Start it creates one AudioSource per configured
 * sound effect and music track on its own GameObject, then callers play, stop, pause and fade them
 * by category and name. Sound-effect calls look the Sound up in the category dictionary and drive
 * its source directly or through SoundFunctions, while music calls resolve a Music by name and
 * hand it to the static MusicFunctions, which tracks the current track and its fades. Volume
 * multipliers are applied against stored per-source base volumes, which MusicFunctions also reads
 * as fade targets, so Start must run before any playback call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;
using MEC;
using DG.Tweening; 
using Random=UnityEngine.Random;

/// <summary>
/// A named track with an optional intro clip that plays once before the looping clip; the two
/// sources are filled in by AudioManager.Start.
/// </summary>
[Serializable]
public class Music
{
    public string name;

    public AudioClip startMusicClip;
    public AudioClip loopMusicClip;
    [Range(0, 1)]
    public float volume;
    [Range(0.1f, 3f)]
    public float pitch;

    public bool loop;
    [HideInInspector]
    public AudioSource startMusicSource;
    [HideInInspector]
    public AudioSource loopMusicSource;
}

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set to the first AudioManager whose Start runs; any later one destroys its own GameObject.
    /// </summary>
    public static AudioManager instance;
    
    [HideInInspector]
    public Dictionary<AudioSource, float> defaultSoundVolumes = new Dictionary<AudioSource, float>();
    [HideInInspector]
    public Dictionary<Music, float> defaultMusicVolumes = new Dictionary<Music, float>();
    [HideInInspector]
    public List<AudioSource> instantiatedSounds = new List<AudioSource>();
    
    [HideInInspector]
    public float soundVolumeMultiplier;
    [HideInInspector]
    public float musicVolumeMultiplier;

    [System.Serializable]
    public class SFX
    {
        public Sound[] player;
        public Sound[] enemies;

        public Sound[] collectibles;
        public Sound[] objects;

        public Sound[] UI;
    }

    public SFX soundEffects;

    public Music[] music;

    [Range(0, 1)]
    public float soundEffectVolume = 0.5f;
    [Range(0, 1)]
    public float musicVolume = 0.5f;

    /// <summary>
    /// Only the sources this manager paused, so UnpauseSounds resumes those and leaves ones paused
    /// elsewhere alone.
    /// </summary>
    private List<AudioSource> pausedSounds = new List<AudioSource>();

    /// <summary>
    /// Filled in Start from soundEffects; every sound-effect call indexes it, so they need Start to
    /// have run.
    /// </summary>
    Dictionary<SoundEffects, Sound[]> soundDictionary = new Dictionary<SoundEffects, Sound[]>();

    /// <summary>
    /// With a base of 0.8 and a multiplier of 0.5 a source ends at 0.4; soundEffectVolume plays no
    /// part here.
    /// </summary>
    public void SetSoundVolumes(float multiplier)
    {
        soundVolumeMultiplier = multiplier;
        foreach (AudioSource s in defaultSoundVolumes.Keys)
        {
            s.volume = defaultSoundVolumes[s] * multiplier;
        }
    }
    /// <summary>
    /// Intro and loop sources get the same value; with m.volume 0.8, musicVolume 0.5 and multiplier
    /// 0.5 the result is 0.2.
    /// </summary>
    public void SetMusicVolumes(float multiplier)
    {
        musicVolumeMultiplier = multiplier;

        foreach (Music m in defaultMusicVolumes.Keys)
        {
            if (m.startMusicSource)
                m.startMusicSource.volume = defaultMusicVolumes[m] * multiplier;
            if (m.loopMusicSource)
                m.loopMusicSource.volume = defaultMusicVolumes[m] * multiplier;
        }
    }

    /// <summary>
    /// Creates one AudioSource per Sound across all categories; the start volume includes
    /// soundEffectVolume but the stored base does not, so s.volume 0.8 at soundEffectVolume 0.5
    /// plays at 0.4 until SetSoundVolumes(1) makes it 0.8.
    /// </summary>
    void SetupSounds()
    {
        foreach (Sound[] sounds in soundDictionary.Values)
        {
            foreach (Sound s in sounds)
            {
                s.source = gameObject.AddComponent<AudioSource>();
                s.source.clip = s.clip;

                s.source.volume = s.volume * soundEffectVolume;
                s.source.pitch = s.pitch;
                s.source.loop = s.loop;

                defaultSoundVolumes[s.source] = s.volume;
            }
        }
    }
    void Start()
    {
        // The duplicate check comes before any setup so a second manager never adds sources.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        // Must precede SetupSounds, which iterates this dictionary's values.
        soundDictionary[SoundEffects.Player] = soundEffects.player;
        soundDictionary[SoundEffects.Enemies] = soundEffects.enemies;
        soundDictionary[SoundEffects.Collectibles] = soundEffects.collectibles;
        soundDictionary[SoundEffects.Objects] = soundEffects.objects;
        soundDictionary[SoundEffects.UI] = soundEffects.UI;

        SetupSounds();

        foreach (Music m in music)
        {
            // Every track gets a loop source; an intro source is added only when an intro clip is
            // set, and its loop flag stays off so it plays once.
            m.loopMusicSource = gameObject.AddComponent<AudioSource>();
            m.loopMusicSource.clip = m.loopMusicClip;

            m.loopMusicSource.volume = m.volume * musicVolume;
            m.loopMusicSource.pitch = m.pitch;
            m.loopMusicSource.loop = m.loop;

            if (m.startMusicClip != null)
            {
                m.startMusicSource = gameObject.AddComponent<AudioSource>();
                m.startMusicSource.clip = m.startMusicClip;

                m.startMusicSource.volume = m.volume * musicVolume;
                m.startMusicSource.pitch = m.pitch;
            }

            // The base is the loop source's volume, i.e. m.volume times musicVolume.
            defaultMusicVolumes[m] = m.loopMusicSource.volume;
        }
    }

    /// <summary>
    /// Returns the first track with a matching name, or null with a warning.
    /// </summary>
    Music FindMusic(string name)
    {
        Music m = Array.Find(music, track => track.name == name);
        if (m == null)
        {
            Debug.LogWarning("Music: " + name + " not found!");
            return null;
        }
        return m;
    }

    public void PlayMusic(string musicName)
    {
        MusicFunctions.PlayMusic(FindMusic(musicName));
    }

    public void PlayMusicFadeIn(string musicName, float fadeInTime = 1)
    {
        MusicFunctions.FadeIn(FindMusic(musicName), fadeInTime);
    }

    /// <summary>
    /// Passing a time makes MusicFunctions.PlayMusic fade the current track out and this one in,
    /// starting at the old track's position.
    /// </summary>
    public void PlayMusicFadeBetween(string musicName, float fadeBetweenTime = 1)
    {
        MusicFunctions.PlayMusic(FindMusic(musicName), fadeBetweenTime);
    }

    /// <summary>
    /// A null name lets MusicFunctions act on whatever track is current.
    /// </summary>
    public void StopMusic(string musicName = null)
    {
        Music m = null;
        if (musicName != null)
        {
            m = FindMusic(musicName);
        }
        MusicFunctions.StopMusic(m);
    }

    public void StopMusicFadeOut(string musicName = null, float fadeOutTime = 1)
    {
        Music m = null;
        if (musicName != null)
        {
            m = FindMusic(musicName);
        }
        MusicFunctions.FadeOut(m, fadeOutTime);
    }

    /// <summary>
    /// Clears the pause list first so a later UnpauseSounds cannot restart what is stopped here; a
    /// source is unpaused before being stopped.
    /// </summary>
    public void StopAllSounds(bool destroyInstantiatedSounds = false)
    {
        pausedSounds.Clear();

        foreach (AudioSource audioSource in defaultSoundVolumes.Keys)
        {
            audioSource.UnPause();
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
        }   
        if (destroyInstantiatedSounds)
        {
            StopAndDestroyInstantiatedSounds();
        }
    }

    /// <summary>
    /// Destroys the whole GameObject carrying each instantiated source, skipping entries already
    /// destroyed.
    /// </summary>
    public void StopAndDestroyInstantiatedSounds()
    {
        for (int i = 0; i < instantiatedSounds.Count; i++)
        {
            AudioSource audioSource = instantiatedSounds[i];
            if (audioSource != null)
            {
                audioSource.Stop();
                Destroy(audioSource.gameObject);
            }
        }
    }

    /// <summary>
    /// Rewinds every configured track to zero so the next play starts from the beginning.
    /// </summary>
    public void StopAllMusic()
    {
        foreach (Music m in defaultMusicVolumes.Keys)
        {
            if (m.startMusicSource != null)
            {
                m.startMusicSource.UnPause();

                m.startMusicSource.Stop();
                m.startMusicSource.time = 0f;
            }
   
            m.loopMusicSource.UnPause();

            m.loopMusicSource.Stop();
            m.loopMusicSource.time = 0f;
        }
    }

    public void PauseMusic()
    {
        MusicFunctions.PauseMusic();
    }

    public void UnpauseMusic()
    {
        MusicFunctions.UnpauseMusic();
    }

    /// <summary>
    /// Only playing sources are paused and recorded, so an already paused source is not listed
    /// twice.
    /// </summary>
    public void PauseSounds()
    {
        foreach (AudioSource audioSource in defaultSoundVolumes.Keys)
        {
            if (audioSource.isPlaying)
            {
                audioSource.Pause();
                pausedSounds.Add(audioSource);
            }
        }
        for (int i = 0; i < instantiatedSounds.Count; i++)
        {
            AudioSource audioSource = instantiatedSounds[i];
            if (audioSource != null && audioSource.isPlaying)
            {
                audioSource.Pause();
                pausedSounds.Add(audioSource);
            }
        }
    }

    public void UnpauseSounds()
    {
        foreach (AudioSource s in pausedSounds)
        {
            if (s != null)
                s.UnPause();
        }
        pausedSounds.Clear();
    }

    /// <summary>
    /// Searches one category's array by name; returns null with a warning when absent.
    /// </summary>
    Sound FindSound(Sound[] sounds, string soundName)
    {
        Sound s = Array.Find(sounds, sound => sound.name == soundName);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + soundName + " not found!");
            return null;
        }
        return s;
    }

    /// <summary>
    /// A pitch of exactly 1 means use the Sound's configured pitch, any other value overrides it;
    /// with a delay, the pitch is set at once but Play runs later in an MEC coroutine that ends if
    /// this GameObject is destroyed.
    /// </summary>
    public void PlaySound(SoundEffects sound, string soundName, bool playOnlyIfNotPlaying = false, float delay = 0, float pitch = 1)
    {
        Sound s = FindSound(soundDictionary[sound], soundName);
        if (s == null)
            return;
        if (s.source && s.source.isPlaying && playOnlyIfNotPlaying)
        {
            return;
        }
        if (pitch != 1)
            s.source.pitch = pitch;
        else
            s.source.pitch = s.pitch;

        if (delay > 0)
        {
            Timing.RunCoroutine(delayedPlaySound().CancelWith(gameObject));
        }
        else
        {
            s.source.Play();
        }

        // Local iterator capturing s and delay from the enclosing call.
        IEnumerator<float> delayedPlaySound()
        {
            yield return Timing.WaitForSeconds(delay);
            s.source.Play();
        }
    }

    public void PlaySoundRandomPitch(SoundEffects sound, string soundName, float minPitch = 0.5f, float maxPitch = 1.5f, bool playOnlyIfNotPlaying = false)
    {
        Sound s = FindSound(soundDictionary[sound], soundName);
        if (s.source.isPlaying && playOnlyIfNotPlaying)
        {
            return;
        }
        // The pitch stays on the source until another call sets it again.
        float randomizedPitch = Random.Range(minPitch, maxPitch);

        s.source.pitch = randomizedPitch;

        s.source.Play();
    }

    public void PlaySoundFade(SoundEffects sound, string soundName, float fadeInTime = 0, float fadeOutTime = 0, bool fadeInFrom0Volume = false, bool playOnlyIfNotPlaying = false)
    {
        Sound s = FindSound(soundDictionary[sound], soundName);

        if (s.source.isPlaying && playOnlyIfNotPlaying)
        {
            return;
        }

        // Playback is started only through the SoundFunctions calls below; fadeInFrom0Volume is
        // passed on unchanged.
        s.source.pitch = s.pitch;
        if (fadeInTime > 0)
        {
            SoundFunctions.FadeSoundIn(s, fadeInTime, fadeInFrom0Volume);
        }
        else
        {
            SoundFunctions.PlaySound(s);
        }

        if (fadeOutTime > 0)
        {
            SoundFunctions.FadeSoundOutAfterPlaying(s, fadeOutTime);
        }
    }

    public void PlaySoundOneshot(SoundEffects sound, string soundName, bool playOnlyIfNotPlaying = false, float pitch = 1f)
    {
        Sound s = FindSound(soundDictionary[sound], soundName);

        if (s.source.isPlaying && playOnlyIfNotPlaying)
        {
            return;
        }
        s.source.pitch = pitch;
        // PlayOneShot layers over whatever the source is already playing, and the pitch set above
        // stays on the source.
        s.source.PlayOneShot(s.source.clip);
    }

    public AudioSource PlaySoundInstantiate(SoundEffects sound, string soundName, float pitch = 1f)
    {
        AudioSource source = SoundFunctions.InstantiateSound(FindSound(soundDictionary[sound], soundName));
        if (pitch != 1)
            source.pitch = pitch;
        source.Play();

        return source;
    }

    public AudioSource PlaySoundInGameObject(SoundEffects sound, string soundName, GameObject gameObject)
    {
        AudioSource source = SoundFunctions.PlaySoundInGameObject(FindSound(soundDictionary[sound], soundName), gameObject);
        // Registered so PauseSounds and StopAndDestroyInstantiatedSounds reach it.
        instantiatedSounds.Add(source);
        return source;
    }

    public AudioSource PlaySoundAtPoint(SoundEffects sound, string soundName, Vector2 point, GameObject playInObj = null)
    {      
        AudioSource source = SoundFunctions.PlayAtPoint(FindSound(soundDictionary[sound], soundName), point, playInObj);
        instantiatedSounds.Add(source);
        return source;
    }

    public void StopSound(SoundEffects sound, string soundName)
    {
        Sound s = FindSound(soundDictionary[sound], soundName);
        if (s.source.isPlaying)
        {
            s.source.Stop();
        }
    }

    /// <summary>
    /// Delegates the fade and final stop to SoundFunctions.
    /// </summary>
    public void StopSoundFadeOut(SoundEffects sound, string soundName, float fadeOutTime = 1f)
    {
        SoundFunctions.FadeSoundOutAndStop(FindSound(soundDictionary[sound], soundName), fadeOutTime);
    }
}
