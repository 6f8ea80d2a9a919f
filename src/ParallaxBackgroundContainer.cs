/*
 * Turns on only the child whose name matches the chosen background and keeps that name in a static
 * field. The name outlives the scene, so Start applies it again to a new container. A cleanup
 * action clears both static fields.
 */
using UnityEngine;

public class ParallaxBackgroundContainer : MonoBehaviour
{
    public static ParallaxBackgroundContainer instance;
    public static string currentBG;

    void Awake()
    {
        instance = this;
    }
    

    // Start is called before the first frame update
    void Start()
    {
        if (currentBG != null && currentBG.Length > 0)
        {
            ChangeBackground(currentBG);
        }

        // Reset runs through CleanUpLevel, so the stored name and instance are cleared from there.
        CleanUpLevel.AppendAction(Reset);
    }

    public void ChangeBackground(string newBgName)
    {
        foreach (Transform child in transform)
        {
            // CompareTo returning 0 means the name matches.
            if(child.name.CompareTo(newBgName) == 0)
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
        currentBG = newBgName;
    }

    void Reset()
    {
        instance = null;
        currentBG = null;
    }
}
