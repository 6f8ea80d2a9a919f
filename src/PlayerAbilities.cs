/*
 * Defines the default ability hooks: every method is a no-op except TriggerAbility, which prints a
 * notice, and HasSecondAbility, which reports no secondary.
 */
using UnityEngine;

public class PlayerAbilities : MonoBehaviour {
    public virtual void TriggerAbility () {
        print ("No abilty set.");
    }

    public virtual bool HasSecondAbility () {
        return false;
    }

    public virtual void TriggerSecondAbility () { }
    public virtual void ResetAbility () { }
    public virtual void ResetSecondAbility () { }
    public virtual void CancelAbility () { }
    public virtual void CancelSecondAbility () { }
}
