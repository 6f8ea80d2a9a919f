/*
 * Tracks collected gems in static lists shared across scenes, so a respawn can restore the gems
 * picked up since the last save. OnGemCollected records a pickup and SaveGems commits pickups.
 * OnRespawn reactivates and forgets every pickup not yet saved, and ResetGems wipes both lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class GemManager : MonoBehaviour
{
    public static List<GameObject> collectedGems = new List<GameObject>();
    public  static List<GameObject> savedGems = new List<GameObject>();

    public static void OnGemCollected(GameObject gem)
    {
        collectedGems.Add(gem);
    }

    public static void SaveGems()
    {
        for(int i = 0;i<collectedGems.Count;i++)
        {
            // The check skips gems already saved, so repeated saves add nothing twice.
            if(savedGems.Contains(collectedGems[i]) == false)
            savedGems.Add(collectedGems[i]);
        }
    }

    public static void OnRespawn()
    {
        for (int i = 0; i < collectedGems.Count; i++)
        {
            if (savedGems.Contains(collectedGems[i]) == false) 
            collectedGems[i].SetActive(true);
        }
        // Keeps only saved gems, so the gems just reactivated can be collected again.
        collectedGems.RemoveAll(gem => savedGems.Contains(gem) == false);
    }

    public static void ResetGems()
    {
        collectedGems.Clear();
        savedGems.Clear();
    }
}
