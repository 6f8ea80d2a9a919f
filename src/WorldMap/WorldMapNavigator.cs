using System.Collections.Generic;
using UnityEngine;
using static AudioManager;

namespace WorldMap {
    //The main operator for the map

    public class WorldMapNavigator : MonoBehaviour {
        [SerializeField]
        UIHandler UIHandler;

        [SerializeField] private GameObject pageFlipNext;
        [SerializeField] private GameObject pageFlipPrevious;
        /// <summary>
        /// Filled by PageGenerator in generation order, which defines page indices.
        /// </summary>
        [HideInInspector] public List<GameObject> pages;
        /// <summary>
        /// Read by PageFlipCardAnimator and UIHandler to know when a flip is in progress.
        /// </summary>
        [HideInInspector] public bool flipAnimPlaying = false;

        private PageFlipCardAnimator pageFlipAnimator;

        public int currentPage = 0;
        private int prevPage = 0;

        // Start is called before the first frame update
        void Start() {
            pageFlipAnimator = GetComponent<PageFlipCardAnimator>();
        }

        public void NextPage() {
            //Check if current Page is not the last page.
            if ((currentPage + 1) <= pages.Count - 1) {
                TurnPageEffect();
                pages[currentPage].SetActive(false);
                // Called before currentPage++ because the animator finds the neighbour page from
                // the old index.
                pageFlipAnimator.FlipPageAnimation(currentPage, 1);
                pageFlipNext.SetActive(true);
                currentPage++;
            }
        }

        public void PreviousPage() {
            //Check if current Page isn't the first page
            if ((currentPage - 1) >= 0) {
                TurnPageEffect();
                pages[currentPage].SetActive(false);
                pageFlipAnimator.FlipPageAnimation(currentPage, -1);
                pageFlipPrevious.SetActive(true);
                currentPage--;
            }
        }


        void TurnPageEffect() {
            flipAnimPlaying = true;
            Utility.PlayPageFlipSFX();
        }

        bool CheckNextPageInput() {
            return Input.GetKeyDown(PlayerInput.instance.keyboardControls.right) || Input.GetKeyDown(KeyCode.JoystickButton5);
        }

        bool CheckPreviousPageInput() {
            return Input.GetKeyDown(PlayerInput.instance.keyboardControls.left) || Input.GetKeyDown(KeyCode.JoystickButton4);
        }

        // Update is called once per frame
        void Update() {
            if (UIHandler.inputEnabled) {
                if (!flipAnimPlaying) {
                    if (CheckNextPageInput()) {
                        NextPage();
                    } else if (CheckPreviousPageInput()) {
                        PreviousPage();
                    }
                }
            }
        }

        /// <summary>
        /// Polls each frame during a flip. It finishes only once neither flip object is active in
        /// the hierarchy, then shows the page currentPage now points to.
        /// </summary>
        void LateUpdate() {
            //Bail if the flip anim isn't playing
            if (flipAnimPlaying) {
                if (!pageFlipPrevious.activeInHierarchy && !pageFlipNext.activeInHierarchy) {
                    pageFlipAnimator.CleanUp();
                    flipAnimPlaying = false;
                    pages[currentPage].SetActive(true);
                }
            }
        }


    }
}
