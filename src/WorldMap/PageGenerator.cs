/*
 * Builds the world map at startup from inspector data. Each world gets an empty RectTransform
 * under worldParent, and each of its pages is cloned from pageTemplate and filled with a card for
 * every level the player may see. Pages are added to the navigator's page list in world order,
 * which defines page numbering. A coroutine then hides every page but the first. Static fields
 * carry the last completed level across scene loads, so GenerateLevelCard can flag its card and
 * GeneratePage can pick a card to draw.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using static PlayerProgress;


namespace WorldMap {
    //        world
    //      /       \
    //    page      page
    //   /    \
    // card  card

    ///<summary>
    ///Generate pages with Level cards for every world set up in the inspector.
    ///</summary>
    public class PageGenerator : MonoBehaviour {

        [Header("Variables")]
        [SerializeField]
        LevelCardManager levelCardManager;
        [SerializeField]
        WorldMapNavigator worldMapNavigator;
        [SerializeField]
        GameObject levelCardTemplate;
        [SerializeField]
        RectTransform pageTemplate;
        [SerializeField]
        RectTransform worldParent;

        [Header("World map setup")]
        public WorldMapWorld[] worlds;

        /// <summary>
        /// The first page generated. DisablePages leaves only this page active.
        /// </summary>
        GameObject firstPage;
        /// <summary>
        /// The most recently generated card from any page. It is not reset between pages, so a page
        /// that generates no card reuses the previous page's last card.
        /// </summary>
        GameObject lastCard;
        /// <summary>
        /// Set by LevelCompleted before the map is built, and compared against card names during
        /// generation.
        /// </summary>
        static string completedLevel;
        public static RectTransform levelCardToDraw;
        public static RectTransform levelCardCompleted;
        public static bool drawLastCard = false;
        bool debugMode = false;


        void Start() {
            //Performance settings
            pageTemplate.gameObject.SetActive(false);
            debugMode = LoadPreloadScene.debugMode;

            //Generate the worlds
            for (int i = 0; i < worlds.Length; i++) {
                GameObject newWorld = new GameObject(worlds[i].worldName);
                newWorld.transform.SetParent(worldParent);
                RectTransform worldRect = newWorld.AddComponent<RectTransform>();
                worldRect.localScale = Vector3.one;
                worldRect.localPosition = Vector2.zero;


                foreach (WorldMapPage page in worlds[i].pages) {
                    GeneratePage(page, newWorld.transform);
                }
            }

            worldMapNavigator.currentPage = 0;
            Timing.RunCoroutine(DisablePages());
        }

        /// <summary>
        /// Waits one coroutine step, then deactivates pages. All pages therefore stay active until
        /// generation has finished and the coroutine resumes.
        /// </summary>
        IEnumerator<float> DisablePages() {

            yield return Timing.WaitForSeconds(Mathf.NegativeInfinity);

            for (int i = 0; i < worldMapNavigator.pages.Count; i++) {
                var page = worldMapNavigator.pages[i];
                page.SetActive(page == firstPage);
            }


        }

        /// <summary>
        /// Only records the level. The card itself is looked up the next time Start builds the
        /// pages.
        /// </summary>
        public static void LevelCompleted(string levelName) {
            completedLevel = levelName;
            drawLastCard = true;
        }

        public static void LevelDataReset() {
            completedLevel = null;
            drawLastCard = false;
            levelCardToDraw = null;
            levelCardCompleted = null;
        }

        private void GeneratePage(WorldMapPage pageData, Transform parent) {
            GameObject newPage = Object.Instantiate(pageTemplate.gameObject, parent);
            newPage.name = pageData.pageName;
            newPage.SetActive(false); //For performance, enabled when done generating the page.
            newPage.GetComponent<GridLayoutGroup>().enabled = true;

            int activeCards = 0;
            PlayerLevelStats lastCompletedLevelStats = null;

            //Destoy default levelcards.
            foreach (Transform child in newPage.transform)
                Destroy(child.gameObject);

            // Loops one extra time: the final pass generates nothing and only decides
            // levelCardToDraw. For example, four level cards give passes 0 to 3 for cards and pass
            // 4 for the check.
            for (int i = 0; i < (pageData.levelCards.Length + 1); i++) {

                if (i + 1 == pageData.levelCards.Length + 1) {
                    //Last card of page has to be filled with the next level if it's unlocked.
                    RectTransform newCard = lastCard.GetComponent<RectTransform>();

                    // Every page overwrites levelCardToDraw, so after Start it holds the value
                    // from the last page whose last card was not the completed card.
                    if (levelCardCompleted != newCard) {
                        levelCardToDraw = newCard;
                    }


                    continue;
                }

                LevelCard data = pageData.levelCards[i];
                // Returns the player's stats for the level, or null when there are none.
                PlayerLevelStats levelStats = PlayerData.GetLevelStats(data.levelName);

                // A card is generated if the level has stats, if the previous generated card on
                // this page had stats, in debug mode, or if it is level "1-1". For example, with A
                // having stats and B and C having none, A and B appear and C does not. The
                // previous-stats value resets per page, so a page's first card needs stats of its
                // own.
                if (levelStats != null || lastCompletedLevelStats != null || debugMode || (levelStats == null && data.levelName == "1-1")) {
                    GenerateLevelCard(data, levelStats, newPage.transform);
                    lastCompletedLevelStats = levelStats;
                    activeCards++;
                }
            }

            newPage.SetActive(true);
            worldMapNavigator.pages.Add(newPage);

            if (firstPage == null) {
                firstPage = newPage;
            }

            return;
        }

        /// <summary>
        /// Adds a LevelCardComponent at runtime and gives it the data, manager and stats it needs.
        /// </summary>
        private void GenerateLevelCard(LevelCard levelCardData, PlayerLevelStats levelStats, Transform parent) {
            GameObject newLevelCard = Object.Instantiate(levelCardTemplate, parent);
            newLevelCard.name = levelCardData.levelName;
            newLevelCard.transform.Find("LevelName").GetComponent<Text>().text = levelCardData.levelName;

            LevelCardComponent levelCardComponent = newLevelCard.AddComponent(typeof(LevelCardComponent)) as LevelCardComponent;
            levelCardComponent.levelCardData = levelCardData;
            levelCardComponent.levelCardManager = levelCardManager;
            levelCardComponent.levelStats = levelStats;

            //Add the image if previous level is complete
            if ((levelStats != null && levelCardData.levelArt) || debugMode) {
                Image img = newLevelCard.transform.Find("LevelImage").GetComponent<Image>();

                if (levelCardData.levelArt) {
                    img.sprite = levelCardData.levelArt;
                    img.gameObject.SetActive(true);
                }

            }

            // Compares names, so a completed level whose card is never generated leaves
            // levelCardCompleted unchanged.
            if (levelCardData.levelName == completedLevel) {
                levelCardCompleted = newLevelCard.GetComponent<RectTransform>();
            }

            lastCard = newLevelCard;
            return;
        }

    }
}
