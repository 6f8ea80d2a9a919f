/*
 * Ties a temporary sound's volume to its distance from the camera every frame. Half a second after
 * the clip's length, looping or not, it destroys its object.
 */
using UnityEngine;

public class SetAudioVolumeSurround : MonoBehaviour
{
    public Sound sound;
    AudioSource audioSource;
    float t;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        audioSource.volume = SoundFunctions.GetVolumeLevelAtPosition(sound, transform.position);

        t += Time.deltaTime;
        if (t > audioSource.clip.length + 0.5f)
        {
            AudioManager.instance.instantiatedSounds.Remove(audioSource);
            Destroy(gameObject);
        }
    }
}
