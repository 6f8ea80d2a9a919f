/*
 * Darkens the world and fades in the player's light as the player goes deeper into a cave region,
 * and switches music between the cave and outdoor tracks. The region is bounded by an entrance x
 * and two exit corners. Update measures the horizontal distance to the nearest edge and passes it
 * to LerpColor. The static inCave flag is shared by all instances and keeps its value across scene
 * loads, so Start uses it to set the music on load.
 */
using UnityEngine;

public class CaveLight : MonoBehaviour
{
    [SerializeField] private Vector2 entrance;
    [SerializeField] private Vector2 exit1;
    [SerializeField] private Vector2 exit2;

    LightingManager2D worldLight;
    LightingSpriteRenderer2D playerLight;
    static bool inCave;

    void Start()
    {
        playerLight = Player.instance.transform.Find("PlayerLight").GetComponent<LightingSpriteRenderer2D>();
        worldLight = LightingManager2D.Get();

        if (!inCave && InCaveBounds())
        {
            AudioManager.instance.PlayMusicFadeBetween("1-Cave", 1);
            inCave = true;
        }
        else if (inCave && !InCaveBounds())
        {
            AudioManager.instance.PlayMusicFadeBetween("1-1", 1);
            inCave = false;
        }
    }

    bool InCaveBounds()
    {
        float x = Player.instance.rb.position.x;
        float y = Player.instance.rb.position.y;
        // Inside means right of the entrance and below-left of at least one exit corner.
        return x > entrance.x && ((x < exit1.x && y < exit1.y) || (x < exit2.x && y < exit2.y));
    }

    void LerpColor(float x)
    {
        // Full darkness comes four units from the nearest edge. For example, 2 units in gives 0.5,
        // so both colours are mid gray. Color.Lerp clamps anything past 1.
        float darkness = x * 0.25f;
        Lighting2DSettings.Get().profile.commonSettings.darknessColor = Color.Lerp(Color.white, Color.black, darkness);
        playerLight.color = Color.Lerp(Color.black, Color.white, darkness);

        if (!playerLight.gameObject.activeSelf)
        {
            playerLight.gameObject.SetActive(true);
        }

        if (!inCave)
        {
            if (darkness >= 1)
            {
                inCave = true;
                AudioManager.instance.PlayMusicFadeBetween("1-Cave", 1);
            }
        }
    }

    void Update()
    {
        if (Player.instance)
        {
            float x = Player.instance.rb.position.x;
            float y = Player.instance.rb.position.y;


            if (InCaveBounds())
            {
                float first = x - entrance.x;
                float second = exit1.x - x;
                float third = exit2.x - x;
                float lerpVal;

                // The entrance distance wins when it is the smallest. Otherwise exit1 is used when
                // y lies between the two exit heights, and exit2 in every other case.
                if (first < second && first < third)
                    lerpVal = first;
                else if (y < exit1.y && y > exit2.y)
                    lerpVal = second;
                else
                    lerpVal = third;


                LerpColor(lerpVal);
            }
            else
            {
                // Gating on the light's state makes this reset run once on leaving rather than
                // every frame.
                if (playerLight.gameObject.activeInHierarchy == true)
                {
                    inCave = false;
                    Lighting2DSettings.Get().profile.commonSettings.darknessColor = Color.white;
                    playerLight.gameObject.SetActive(false);
                    AudioManager.instance.PlayMusicFadeBetween("1-1", 1);
                }
            }
        }
    }
}
