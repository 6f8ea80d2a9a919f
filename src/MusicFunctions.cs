/*
 * Keeps the current track and its running volume tweens in static state that AudioManager drives
 * through static calls, while a scene instance supplies Start and LateUpdate. PlayMusic stops or
 * fades out the old track and starts the new one through its intro or loop, and LateUpdate starts
 * the loop when the intro ends. Fades use DOTween on the sources' volume with independent update
 * and read target volumes from AudioManager.instance, so that manager must be set up first. Pause
 * state is tracked so unpausing resumes the same source that was paused.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MusicFunctions : MonoBehaviour
{
    /// <summary>
    /// Last track started by PlayMusic; cleared when it is stopped or its fade-out completes.
    /// </summary>
    static Music currentMusic;
    /// <summary>
    /// Running tweens per track: index 0 fades the loop source, index 1 the intro source when there
    /// is one.
    /// </summary>
    static Dictionary<Music, Tweener[]> fadingMusic = new Dictionary<Music, Tweener[]>();

    /// <summary>
    /// Set when pausing hit the intro, so UnpauseMusic resumes the intro and LateUpdate does not
    /// start the loop meanwhile.
    /// </summary>
    private static bool pausedStartMusicSource;
    /// <summary>
    /// True while an intro plays and its loop still has to be started.
    /// </summary>
    private static bool queuedMusic;

    private void Start()
    {
        CleanUpLevel.AppendAction(StopFadingMusic);
    }

    /// <summary>
    /// With a base of 0.4 and a multiplier of 0.5 this returns 0.2; a track not in AudioManager's
    /// music array has no entry and the lookup throws.
    /// </summary>
    static float GetDefaultVolume(Music m, bool withMultiplier = true)
    {
        if (withMultiplier)
            return AudioManager.instance.defaultMusicVolumes[m] * AudioManager.instance.musicVolumeMultiplier;
        else
            return AudioManager.instance.defaultMusicVolumes[m];
    }

    static void RemoveMusicFromFadeDictionary(Music m)
    {
        if (fadingMusic.ContainsKey(m))
            fadingMusic.Remove(m);
    }

    /// <summary>
    /// Kill(true) jumps each tween to its end value before killing it, then both sources are
    /// stopped and rewound. The loop tween's OnComplete runs then and removes the track's entry,
    /// so the loop walks a copy of the keys.
    /// </summary>
    public static void StopFadingMusic()
    {
        foreach (Music m in new List<Music>(fadingMusic.Keys))
        {
            Tweener[] tweens = fadingMusic[m];
            tweens[0].Kill(true);
            if (tweens.Length > 1)
                tweens[1].Kill(true);

            m.loopMusicSource.Stop();
            m.loopMusicSource.time = 0f;
            if (m.startMusicSource)
            {
                m.startMusicSource.Stop();
                m.startMusicSource.time = 0f;
            }
        }
    }

    /// <summary>
    /// Kill(false) leaves the volume where the tween stopped, so the next fade starts from that
    /// level.
    /// </summary>
    static void CheckIfAlreadyFading(Music m)
    {
        if (fadingMusic.ContainsKey(m))
        {
            fadingMusic[m][0].Kill(false);
            if (fadingMusic[m].Length > 1)
                fadingMusic[m][1].Kill(false);
            fadingMusic.Remove(m);
        }
    }

    /// <summary>
    /// Asking for the track already current returns at once and does not restart it.
    /// </summary>
    public static void PlayMusic(Music m, float fadeBetweenTime = 0)
    {
        if (currentMusic == m)
            return;

        float startTime = 0;
        bool playIntro = true;

        // This initiate method should just be stopping all music if no fadeBetween
        if (currentMusic != null)
        {
            if (fadeBetweenTime > 0)
            {
                // The new track starts at the old one's playback time, e.g. 12.5 s into the old
                // loop gives 12.5 s into the new loop; the old track always fades out over 1
                // second.
                startTime = currentMusic.loopMusicSource.isPlaying || currentMusic.startMusicSource == null ? currentMusic.loopMusicSource.time : currentMusic.startMusicSource.time;

                playIntro = currentMusic.startMusicSource != null && currentMusic.startMusicSource.isPlaying;

                FadeOut(currentMusic, 1f);
            }
            else
                StopMusic(currentMusic);
        }

        // Set after the old track's fade-out begins, so that fade's completion sees a different
        // current track and does not clear this one.
        currentMusic = m;

        _PlayMusic();

        void _PlayMusic()
        {
            // Started before Play so the volume is already dropped to zero when the sources start.
            if (fadeBetweenTime > 0)
            {
                FadeIn(m, fadeBetweenTime);
            }

            if (m.startMusicSource != null)
            {
                if (playIntro)
                {
                    m.startMusicSource.Play();
                    m.startMusicSource.time = startTime;
                    // LateUpdate will start the loop once this intro ends.
                    queuedMusic = true;
                }
                else
                {
                    m.loopMusicSource.Play();
                    m.loopMusicSource.time = startTime;
                    queuedMusic = false;
                }
            }
            else
            {
                m.loopMusicSource.Play();
                m.loopMusicSource.time = startTime;
            }
        }
    }
    /// <summary>
    /// A null track means the current one; with neither there is nothing to stop.
    /// </summary>
    public static void StopMusic(Music m)
    {
        if (m == null && currentMusic != null)
        {
            m = currentMusic;
        }
        else if (m == null && currentMusic == null)
        {
            return;
        }

        if (m.startMusicSource != null)
        {
            m.startMusicSource.Stop();
            m.startMusicSource.time = 0f;
        }
        m.loopMusicSource.Stop();
        m.loopMusicSource.time = 0f;
        if (currentMusic == m)
        {
            currentMusic = null;
        }
    }

    /// <summary>
    /// The volume is zeroed only if it sits exactly at the target, so a track caught mid fade-out
    /// at 0.25 with a target of 0.4 rises from 0.25; only the loop tween's completion removes the
    /// dictionary entry.
    /// </summary>
    public static void FadeIn(Music m, float fadeInTime, bool fadeBetween = false)
    {
        // if its already fading, stop it & set it up so the new main fade will work with this
        CheckIfAlreadyFading(m);

        float defaultVolume = GetDefaultVolume(m);

        if (m.startMusicSource != null)
        {
            if (m.startMusicSource.volume == defaultVolume)
            {
                m.startMusicSource.volume = 0f;
                m.loopMusicSource.volume = 0f;
            }
            fadingMusic[m] = new Tweener[] { null, null};
            fadingMusic[m][1] = m.startMusicSource.DOFade(defaultVolume, fadeInTime).SetEase(Ease.Linear).SetUpdate(true);
        }
        else
        {
            if (m.loopMusicSource.volume == defaultVolume)
            {
                m.loopMusicSource.volume = 0f;
            }
            fadingMusic[m] = new Tweener[] { null };
        }
        
        fadingMusic[m][0] = m.loopMusicSource.DOFade(defaultVolume, fadeInTime).SetEase(Ease.Linear).OnComplete(delegate
        {
            RemoveMusicFromFadeDictionary(m);
        }).SetUpdate(true);

    }

    /// <summary>
    /// A null track means the current one; on completion the sources are stopped, rewound and reset
    /// to their target volume so a later plain Play is audible, and currentMusic is cleared only if
    /// it is still this track.
    /// </summary>
    public static void FadeOut(Music m, float fadeOutTime)
    {
        // if current music is null, don't do anything
        // if its null and the current music is not null, it gives it to fade
        if (m == null && currentMusic != null)
        {
            m = currentMusic;
        }
        else if (m == null && currentMusic == null)
        {
            return;
        }
        // if its already fading, stop it
        CheckIfAlreadyFading(m);

        if (m.startMusicSource != null)
        {
            fadingMusic[m] = new Tweener[] { null, null};
            fadingMusic[m][1] = m.startMusicSource.DOFade(0, fadeOutTime).SetEase(Ease.Linear).SetUpdate(true);
        }
        else
        {
            fadingMusic[m] = new Tweener[] { null };
        }
        fadingMusic[m][0] = m.loopMusicSource.DOFade(0, fadeOutTime).SetEase(Ease.Linear).OnComplete(delegate
        {
            if (m.startMusicSource != null)
            {
                m.startMusicSource.volume = GetDefaultVolume(m);
                m.startMusicSource.Stop();
                m.startMusicSource.time = 0f;
            }
            m.loopMusicSource.volume = GetDefaultVolume(m);
            m.loopMusicSource.Stop();
            m.loopMusicSource.time = 0f;
            // check to see if its the current music
            if (currentMusic == m)
            {
                currentMusic = null;
            }
            // when its done fading, remove it from the list
            RemoveMusicFromFadeDictionary(m);
        }).SetUpdate(true);
        
    }

    /// <summary>
    /// Pauses only one source: the intro if it is playing, otherwise the loop.
    /// </summary>
    public static void PauseMusic()
    {
        if (currentMusic != null)
        {
            if (currentMusic.startMusicSource && currentMusic.startMusicSource.isPlaying)
            {
                currentMusic.startMusicSource.Pause();
                pausedStartMusicSource = true;
            }
            else
            {
                currentMusic.loopMusicSource.Pause();
            }
        }
    }
    
    public static void UnpauseMusic()
    {
        if (currentMusic != null)
        {
            if (currentMusic.startMusicSource && pausedStartMusicSource)
            {
                currentMusic.startMusicSource.UnPause();
            }
            else
            {
                currentMusic.loopMusicSource.UnPause();
            }
        }
        // Reset so the next pause starts from a clean state.
        pausedStartMusicSource = false;
    }

    void LateUpdate()
    {
        // If the loop is running while the intro is marked paused, the loop is paused instead and
        // the flag cleared, so UnpauseMusic then resumes the loop.
        if (pausedStartMusicSource && currentMusic != null && currentMusic.loopMusicSource.isPlaying)
        {
            currentMusic.loopMusicSource.Pause();
            pausedStartMusicSource = false;
        }
        if (queuedMusic && currentMusic != null && currentMusic.startMusicClip != null && Application.isFocused)
        {
            // Hands off when the intro is within two frames of its end, e.g. after 29.968 s of a
            // 30 s clip at 0.016 s per frame, or when it stopped without being paused; nothing is
            // checked while the application is unfocused.
            if (currentMusic.startMusicSource.time > currentMusic.startMusicSource.clip.length - 2 * Time.deltaTime || !currentMusic.startMusicSource.isPlaying && !pausedStartMusicSource)
            {
                currentMusic.loopMusicSource.Play();
                queuedMusic = false;
            }
        }
    }
}
