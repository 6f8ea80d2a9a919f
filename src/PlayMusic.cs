/*
 * Builds a music start with optional fades: chain FadeIn and FadeBetween, then run Run as a
 * coroutine. Both times default to 0, so an unset fade-in is skipped and an unset fade-between is
 * passed as zero.
 */
using MEC;
using System.Collections.Generic;

public class PlayMusic
{
    private float _fadeInTime;
    private float _fadeBetweenTime;

    public PlayMusic FadeIn(float fadeInTime = 1f)
    {
        _fadeInTime = fadeInTime;
        return this;
    }

    public PlayMusic FadeBetween(float fadeBetweenTime = 1f)
    {
        _fadeBetweenTime = fadeBetweenTime;
        return this;
    }

    public IEnumerator<float> Run(Music m)
    {
        yield return Timing.WaitForOneFrame;
        MusicFunctions.PlayMusic(m, _fadeBetweenTime);
        if (_fadeInTime > 0)
        {
            MusicFunctions.FadeIn(m, _fadeInTime);
        }
    }
}
