/*
 * Base for minigame parts, with four empty overridable hooks for setup, activation, winning and
 * reset.
 */
using UnityEngine;

public abstract class ChildMinigame : MonoBehaviour
{
    public virtual void SetupMinigame() { }
    public virtual void ActivateMinigame() { }
    public virtual void OnWinMinigame() { }
    public virtual void ResetMinigame() { }
}
