/*
 * Builds a music stop: call FadeOut to set a fade time, then run Run as a coroutine. With no fade
 * time set, it stops the music at once after one frame.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class StopMusic : MonoBehaviour
{
    float _fadeOutTime;

    public StopMusic FadeOut(float fadeOutTime = 1f)
    {
        _fadeOutTime = fadeOutTime;
        return this;
    }

    public IEnumerator<float> Run(Music m)
    {
        yield return Timing.WaitForOneFrame;
        if (_fadeOutTime > 0)
        {
            MusicFunctions.FadeOut(m, _fadeOutTime);
        }
        else
        {
            MusicFunctions.StopMusic(m);
        }
    }
}
