/*
 * Tracks which fairy bottles have dropped gems and caches each bottle's ground height, keyed by
 * names it gives its child transforms in order. A drop is first recorded in the temporary list and
 * moves into the saved list only when OnCheckpointReached runs, while DidBottleDropGems reads just
 * the saved list. ResetBottles is registered with CleanUpLevel in Awake and empties all three
 * static collections.
 */
using MEC;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FairyBottleManager : MonoBehaviour
{
    public static List<string> savedFairyBottlesDroppedGems = new List<string>();
    public static List<string> tempFairyBottlesDroppedGems = new List<string>();
    public static Dictionary<string, float> fairyBottleHeights = new Dictionary<string, float>();

    private void Awake()
    {
        NameBottles();
        CleanUpLevel.AppendAction(ResetBottles);
    }

    void OnTransformChildrenChanged()
    {
        NameBottles();
    }

    void NameBottles()
    {
        int i = 0;
        foreach (Transform bottle in transform)
        {
            // Names depend on child order, so adding, removing or reordering children changes
            // which bottle a stored name or cached height refers to.
            bottle.name = $"FairyBottle{i}";
            i++;
        }
    }

    public static float GetBottleHeight(Transform bottle, BoxCollider2D bottleTrigger)
    {
        //If you've never gotten the height of this bottle, do that now
        if (!fairyBottleHeights.ContainsKey(bottle.name))
        {
            // The bottle is moved onto the ground only on the first call for its name, and later
            // calls return the cached y without moving it.
            bottle.transform.PositionOnGround(bottleTrigger, 1, false, true);
            fairyBottleHeights.Add(bottle.name, bottle.position.y);
            return bottle.position.y;
        }

        else return fairyBottleHeights[bottle.name];
    }

    public static void OnBottleDroppedGems(string bottleName)
    {
        if (!DidBottleDropGems(bottleName))
        {
            tempFairyBottlesDroppedGems.Add(bottleName);
        }
    }

    public static bool DidBottleDropGems(string bottleName)
    {
        return savedFairyBottlesDroppedGems.Contains(bottleName);
    }

    public static void OnCheckpointReached()
    {
        foreach (string bottleName in tempFairyBottlesDroppedGems)
        {
            if (!savedFairyBottlesDroppedGems.Contains(bottleName))
            {
                savedFairyBottlesDroppedGems.Add(bottleName);
            }
        }

        tempFairyBottlesDroppedGems.Clear();
    }

    public static void ResetBottles()
    {
        savedFairyBottlesDroppedGems.Clear();
        tempFairyBottlesDroppedGems.Clear();
        fairyBottleHeights.Clear();
    }
}
