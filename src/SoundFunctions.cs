/*
 * Static helpers that play and fade Sound entries through the AudioManager. Target volumes come
 * from the AudioManager's per-source default volumes, usually multiplied by its sound volume
 * multiplier. Each fade is a DOTween tween stored in fadingSounds under its sound. Any new play or
 * fade first kills that sound's running tween, and a completed tween removes itself.
 * Distance-based volume is measured from the camera and updated each frame by
 * SetAudioVolumeSurround on sounds played at a point.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SoundFunctions : MonoBehaviour
{
    static Dictionary<Sound, Tweener> fadingSounds = new Dictionary<Sound, Tweener>();

    static float GetDefaultVolume(Sound s, bool withMultiplier = true)
    {
        if (withMultiplier)
        {
            return AudioManager.instance.defaultSoundVolumes[s.source] * AudioManager.instance.soundVolumeMultiplier;
        }
        else
        {
            return AudioManager.instance.defaultSoundVolumes[s.source];
        }
    }

    static void RemoveSoundFromFadeDictionary(Sound s)
    {
        if (fadingSounds.ContainsKey(s))
        {
            fadingSounds.Remove(s);
        }
    }

    static void CheckIfAlreadyFading(Sound s)
    {
        if (fadingSounds.ContainsKey(s))
        {
            // The entry is removed before Kill, and Kill does not run OnComplete by default, so a
            // killed fade leaves the volume where it stopped.
            Tween currentTween = fadingSounds[s];
            fadingSounds.Remove(s);
            currentTween.Kill();
        }
    }

    public static void PlaySound(Sound s, bool resetVolume = true)
    {
        CheckIfAlreadyFading(s);
        // With resetVolume false, a volume left by a killed fade is kept.
        if (resetVolume)
            s.source.volume = GetDefaultVolume(s);
        s.source.Play();
    }

    public static float GetVolumeLevelAtPosition(Sound s, Vector2 pos)
    {
        float dist = Vector2.Distance(CameraController.instance.transform.position, pos);

        // Beyond 30 units the sound is silent.
        if (dist > 30f)
            return 0f;

        var volume = GetDefaultVolume(s);
        // Inverse falloff capped at full volume: within 8 units the sound is at full volume, and
        // volume 1 at 16 units gives 0.5. At distance 0 the division gives infinity, which the
        // clamp turns into full volume.
        var lerpedVol = Mathf.Clamp(8f / dist * volume, 0f, volume);
        return lerpedVol;
    }

    public static AudioSource PlayAtPoint(Sound s, Vector2 playAtPoint, GameObject playInObj = null)
    {
        GameObject temporaryAudio = new GameObject("AudioSource: " + s.name);
        if (playInObj != null)
        {
            temporaryAudio.transform.SetParent(playInObj.transform);
            temporaryAudio.transform.localPosition = Vector2.zero;
        }
        else
        {
            temporaryAudio.transform.position = new Vector2(playAtPoint.x, playAtPoint.y);
        }
        AudioSource audioSource = temporaryAudio.AddComponent<AudioSource>();
        // The volume is computed from playAtPoint even when the object is parented to playInObj.
        audioSource.volume = GetVolumeLevelAtPosition(s, playAtPoint);
        audioSource.clip = s.clip;
        audioSource.pitch = s.pitch;
        audioSource.loop = s.loop;
        audioSource.spatialBlend = 0;
        SetAudioVolumeSurround setAudioVolumeSurround = temporaryAudio.AddComponent<SetAudioVolumeSurround>();
        setAudioVolumeSurround.sound = s;
        audioSource.Play();
        return audioSource;
    }

    public static void FadeSoundIn(Sound s, float fadeInTime, bool from0Volume)
    {
        CheckIfAlreadyFading(s);

        var volume = GetDefaultVolume(s);

        // Otherwise the fade starts from the current volume, e.g. 0.3 rising to a default of 0.8.
        if (from0Volume || s.source.volume == volume)
            s.source.volume = 0f;

        var fade = s.source.DOFade(volume, fadeInTime).SetEase(Ease.Linear)
            .OnComplete(() => { RemoveSoundFromFadeDictionary(s); });

        fadingSounds[s] = fade;

        // Starting playback only when stopped avoids restarting a sound that is already playing.
        if (!s.source.isPlaying)
            s.source.Play();
    }

    public static void FadeSoundOutAfterPlaying(Sound s, float fadeOutTime)
    {
        CheckIfAlreadyFading(s);
        // The delay makes the fade end with the clip: a 10-second clip with a 2-second fade starts
        // fading at 8 seconds. Afterwards the volume is restored, but the sound is not stopped.
        var fade = s.source.DOFade(0f, fadeOutTime).SetEase(Ease.Linear)
            .SetDelay(s.source.clip.length - fadeOutTime)
            .OnComplete(() => {
                s.source.volume = GetDefaultVolume(s);
                RemoveSoundFromFadeDictionary(s);
            });

        fadingSounds[s] = fade;
    }

    public static void FadeSoundOutAndStop(Sound s, float fadeOutTime)
    {
        CheckIfAlreadyFading(s);
        var fade = s.source.DOFade(0f, fadeOutTime).SetEase(Ease.Linear).OnComplete(() => {
            // Stops before restoring the volume, so the restored volume is not heard.
            s.source.Stop();
            s.source.volume = GetDefaultVolume(s);
            RemoveSoundFromFadeDictionary(s);

        });

        fadingSounds[s] = fade;
    }

    public static AudioSource InstantiateSound(Sound s)
    {
        // The new source is added to the AudioManager's object, set up as 2D and returned without
        // being played.
        AudioSource audioSource = AudioManager.instance.gameObject.AddComponent<AudioSource>();
        audioSource.volume = GetDefaultVolume(s);
        audioSource.clip = s.clip;
        audioSource.pitch = s.pitch;
        audioSource.loop = s.loop;
        audioSource.spatialBlend = 0;
        return audioSource;
    }

    public static AudioSource PlaySoundInGameObject(Sound s, GameObject obj)
    {
        AudioSource audioSource = obj.AddComponent<AudioSource>();
        // Unlike the other helpers, this uses the default volume without the multiplier and a full
        // 3D blend.
        audioSource.volume = GetDefaultVolume(s, false);
        audioSource.clip = s.clip;
        audioSource.pitch = s.pitch;
        audioSource.loop = s.loop;
        audioSource.spatialBlend = 1;
        audioSource.transform.parent = obj.transform;
        audioSource.Play();
        // Only the AudioSource component is destroyed, half a second after the clip's length; obj
        // itself is kept.
        Destroy(audioSource, s.source.clip.length + 0.5f);
        return audioSource;
    }
}
