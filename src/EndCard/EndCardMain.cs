/*
 * Turns the level result that LevelCompleted stores in statics before this scene loads into a
 * score and a grade in Start, which also saves the result through PlayerData.
 * LevelCompleteAnimation then calls ShowScores, whose coroutine moves the camera between the
 * cameraMoveTo points and has each FlipperController count up coins, gems, timer and score before
 * the grade is stamped on. currentFlipper, camZoomSequence, gradeAnimSequence and boardSequence
 * mark which stage is running, so Update can skip only that stage. Once animComplete is set, any
 * key leaves for the world map.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using MEC;

namespace EndCard
{
    public class EndCardMain : MonoBehaviour
    {
        [SerializeField] private FlipperController coinController;
        [SerializeField] private FlipperController gemController;
        [SerializeField] private FlipperController timerController;
        [SerializeField] private FlipperController scoreController;
        [SerializeField] private Transform[] cameraMoveTo;
        [SerializeField] private Transform characterIcons;
        [SerializeField] private Transform backgroundTiles;
        [SerializeField] private Transform grade;
        [SerializeField] private Transform gradeDust;
        [SerializeField] private SpriteRenderer doodleSprite;
        [SerializeField] private Sprite[] doodleSprites;
        [SerializeField] private Sprite[] gradeSprites;
        private LevelGrade playerGrade;
        private FlipperController currentFlipper;
        public Camera cam;
        [HideInInspector] public Sequence boardSequence;
        private Sequence camZoomSequence;
        private Sequence gradeAnimSequence;

        /// <summary>
        /// Thresholds are listed from lowest to highest, and GetLevelGrade's overwrite loop depends
        /// on that order.
        /// </summary>
        private static Dictionary<int, LevelGrade> requiredScores = new Dictionary<int, LevelGrade>() {
            {250, LevelGrade.F}, {500, LevelGrade.D}, {1000, LevelGrade.C}, {1400, LevelGrade.B}, {1800, LevelGrade.A}, {2000, LevelGrade.S}, {2500, LevelGrade.SPlus}
        };

        private SpriteRenderer gradeSprite;

        private static int gemsCollected;
        private static int gemsInLevel;
        private static int coinsCollected;
        private static int character;
        private static string[] savedCoins;
        private static float time;
        private static string levelName;

        private const float gemWeightRate = 1.5f;
        private const float gemScoreMultiplier = 1000f;
        private static int timerValue;
        private const float camMoveTime = 1.0f;
        private int score;
        private float waitTime;
        private bool animComplete;
        private bool loadingNextScene;

        /// <summary>
        /// Keeps the grade of the last key visited that the score strictly exceeds, and F when it
        /// exceeds none: 1500 passes 250, 500, 1000 and 1400 but not 1800, so it gets B, while
        /// exactly 250 stays F.
        /// </summary>
        public static LevelGrade GetLevelGrade(float score)
        {
            LevelGrade grade = LevelGrade.F;
            foreach (int scoreKey in requiredScores.Keys)
            {
                if (score > scoreKey) grade = requiredScores[scoreKey];
            }
            return grade;
        }

        /// <summary>
        /// Must run before the end card scene starts, because Start reads these statics. savedCoins
        /// keeps the caller's array reference, and ExitEndCard later clears that array.
        /// </summary>
        public static void LevelCompleted(int _gemsCollected, int _gemsInLevel, int _coinsCollected, float _time, string _levelName, int _character, string[] _savedCoins)
        {
            gemsCollected = _gemsCollected;
            gemsInLevel = _gemsInLevel;
            coinsCollected = _coinsCollected;
            time = _time;
            levelName = _levelName;
            character = _character;
            savedCoins = _savedCoins;
        }

        private void Start()
        {
            // Array.Find yields a default struct when no level matches, so an empty levelName
            // means an unknown level, and Start stops before scoring or saving anything.
            LevelScoreData lvlDataStruct = GetComponent<LevelScoreDatabase>().GetLevelScoreStruct(levelName);
            if (string.IsNullOrEmpty(lvlDataStruct.levelName))
            {
                Debug.LogError("No level data found for level: " + levelName + "!");
                return;
            }

            CalculateScore(lvlDataStruct);
            PlayerData.LevelCompleted(new PlayerLevelStats(levelName, gemsCollected, time, score), savedCoins);

            doodleSprite.sprite = doodleSprites[Random.Range(0, doodleSprites.Length)];
            // Children of backgroundTiles, and later of characterIcons, are picked by character
            // index, so each needs at least character + 1 children.
            backgroundTiles.GetChild(character).gameObject.SetActive(true);

            gradeSprite = grade.GetComponent<SpriteRenderer>();
            // One camera move plus half a flip at flipperSpeed. With a speed of 5 this is 1 + 0.2
            // × 0.5 = 1.1 seconds.
            waitTime = camMoveTime + (1f / NumberFlipper.flipperSpeed * 0.5f);

            playerGrade = GetLevelGrade(score);
            print("Player scored " + score + " points, getting them the grade " + playerGrade + ".");

            // gradeSprites is indexed by the enum's integer value, so its order must match
            // LevelGrade. Alpha 0 hides the grade until GradeAnimation fades it in.
            gradeSprite.sprite = gradeSprites[(int)playerGrade];
            gradeSprite.color = new Color(1f, 1f, 1f, 0f);
        }

        /// <summary>
        /// Example with all weights 1: averageTime 110 and time 100 give 1100, 3 of 4 gems give
        /// 0.75 × 1500 = 1125, and 3 coins give 450. The total of 2675 is clamped to 0–9999 and
        /// rates SPlus.
        /// </summary>
        private void CalculateScore(LevelScoreData lvlDataStruct)
        {
            int scoreByTime = CalculateTimerScore(lvlDataStruct);
            int scoreByGems = CalculateGemScore(lvlDataStruct);
            timerValue = GetTimeAsNumber();
            int scoreByCoins = CalculateCoinScore(lvlDataStruct);

            score = Mathf.Clamp(scoreByGems + scoreByCoins + scoreByTime, 0, 9999);
        }

        public void ShowScores()
        {
            // CancelWith ties the coroutine to this GameObject, so it stops when the object is
            // destroyed or deactivated.
            Timing.RunCoroutine(_ShowScores().CancelWith(gameObject));
        }

        private Sequence GradeAnimation()
        {
            // Clearing currentFlipper makes Update's skip input fall through to gradeAnimSequence.
            currentFlipper = null;
            gradeDust.position = gradeSprite.transform.position;
            gradeSprite.transform.localScale = Vector3.one * 1.5f;
            gradeSprite.transform.rotation = Quaternion.Euler(0, 0, -25);

            // The fade, the shrink from 1.5 and the turn back from -25 degrees run together for
            // 0.5 s with InBack, so the grade lands like a stamp. The sound and dust fire when the
            // scale tween ends, then camera and grade shake for 0.4 s.
            Sequence sequence = DOTween.Sequence();
            sequence.Join(gradeSprite.DOColor(Color.white, 0.5f));
            sequence.Join(gradeSprite.transform.DOScale(1f, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
                AudioManager.instance.PlaySound(SoundEffects.UI, "Stamp_EndCard", false, 0f);
                gradeDust.gameObject.SetActive(true);
            }));
            sequence.Join(gradeSprite.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.InBack));
            sequence.Append(cam.transform.DOShakePosition(0.4f, 0.3f));
            sequence.Join(gradeSprite.transform.DOShakePosition(0.4f, 0.15f));
            sequence.Append(gradeSprite.transform.DOScale(1f, 0.5f));
            sequence.Play();
            return sequence;
        }

        /// <summary>
        /// Waits up to t seconds while a counter is set. Only a skip in Update clears
        /// currentFlipper, which ends the wait early and adds a 0.1 s pause. Otherwise the full t
        /// always elapses.
        /// </summary>
        private IEnumerator<float> WaitForAnimation(float t)
        {
            float timeWaited = 0f;

            while (currentFlipper && timeWaited < t)
            {
                timeWaited += Time.deltaTime;
                yield return float.NegativeInfinity;
            }

            if (currentFlipper == null && timeWaited < t)
                yield return Timing.WaitForSeconds(0.1f);
        }
        
        /// <summary>
        /// Ends after camMoveTime, or sooner once a skip nulls camZoomSequence, since a finished
        /// sequence does not clear the field.
        /// </summary>
        private IEnumerator<float> WaitForCamera()
        {
            float timeWaited = 0f;
            
            while (camZoomSequence != null && timeWaited < camMoveTime)
            {
                timeWaited += Time.deltaTime;
                yield return float.NegativeInfinity;
            }
        }

        /// <summary>
        /// Stages run strictly in order. Coins wait only 0.4 × waitTime, so the gem counter can
        /// start while the coins are still flipping.
        /// </summary>
        private IEnumerator<float> _ShowScores()
        {
            MoveCamera(0);
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitForCamera()));
            currentFlipper = coinController.DisplayNumber(coinsCollected);
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitForAnimation(waitTime * 0.4f)));
            currentFlipper = gemController.DisplayNumber(gemsCollected);
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitForAnimation(waitTime)));
            MoveCamera(1);
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitForCamera()));
            currentFlipper = timerController.DisplayNumber(timerValue);
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitForAnimation(waitTime)));
            MoveCamera(2);
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitForCamera()));
            currentFlipper = scoreController.DisplayNumber(score);
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitForAnimation(waitTime)));
            gradeAnimSequence = GradeAnimation();
            yield return Timing.WaitUntilDone(gradeAnimSequence.WaitForCompletion(true));
            // From here Update treats input as a request to leave rather than a skip.
            animComplete = true;
            // Pulls back to the origin and zooms out over 1.25 s. The icon appears 0.75 × waitTime
            // later, while the camera is still moving.
            cam.transform.DOMove(new Vector3(0, 0, -10f), 1.25f).SetEase(Ease.InOutSine).WaitForCompletion(true);
            cam.DOOrthoSize(10f, 1.25f).SetEase(Ease.InOutSine);
            yield return Timing.WaitForSeconds(waitTime * 0.75f);
            characterIcons.GetChild(character).gameObject.SetActive(true);
        }

        private void MoveCamera(int moveTo)
        {
            currentFlipper = null;
            camZoomSequence = DOTween.Sequence();
            camZoomSequence.Join(
                cam.transform.DOMove(CamPos(cameraMoveTo[moveTo].position), camMoveTime).SetEase(Ease.InOutBack, 1f)
                );
            // The first move only zooms in to 8 over one second. Later moves zoom out to 10 and
            // then back to 8, half a second each, with the delay starting the second tween when
            // the first ends. Either way every move lasts camMoveTime.
            if (moveTo == 0)
                camZoomSequence.Join(cam.DOOrthoSize(8f, 1f).SetEase(Ease.InOutSine));
            else
            {
                camZoomSequence.Join(cam.DOOrthoSize(10f, 0.5f).SetEase(Ease.InOutSine));
                camZoomSequence.Join(cam.DOOrthoSize(8f, 0.5f).SetEase(Ease.InOutSine).SetDelay(0.5f));
            }
                
            camZoomSequence.Play();
        }

        private Vector3 CamPos(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, cam.transform.position.z);
        }

        /// <summary>
        /// Keeps only the digit characters of the formatted timestamp and reads them as one
        /// integer. A string such as 01:23.45 becomes 12345, with the leading zero dropped.
        /// </summary>
        private static int GetTimeAsNumber()
        {
            string timer = Utility.FormatFloatAsTimestamp(time);
            string timerInNumbers = "";

            for (int i = 0; i < timer.Length; i++)
            {
                int digit;
                if (int.TryParse(timer.Substring(i, 1), out digit))
                    timerInNumbers += digit;
            }

            return System.Convert.ToInt32(timerInNumbers);
        }

        /// <summary>
        /// The gem ratio times 1500, plus 200 when every gem was collected, all times gemWeight: 4
        /// of 4 gems give 1700.
        /// </summary>
        private int CalculateGemScore(LevelScoreData lvlDataStruct)
        {
            // A level without gems counts as all of them collected, as the bonus below does.
            float score = (gemsInLevel > 0 ? (float)gemsCollected / gemsInLevel : 1f) * gemScoreMultiplier * gemWeightRate;
            if (gemsCollected >= gemsInLevel) score += 200;
            score *= lvlDataStruct.gemWeight;

            return Mathf.RoundToInt(score);
        }

        private int CalculateTimerScore(LevelScoreData lvlDataStruct)
        {
            // Beating averageTime scores above 1000 × timeWeight, and slower runs score less. The
            // float time keeps the division fractional, so 110 / 220 gives 500.
            return Mathf.RoundToInt((lvlDataStruct.averageTime / time) * gemScoreMultiplier * lvlDataStruct.timeWeight);
        }

        private int CalculateCoinScore(LevelScoreData lvlDataStruct)
        {
            return Mathf.RoundToInt(coinsCollected * 150f * lvlDataStruct.coinWeight);
        }
        
        private void ExitEndCard()
        {
            // Stops repeated key presses from starting the transition more than once.
            if (!loadingNextScene)
            {
                loadingNextScene = true;

                System.Array.Clear(savedCoins, 0, savedCoins.Length);

                // Level 1-2 on its first completion keeps its music playing, and every other exit
                // fades the music out.
                if (levelName == "1-2" && GoalBalloon.levelCompletedFirst)
                {
                    print("1-2 completed for the first time.");
                }
                else
                {
                    AudioManager.instance.StopMusicFadeOut();
                }

                Transitions.TransitionEffect blackout = Transitions.DoTransition().SetStyle(TransitionStyle.Circle, TransitionStyle.Fade);
                blackout.SetScene("WorldMap").SetDuration(1f, 0.5f);
            }
        }

        private bool UserInputSkipCheck()
        {
            return Input.GetKeyDown(KeyCode.Return) || PlayerInput.instance.CheckJumpInput(true) || PlayerInput.instance.CheckInteractInput(false);
        }
        
        private bool UserNextScene()
        {
            return Input.anyKeyDown || Input.GetMouseButton(0);
        }

        private void Update()
        {
            if (animComplete && UserNextScene())
            {
                ExitEndCard();
            }
            else if (!animComplete && UserInputSkipCheck())
            {
                // One press skips only the first running stage, checked in this order: counter,
                // camera move, grade stamp, board drop.
                if (currentFlipper)
                {
                    if (currentFlipper.DisplayNumberSkip())
                        currentFlipper = null;
                }
                else if (camZoomSequence != null)
                {
                    // The camera sequence is sped up rather than killed, so it still reaches its
                    // target. Nulling the field ends WaitForCamera at once.
                    camZoomSequence.timeScale = 5f;
                    camZoomSequence = null;
                }
                else if (gradeAnimSequence != null)
                {
                    // Kill(true) completes the tween first, leaving it in its end state.
                    gradeAnimSequence.Kill(true);
                    gradeAnimSequence = null;
                }
                else if (boardSequence != null)
                {
                    boardSequence.Kill(true);
                    boardSequence = null;
                }
            }
        }
    }
}
