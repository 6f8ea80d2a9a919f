// Stand-in for MEC's extension methods (More Effective Coroutines, global namespace): CancelWith.
using System.Collections.Generic;
using UnityEngine;

public static class MECExtensionMethods
{
    /// <summary>Runs the coroutine while the GameObject exists and is active in the hierarchy; it ends once either stops being so.</summary>
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
    {
        while (gameObject && gameObject.activeInHierarchy && coroutine.MoveNext())
        {
            yield return coroutine.Current;
        }
    }
}
