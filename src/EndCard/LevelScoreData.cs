/*
 * Per-level scoring inputs: EndCardMain divides averageTime by the player's time and multiplies
 * the time, gem and coin scores by their weights, which default to 1. rankScores holds grade
 * thresholds.
 */
using System.Collections.Generic;

namespace EndCard
{
    public struct LevelScoreData
    {
        public string levelName;
        public int averageTime;
        public int timeWeight, gemWeight, coinWeight;
        public Dictionary<int, LevelGrade> rankScores;

        public LevelScoreData(string levelName, int averageTime, Dictionary<int, LevelGrade> rankScores = null, int timeWeight = 1, int gemWeight = 1, int coinWeight = 1)
        {
            this.levelName = levelName;
            this.averageTime = averageTime;
            this.timeWeight = timeWeight;
            this.gemWeight = gemWeight;
            this.coinWeight = coinWeight;
            this.rankScores = rankScores;
        }
    }
}
