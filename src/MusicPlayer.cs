/*
 * Starts a scene's music once. The static used flag blocks later starts until level cleanup clears
 * it, unless the checkpoint manager names music to set. The coroutine waits for the AudioManager,
 * then plays the chosen track or, if none is chosen, one named after the active scene.
 */
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicPlayer : MonoBehaviour
{
    [SerializeField]
    bool mute;
    [SerializeField]
    string musicToPlay;
    public static bool used;

    System.Collections.Generic.IEnumerator<float> _PlayMusic()
    {
        yield return Timing.WaitForOneFrame;
        while (AudioManager.instance == null)
            yield return Timing.WaitForOneFrame;

        if (musicToPlay.Length <= 0)
        {
            AudioManager.instance.PlayMusic(SceneManager.GetActiveScene().name);
        }
        else
        {
            AudioManager.instance.PlayMusic(musicToPlay);
        }
    }

    void Start()
    {
        if (used && CheckpointManager.instance.musicToSet.Length <= 1)
            return;

        used = true;
        if (CheckpointManager.instance.musicToSet.Length > 1)
        {
            musicToPlay = CheckpointManager.instance.musicToSet;
        }
        Timing.RunCoroutine(_PlayMusic());

        CleanUpLevel.AppendAction(CleanUp);
    }

    void CleanUp()
    {
        used = false;
    }
}
