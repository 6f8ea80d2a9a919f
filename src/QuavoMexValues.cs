/*
 * Defines the player progress data and static functions that load, save and delete it as JSON, one
 * file per numbered slot in the persistent data folder. LoadSaveFile picks the slot, starts the
 * play-time clock and fills the shared playerValues; when the slot has no file it makes new data
 * and writes it at once. SavePlayerValues adds the time since the last load or save to playTime,
 * then writes to the slot loaded most recently, which is slot 0 before any load. LevelCompleted
 * merges a finished level's results into the stored stats and saves them. GetSaveFileData reads a
 * slot without making it current.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

[System.Serializable]
public class PlayerValues {
    public int gems;
    public int deaths;
    public float playTime;
    /// <summary>
    /// Both lists start empty instead of null, so new data can be added to them at once.
    /// </summary>
    public List<string> hatsPurchased = new List<string>();
    public List<PlayerLevelStats> playerLevelStats = new List<PlayerLevelStats>();
}

[System.Serializable]
public class PlayerLevelStats {
    public string levelName;
    public float bestTime;
    public int bestGemScore;
    public int highScore;
    public bool completed;
    public List<string> challengeCoins = new List<string>();

    /// <summary>
    /// Stats made through this constructor always start with completed set to true.
    /// </summary>
    public PlayerLevelStats(string levelName, int bestGemScore, float bestTime, int highScore) {
        this.levelName = levelName;
        this.bestGemScore = bestGemScore;
        this.bestTime = bestTime;
        this.highScore = highScore;
        this.completed = true;
    }
}

public class PlayerData : MonoBehaviour {

    static string key = "/DEMO3DATA";

    public static PlayerValues playerValues;

    static int currentSaveFile = 0;
    public static bool initLoad;
    static float timeLoadedFile;

    static string GetPath(int fileNum) {
        // Slot 2, for example, gives persistentDataPath, then the key, then 2, then ".txt".
        return Application.persistentDataPath + key + fileNum + ".txt";
    }

    public static PlayerValues GetSaveFileData(int fileNum) {

        string path = GetPath(fileNum);
        if (File.Exists(path)) {
            // Read the json from the file into a string
            using (StreamReader sr = File.OpenText(path)) {
                string dataAsJson = sr.ReadToEnd();

                // Pass the json to JsonUtility, and tell it to create a PlayerValues object from it
                return JsonUtility.FromJson<PlayerValues>(dataAsJson);
            }
        }

        // No file
        else {
            // Null tells callers the slot is empty, unlike a slot with a saved file.
            return null;
        }
    }

    public static void LoadSaveFile(int fileNum) {
        currentSaveFile = fileNum;

        // realtimeSinceStartup keeps running when timeScale is zero, so paused time counts toward
        // play time.
        timeLoadedFile = Time.realtimeSinceStartup;

        string path = GetPath(fileNum);
        if (File.Exists(path)) {
            // Read the json from the file into a string
            using (StreamReader sr = File.OpenText(path)) {
                string dataAsJson = sr.ReadToEnd();

                // Pass the json to JsonUtility, and tell it to create a PlayerValues object from it
                playerValues = JsonUtility.FromJson<PlayerValues>(dataAsJson);
            }

            print("Loaded player data at " + path);
        }

        // No file
        else {
            playerValues = new PlayerValues();
            // These sprint options go to PlayerPrefs, which every slot shares, not to the slot's
            // file.
            PlayerPrefs.SetInt("AutoSprint", 1);
            PlayerPrefs.SetInt("DoubleTapSprint", 0);

            print("Creating new player data at " + path);

            initLoad = true;

            // Writing at once puts the new slot on disk after its first load.
            SavePlayerValues();
        }
    }

    public static bool DeleteSaveFile(int fileNum) {

        string path = GetPath(fileNum);
        if (File.Exists(path)) {
            try {
                File.Delete(path);
                return true;
            }
            catch (System.Exception e) {
                Debug.LogException(e);
                return false;
            }
        }
        else {
            Debug.LogWarning("Could not find save file #" + fileNum + ".");
            return false;
        }
    }

    public static void SavePlayerValues() {
        // Loaded at 100 s and saved at 160 s adds 60 s; moving the mark to now stops the next save
        // from counting those seconds again.
        playerValues.playTime += Time.realtimeSinceStartup - timeLoadedFile;
        timeLoadedFile = Time.realtimeSinceStartup;

        string dataAsJson = JsonUtility.ToJson(playerValues, true);

        string path = GetPath(currentSaveFile);

        print("Saving player data to " + path);

        // CreateText replaces any file already at the path.
        using (StreamWriter sw = File.CreateText(path)) {
            sw.Write(dataAsJson);
        }
    }

    /// <summary>
    /// Adds name only when it is absent, so the list holds no duplicates.
    /// </summary>
    static void AddData(List<string> data, string name) {
        if (!data.Contains(name)) {
            data.Add(name);
        }
    }

    public static void LevelCompleted(PlayerLevelStats newLevelStats, string[] savedCoins) {
        // Gems from CollectibleManager are added on every completion, even when the new score is
        // lower than the stored one.
        playerValues.gems += CollectibleManager.instance.GetTotalSavedGems();
        PlayerLevelStats curLevelStats = GetLevelStats(newLevelStats.levelName);
        if (curLevelStats == null) {
            playerValues.playerLevelStats.Add(newLevelStats);
            curLevelStats = newLevelStats;
        }
        else {
            // A lower time wins, while gem score and high score keep the larger value: an old time
            // of 50 and a new one of 45 keeps 45.
            if (newLevelStats.bestTime < curLevelStats.bestTime) {
                curLevelStats.bestTime = newLevelStats.bestTime;
            }
            if (newLevelStats.bestGemScore > curLevelStats.bestGemScore) {
                curLevelStats.bestGemScore = newLevelStats.bestGemScore;
            }
            if (newLevelStats.highScore > curLevelStats.highScore) {
                curLevelStats.highScore = newLevelStats.highScore;
            }
        }

        // Coins are merged without duplicates, so a replay never removes coins collected earlier.
        for (int i = 0; i < savedCoins.Length; i++) {
            if (!curLevelStats.challengeCoins.Contains(savedCoins[i])) {
                curLevelStats.challengeCoins.Add(savedCoins[i]);
            }
        }

        SavePlayerValues();
    }

    public static PlayerLevelStats GetLevelStats(string levelName) {
        // Returns null before any save is loaded, as well as when no stats match the name.
        if (playerValues != null && playerValues.playerLevelStats != null) {
            return playerValues.playerLevelStats.Find(
                delegate (PlayerLevelStats levelStats) {
                    return levelStats.levelName == levelName;
                }
            );
        }

        else {
            return null;
        }
    }
}
