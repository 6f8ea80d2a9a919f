/*
 * Stores the scoring entry of each level and finds one by name for EndCardMain. Start gives every
 * entry its grade thresholds, taken from levelScoreRequirements or, for a level not listed there,
 * from the 1-1 table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EndCard
{
    public class LevelScoreDatabase : MonoBehaviour
    {
        public Dictionary<string, Dictionary<int, LevelGrade>> levelScoreRequirements =
            new Dictionary<string, Dictionary<int, LevelGrade>>()
            {
                { "1-1", new Dictionary<int, LevelGrade>() { 
                        {250, LevelGrade.F}, {500, LevelGrade.D}, {1000, LevelGrade.C}, {1400, LevelGrade.B}, {1800, LevelGrade.A}, {2000, LevelGrade.S}, {2500, LevelGrade.SPlus}} }
            };

        /// <summary>
        /// Only averageTime differs per level, so every weight stays at its default of 1.
        /// </summary>
        private LevelScoreData[] levelScoreData =
        {
            new LevelScoreData("1-1", 110),
            new LevelScoreData("1-2", 210),
            new LevelScoreData("1-3", 160),
            new LevelScoreData("1-4", 240),
            new LevelScoreData("1-D", 100),
            new LevelScoreData("2-1", 170),
            new LevelScoreData("2-2", 200),
            new LevelScoreData("2-3", 300),
            new LevelScoreData("2-4", 400),
        };

        private Dictionary<int, LevelGrade> GetScoreData(string levelName)
        {
            if (levelScoreRequirements.ContainsKey(levelName))
            {
                return levelScoreRequirements[levelName];
            }
            else
            {
                return levelScoreRequirements["1-1"];
            }
        }

        private void Start()
        {
            for (int i = 0; i < levelScoreData.Length; i++)
            {
                // Indexing the struct array assigns into the stored element itself, so the
                // thresholds persist.
                levelScoreData[i].rankScores = GetScoreData(levelScoreData[i].levelName); // Assign all gradeRequirements.
            }
        }
        
        public LevelScoreData GetLevelScoreStruct(string levelName)
        {
            // Returns the first match. With no match it returns a default struct whose levelName
            // is null, which EndCardMain treats as an unknown level.
            return Array.Find(levelScoreData, levelData => levelData.levelName == levelName);
        }
    }
}
