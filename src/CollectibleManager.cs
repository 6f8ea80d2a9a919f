/*
 * Tracks gems and challenge coins in one persistent manager, splitting each into
 * collected-since-save and saved lists. UpdateCollectibles moves current pickups into the saved
 * lists. ResetCollectibles reactivates unsaved gems, resets unsaved coins and destroys temporary
 * gems, so a reset undoes only progress made after the last save. Large gems are worth 15 and
 * doubleGems adds loose counts. Level cleanup runs a reset, then destroys the manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectibleManager : MonoBehaviour
{
    public static CollectibleManager instance;
    public GameObject gemTemplate;
    public List<GameObject> gemsCollected = new List<GameObject>();
    public List<GameObject> largeGemsCollected = new List<GameObject>();
    public List<GameObject> savedGems = new List<GameObject>();
    public List<GameObject> savedLargeGems = new List<GameObject>();
    public List<GameObject> tempGems = new List<GameObject>();
    public List<GameObject> coinsCollected = new List<GameObject>();
    public List<GameObject> savedCoins = new List<GameObject>();

    public int doubleGems;
    public int savedDoubleGems;

    [HideInInspector] public GameObject gemContainer;
    [HideInInspector] public GameObject coinContainer;
    public GameObject crescent1;
    public GameObject crescent2;
    public GameObject coin;
    [HideInInspector] public float gemTime;
    [HideInInspector] public int gemsInLevel;

    void Start()
    {
        if (instance == null)
        {
            gemsInLevel = 0;
            coinContainer = transform.Find("ChallengeCoins").gameObject;
            gemContainer = transform.Find("Gems").gameObject;

            foreach (Transform gem in gemContainer.transform)
            {
                // Only direct children of Gems count, and large gems are recognized by name and
                // worth 15; for example, 10 small and 2 large give 40.
                if (gem.name == "LargeGem") gemsInLevel += 15;
                else gemsInLevel += 1;
            }

            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        gemTime = Time.time;
        CleanUpLevel.AppendAction(CleanUp);
    }

    void Update()
    {
        // gemTime mirrors Time.time each frame.
        gemTime = Time.time;
    }

    public void ResetGems(List<GameObject> gemList)
    {
        for (int i = 0; i < gemList.Count; i++)
        {
            // Unity's overloaded null check skips gems that have already been destroyed.
            if (gemList[i] != null && gemList[i].gameObject != null)
            {
                gemList[i].SetActive(true);
            }
        }

        gemList.Clear();
    }

    public void ResetCollectibles()
    {
        // Temporary gems, such as those parented by GemMover, are destroyed rather than
        // reactivated.
        for (int i = 0; i < tempGems.Count; i++)
        {
            Destroy(tempGems[i]);
        }
        tempGems.Clear();

        ResetGems(gemsCollected);
        ResetGems(largeGemsCollected);
        doubleGems = 0;

        // Only coins collected since the last save are reset through their ChallengeCoin
        // component.
        foreach (GameObject coin in coinsCollected)
        {
            coin.GetComponent<ChallengeCoin>().ResetCoin();
        }
        coinsCollected.Clear();
    }

    private void CleanUp()
    {
        ResetCollectibles();
        Destroy(gameObject);
    }

    public int GetTotalGemsCollectedInLevel()
    {
        // For example, 3 small and 1 large current gems, 5 small saved gems and 2 doubles give
        // 3+15+5+2 = 25.
        return gemsCollected.Count + largeGemsCollected.Count * 15 + 
               savedGems.Count + savedLargeGems.Count * 15 + 
               doubleGems + savedDoubleGems;
    }

    public int GetTotalSavedGems()
    {
        int amountOfGems = 0;
        // This counts 1 per saved small gem and 15 per saved large gem, with no doubles included.
        for (int i = 0; i < savedGems.Count; i++) amountOfGems++;
        for (int i = 0; i < savedLargeGems.Count; i++) amountOfGems += 15;
        return amountOfGems;
    }

    public void SaveGems(List<GameObject> gemList, ref List<GameObject> saveToList)
    {
        for (int i = 0; i < gemList.Count; i++)
        {
            // Every entry is appended in order, and the source list is emptied afterwards.
            saveToList.Add(gemList[i]);
        }
        gemList.Clear();
    }

    public void UpdateCollectibles()
    {
        SaveGems(gemsCollected, ref savedGems);
        SaveGems(largeGemsCollected, ref savedLargeGems);
        // Doubles are moved into the saved count so that a later reset cannot remove them.
        savedDoubleGems += doubleGems;
        doubleGems = 0;

        foreach (GameObject coin in coinsCollected)
        {
            savedCoins.Add(coin);
        }
        coinsCollected.Clear();
    }
}
