/*
 * Starts a level when a map card is clicked. ClickLevel accepts only one click per manager,
 * because levelLoaded is never cleared here, and ignores clicks while a transition is playing. It
 * locks input and the pause menu, fades out the music and loads the card's levelName scene behind
 * a load screen.
 */
using UnityEngine;
using static Transitions;

namespace WorldMap
{
    public class LevelCardManager : MonoBehaviour
    {
        [HideInInspector] public UIHandler uiHandler;
        [SerializeField] private GameObject bookMain;
        public Transform rankContainer;

        private bool levelLoaded;
        private LevelCard levelCardData;

        private void Start()
        {
            uiHandler = GetComponent<UIHandler>();
        }

        public void ClickLevel(LevelCard _levelCardData)
        {
            // Blocks double clicks and clicks during the entry transition.
            if (!levelLoaded && !Transitions.TransitionPlaying)
            {
                levelLoaded = true;
                uiHandler.inputEnabled = false;

                levelCardData = _levelCardData;

                AudioManager.instance.PlaySound(SoundEffects.UI, "EnterLevel");
                AudioManager.instance.StopMusicFadeOut(null, 0.5f);
                
                // The loaded level reads this flag to play its intro animation.
                LevelIntroduction.doAnimationOnLoad = true;
                PauseMenu.instance.canOpen = false;

                Transitions.DoTransition()
                    .SetStyle(TransitionStyle.Pixelate, TransitionStyle.Fade)
                    .SetScene(levelCardData.levelName)
                    .SetDuration(0.5f, 0f)
                    .ShowLoadScreen();
            }
        }
    }
}
