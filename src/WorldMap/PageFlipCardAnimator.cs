using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WorldMap {
    public class PageFlipCardAnimator : MonoBehaviour {

        [HideInInspector] public bool animating;
        [SerializeField] Transform tempCardLocationBelow;
        [SerializeField] Transform tempCardLocationAbove;

        [SerializeField] Image nextPageSprite;
        [SerializeField] Image previousPageSprite;

        [SerializeField] List<Sprite> previousPageAnimReferences;
        [SerializeField] List<Sprite> nextPageAnimReferences;

        /// <summary>
        /// Five keyframes per direction; entry i is used when the flip Image shows sprite i of the
        /// matching reference list, so that list's order must match these arrays.
        /// </summary>
        Vector2[] nextPageAnimationPositions = {
            new Vector2(247,-41.8f),
            new Vector2(227.1f,-31.2f),
            new Vector2(182,-30),
            new Vector2(133.5f,-41),
            new Vector2(80,-42)};
        Quaternion[] nextPageAnimationRotations = { Quaternion.Euler(0, 32.75f, 0.5f), Quaternion.Euler(0, 45.5f, 1), Quaternion.Euler(0, 80, 2), Quaternion.Euler(0, 79.14f, -1), Quaternion.Euler(0, 43, -1.5f) };

        Vector2[] previousPageAnimationPositions = {
            new Vector2(77,-40),
            new Vector2(96,-32f),
            new Vector2(147,-26),
            new Vector2(195.4f,-40),
            new Vector2(245,-41.8f)};
        Quaternion[] previousPageAnimationRotations = { Quaternion.Euler(0, -32.75f, -0.5f), Quaternion.Euler(0, -45.5f, -2), Quaternion.Euler(0, -80, -2), Quaternion.Euler(0, -79.14f, 1), Quaternion.Euler(0, -43, 1) };

        /// <summary>
        /// Fetched with GetComponent, so a WorldMapNavigator must sit on the same GameObject.
        /// </summary>
        WorldMapNavigator mapNavigatorMain;

        //Render objects for animation
        List<GameObject> renderBehindPage = new List<GameObject>();
        /// <summary>
        /// Clones from the page being flipped away, shown for reference sprite indices 0 to 2.
        /// </summary>
        List<RectTransform> renderOnPageFirst = new List<RectTransform>();
        /// <summary>
        /// Clones from the destination page, shown for reference sprite indices 3 and up.
        /// </summary>
        List<RectTransform> renderOnPageSecond = new List<RectTransform>();

        RectTransform topRect;
        RectTransform bottomRect;
        RectTransform topRectNext;
        RectTransform bottomRectNext;

        /// <summary>
        /// Vertical gap between the two cards of an above-list, measured once per flip and used to
        /// place the bottom card under the top one.
        /// </summary>
        float yDif = 0;

        bool playAnim;
        int flipDir;

        void Start() {
            mapNavigatorMain = GetComponent<WorldMapNavigator>();
        }

        GameObject InstantiateTempLevelCard(Transform page, int index, Transform parent) {

            //Safety, if the index is beyond the level count on the page it bails on trying to generate city card.
            if (page.transform.childCount - 1 < index) return null;

            Transform levelCardToRender = page.transform.GetChild(index);
            GameObject cardObj = Object.Instantiate(levelCardToRender.gameObject, parent);
            Destroy(cardObj.GetComponent<LevelCardComponent>());
            cardObj.transform.position = levelCardToRender.position;
            cardObj.transform.localScale = Vector3.one;
            return cardObj;
        }

        /// <summary>
        /// Missing cards are skipped, so the list can hold fewer than two entries. Later code
        /// guards every index with a Count check.
        /// </summary>
        void AddToList(Transform page, int index, Transform parent, ref List<GameObject> list) {
            GameObject cardObj = InstantiateTempLevelCard(page, index, parent);
            if (cardObj) list.Add(cardObj);
        }

        /// <summary>
        /// Stores the RectTransform because LateUpdate moves these clones through anchoredPosition.
        /// </summary>
        void AddToList(Transform page, int index, Transform parent, ref List<RectTransform> list) {
            GameObject cardObj = InstantiateTempLevelCard(page, index, parent);
            if (cardObj) list.Add(cardObj.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Must be called while currentPage still names the page being left, because the neighbour
        /// is found by currentPage plus or minus one. A dir other than 1 or -1 adds nothing.
        /// </summary>
        public void FlipPageAnimation(int currentPage, int dir) {

            Transform firstPage = mapNavigatorMain.pages[currentPage].transform;
            flipDir = dir;

            // For dir 1, cards 0 and 1 of the current page and cards 2 and 3 of the next page stay
            // still below the flip. Cards 2 and 3 of the current page and cards 0 and 1 of the
            // next page ride the page. Dir -1 mirrors this.
            switch (dir) {
                case -1:
                    Transform prevPage = mapNavigatorMain.pages[currentPage - 1].transform;

                    //Get all cards that needs to be behind the page flip anim
                    AddToList(firstPage, 2, tempCardLocationBelow, ref renderBehindPage);
                    AddToList(firstPage, 3, tempCardLocationBelow, ref renderBehindPage);
                    AddToList(prevPage, 0, tempCardLocationBelow, ref renderBehindPage);
                    AddToList(prevPage, 1, tempCardLocationBelow, ref renderBehindPage);


                    //Get all cards that needs to be above page flip anim (in two pages due to the flippadipip thing)
                    AddToList(firstPage, 0, tempCardLocationAbove, ref renderOnPageFirst);
                    AddToList(firstPage, 1, tempCardLocationAbove, ref renderOnPageFirst);
                    AddToList(prevPage, 2, tempCardLocationAbove, ref renderOnPageSecond);
                    AddToList(prevPage, 3, tempCardLocationAbove, ref renderOnPageSecond);

                    break;
                case 1:
                    Transform nextPage = mapNavigatorMain.pages[currentPage + 1].transform;

                    //Get all cards that needs to be behind the page flip anim
                    AddToList(firstPage, 0, tempCardLocationBelow, ref renderBehindPage);
                    AddToList(firstPage, 1, tempCardLocationBelow, ref renderBehindPage);
                    AddToList(nextPage, 2, tempCardLocationBelow, ref renderBehindPage);
                    AddToList(nextPage, 3, tempCardLocationBelow, ref renderBehindPage);


                    //Get all cards that needs to be above page flip anim (in two pages due to the flippadipip thing)
                    AddToList(firstPage, 2, tempCardLocationAbove, ref renderOnPageFirst);
                    AddToList(firstPage, 3, tempCardLocationAbove, ref renderOnPageFirst);
                    AddToList(nextPage, 0, tempCardLocationAbove, ref renderOnPageSecond);
                    AddToList(nextPage, 1, tempCardLocationAbove, ref renderOnPageSecond);


                    break;
                default:
                    break;
            }

            //Handles offset between flipanims.
            if (renderOnPageFirst.Count > 1) {
                yDif = renderOnPageFirst[0].anchoredPosition.y - renderOnPageFirst[1].anchoredPosition.y;
                return;
            }

            if (renderOnPageSecond.Count > 1) {
                yDif = renderOnPageSecond[0].anchoredPosition.y - renderOnPageSecond[1].anchoredPosition.y;
                return;
            }


            yDif = 0;


        }

        /// <summary>
        /// Calling it with empty lists does nothing, so a second call is harmless.
        /// </summary>
        public void CleanUp() {
            //Call when flip animation is done (Calls from WorldMapNavigator)
            //Destroys all dem references

            for (int i = 0; i < renderBehindPage.Count; i++) {
                Destroy(renderBehindPage[i]);
            }

            renderBehindPage.Clear();

            for (int i = 0; i < renderOnPageFirst.Count; i++) {
                Destroy(renderOnPageFirst[i].gameObject);
            }

            renderOnPageFirst.Clear();

            for (int i = 0; i < renderOnPageSecond.Count; i++) {
                Destroy(renderOnPageSecond[i].gameObject);
            }

            renderOnPageSecond.Clear();

        }

        /// <summary>
        /// Does nothing when the list is too short, which covers pages with fewer than four cards.
        /// </summary>
        void SetActiveIfExistsInList(ref List<RectTransform> cardList, int index, bool setActive) {
            if (cardList.Count > index) {
                cardList[index].gameObject.SetActive(setActive);
            }
        }

        void SetLevelCardPositionsAndRotations(
            List<Sprite> animReferences,
            Image pageImg,
            Vector2[] animPositions,
            Quaternion[] animRotations) {

            // A sprite not in the list leaves all clones where they were this frame.
            if (animReferences.Contains(pageImg.sprite)) {

                int index = animReferences.IndexOf(pageImg.sprite);
                Vector2 newPos = animPositions[index];
                Quaternion newRot = animRotations[index];

                RectTransform topRect = null;
                RectTransform bottomRect = null;

                /* CHECK WHICH TWO PAGES SHOULD BE DISPLAYED, AND SET THEIR VALUES */

                //First page
                if (index < 3) {

                    if (renderOnPageFirst.Count > 0) topRect = renderOnPageFirst[0];
                    if (renderOnPageFirst.Count > 1) bottomRect = renderOnPageFirst[1];

                    SetActiveIfExistsInList(ref renderOnPageFirst, 0, true);
                    SetActiveIfExistsInList(ref renderOnPageFirst, 1, true);
                    SetActiveIfExistsInList(ref renderOnPageSecond, 0, false);
                    SetActiveIfExistsInList(ref renderOnPageSecond, 1, false);
                } else {

                    if (renderOnPageSecond.Count > 0) topRect = renderOnPageSecond[0];
                    if (renderOnPageSecond.Count > 1) bottomRect = renderOnPageSecond[1];

                    SetActiveIfExistsInList(ref renderOnPageFirst, 0, false);
                    SetActiveIfExistsInList(ref renderOnPageFirst, 1, false);
                    SetActiveIfExistsInList(ref renderOnPageSecond, 0, true);
                    SetActiveIfExistsInList(ref renderOnPageSecond, 1, true);


                }

                //Set positions
                if (topRect != null) {
                    topRect.anchoredPosition = newPos;
                    topRect.rotation = newRot;
                }

                if (bottomRect != null) {
                    bottomRect.anchoredPosition = newPos - new Vector2(0, yDif);
                    bottomRect.rotation = newRot;
                }

            }

        }

        /// <summary>
        /// Runs in LateUpdate so it reads the flip Image's sprite after this frame's animation has
        /// changed it. It follows flipDir from the last FlipPageAnimation call.
        /// </summary>
        void LateUpdate() {
            if (mapNavigatorMain.flipAnimPlaying) {

                switch (flipDir) {
                    case -1:
                        SetLevelCardPositionsAndRotations(
                            previousPageAnimReferences,
                            previousPageSprite,
                            previousPageAnimationPositions,
                            previousPageAnimationRotations);

                        break;
                    case 1:
                        SetLevelCardPositionsAndRotations(
                            nextPageAnimReferences,
                            nextPageSprite,
                            nextPageAnimationPositions,
                            nextPageAnimationRotations);

                        break;
                    default:
                        break;
                }

            }
        }


    }

}
