/*
 * Exposes the most recently started instance through a static field set in Start.
 */
using UnityEngine;

public class ChallengeCoinManager : MonoBehaviour
{
    public static ChallengeCoinManager instance;

    void Start()
    {
        instance = this;
    }
}
