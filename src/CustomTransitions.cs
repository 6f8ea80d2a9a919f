/*
 * Runs two screen transitions for the Transitions base: a plain fade and a pixelate-then-fade,
 * which Start registers under their TransitionStyle keys. transitionDirection and currentEffect
 * choose the in or out duration, target and easing. Both tween _Fade on mainMaterial, and Pixelate
 * also drives its own material while the main camera's PixelateImageEffect is switched on.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;
public class CustomTransitions : Transitions {
    [SerializeField] private Material pixelateMaterial;
    public override void Start () {
        base.Start ();
        customTransitions[TransitionStyle.Fade] = Fade;
        customTransitions[TransitionStyle.Pixelate] = Pixelate;
    }
    /// <summary>
    /// Sets _Cutoff to 1 and starts _Fade at the end opposite the goal, so going in tweens 0 to 1
    /// and going out tweens 1 to 0.
    /// </summary>
    private void SetMaterial () {
        mainMaterial.SetFloat ("_Cutoff", 1);
        mainMaterial.SetFloat ("_Fade", transitionDirection > 0 ? 0 : 1);
    }
    private (float, float, Ease) GetDurationAndGoal () {
        var dur = transitionDirection > 0 ? currentEffect._transitionInTime : currentEffect._transitionOutTime;
        var goal = transitionDirection > 0 ? 1 : 0;
        var ease = transitionDirection > 0 ? currentEffect._easeIn : currentEffect._easeOut;
        return (dur, goal, ease);
    }
    private IEnumerator<float> Fade () {
        SetMaterial ();
        var (dur, goal, ease) = GetDurationAndGoal ();
        yield return Timing.WaitUntilDone (
            mainMaterial.DOFloat (goal, "_Fade", dur)
                .SetEase (ease)
                .SetUpdate (currentEffect._unscaledTime)
                .WaitForCompletion (true)
        );
    }

    private IEnumerator<float> Pixelate () {
        var pixelateEffect = Camera.main.GetComponent<PixelateImageEffect> ();
        // Going in, the grid shrinks from 400 to 10 cells across; going out, it grows from 10 to
        // 400, with rows kept equal to columns.
        var maxColumns = transitionDirection > 0 ? 400f : 10f;
        var minColumns = transitionDirection > 0 ? 10f : 400f;
        var (dur, goal, ease) = GetDurationAndGoal ();

        pixelateMaterial.SetFloat ("_Columns", maxColumns);
        pixelateMaterial.SetFloat ("_Rows", maxColumns);

        pixelateEffect.enabled = true;

        // The fade takes one fifth of dur. Going in, it is delayed by 0.8·dur so it ends with the
        // pixelation (dur 1 s fades from 0.8 s to 1 s); going out, it runs in the first fifth.
        var fadeDelay = transitionDirection > 0 ? dur * 0.8f : 0;
        SetMaterial ();
        mainMaterial.DOFloat (goal, "_Fade", dur * 0.2f)
            .SetEase (ease)
            .SetUpdate (currentEffect._unscaledTime)
            .SetDelay (fadeDelay);
        pixelateMaterial.DOFloat (minColumns, "_Columns", dur)
            .SetEase (ease)
            .SetUpdate (currentEffect._unscaledTime);

        // Only the rows tween is awaited, but the columns and fade tweens finish no later, so the
        // effect is switched off after all three.
        yield return Timing.WaitUntilDone (
            pixelateMaterial.DOFloat (minColumns, "_Rows", dur)
                .SetEase (ease)
                .SetUpdate (currentEffect._unscaledTime)
                .WaitForCompletion (true)
        );

        pixelateEffect.enabled = false;
    }
}
