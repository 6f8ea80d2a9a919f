/*
 * Owns the level's barriers as a single persistent object and passes save and respawn calls on to
 * the CharacterLockBarrier on each direct child. Start keeps the first instance, collects the
 * children once and registers its destroy method for level cleanup. That method also clears the
 * static instance.
 */
using UnityEngine;

public class BarrierManager : MonoBehaviour
{
    public static BarrierManager instance;

    private CharacterLockBarrier[] barriers;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            GetBarriers();
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // ADD TO CLEANUP
        CleanUpLevel.AppendAction(Destroy);
    }

    private void GetBarriers()
    {
        // The array is sized from the child count when Start runs, so children added later are
        // left out.
        barriers = new CharacterLockBarrier[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            barriers[i] = transform.GetChild(i).GetComponent<CharacterLockBarrier>();
        }
    }

    public void SaveBarrierStates()
    {
        for (int i = 0; i < barriers.Length; i++)
        {
            barriers[i].SaveBarrierState();
        }
    }

    public void OnPlayerRespawned()
    {
        for (int i = 0; i < barriers.Length; i++)
        {
            barriers[i].OnPlayerRespawned();
        }
    }

    private void Destroy()
    {
        if (gameObject)
        {
            Destroy(gameObject);
        }

        // The slot is cleared so that the next level's manager can claim it in Start.
        instance = null;
    }
}
