/*
 * Splash plays a movement splash through PlayerSwim only while the player is surfaced, then picks
 * a random swim index.
 */
using UnityEngine;

public class PlayerSplash : MonoBehaviour
{
    PlayerSwim playerSwim;
    Player player;
    void Start()
    {
        playerSwim = GetComponentInParent<PlayerSwim>();
        player = GetComponentInParent<Player>();
    }

    int lastSwim;
    public void Splash()
    {
        if (!player.swimSurfaced)
            return;

        playerSwim.SplashOnMove();
        // Range(1, 3) yields 1 or 2, and the loop redraws until the index differs from the
        // previous one.
        int swimIndex = UnityEngine.Random.Range(1, 3);
        while(swimIndex == lastSwim) 
        {
            swimIndex = UnityEngine.Random.Range(1, 3);
        }
        lastSwim = swimIndex;
    }
}
