/*
 * Fills one map card from the player's saved stats and wires its button to
 * LevelCardManager.ClickLevel. levelCardData, levelCardManager and levelStats are public and must
 * be assigned before Start runs. The click listener is always added; the texts are filled only
 * when stats exist, and the badges only when a "Badges" child is also found.
 */
using System;
using EndCard;
using UnityEngine;
using UnityEngine.UI;

namespace WorldMap
{
    public class LevelCardComponent : MonoBehaviour
    {
        public LevelCard levelCardData;

        public LevelCardManager levelCardManager;
        public PlayerLevelStats levelStats;

        private Transform badges;

        private void SetBestTime()
        {
            Text bestTimeText = transform.Find("TimeScoreCard").Find("TimeText").GetComponent<Text>();
            bestTimeText.text = Utility.FormatFloatAsTimestamp(levelStats.bestTime);
        }

        private void SetBestScore()
        {
            Text bestGemScoreText = transform.Find("GemScoreCard").Find("ScoreText").GetComponent<Text>();
            // A gem score of 42 shows as "x 42".
            bestGemScoreText.text = "x " + levelStats.bestGemScore;
        }

        private void SetChallengeCoins()
        {
            Transform coinSlot = badges.Find("ChallengeCoinSlot");

            // A combined icon stands in when both crescents are owned; otherwise each one shows on
            // its own. The coin is independent of the crescents.
            if (levelStats.challengeCoins.Contains("ChallengeCrescent1") &&
                levelStats.challengeCoins.Contains("ChallengeCrescent2"))
            {
                coinSlot.Find("CrescentBoth").gameObject.SetActive(true);
            }
            else
            {
                coinSlot.Find("Crescent1").gameObject.SetActive(levelStats.challengeCoins.Contains("ChallengeCrescent1"));
                coinSlot.Find("Crescent2").gameObject.SetActive(levelStats.challengeCoins.Contains("ChallengeCrescent2"));
            }

            coinSlot.Find("Coin").gameObject.SetActive(levelStats.challengeCoins.Contains("ChallengeCoin"));
        }

        private void SetGrade()
        {
            LevelGrade grade = EndCardMain.GetLevelGrade(levelStats.highScore);
            // The grade from highScore names the matching template in rankContainer, so each
            // LevelGrade value needs a child of the same name there.
            GameObject rank = Instantiate(levelCardManager.rankContainer.Find(grade.ToString()).gameObject);
            rank.transform.SetParent(badges.Find("Rank"));
            // SetParent keeps the world pose by default, so the local position and scale are reset
            // to sit in the slot.
            rank.transform.localPosition = Vector2.zero;
            rank.transform.localScale = Vector3.one;
        }

        private void SetLevelCompletion()
        {
            badges.Find("LevelCompletion").GetChild(0).gameObject.SetActive(true);
        }

        private void Start()
        {
            // Added even when levelStats is null, so cards without stats can still be clicked.
            GetComponent<Button>().onClick.AddListener(() => { levelCardManager.ClickLevel(levelCardData); });

            if (levelStats != null)
            {
                SetBestTime();
                SetBestScore();

                badges = transform.Find("Badges");
                if (badges)
                {
                    SetLevelCompletion();
                    SetChallengeCoins();
                    SetGrade();
                }
            }
        }
    }
}
