/*
 * Runs the map's reveal after a level is beaten. One frame after Start, a coroutine reads
 * PageGenerator's static fields, stamps the completed card's flag and fades in its art. It then
 * sends the hand to trace a masked clone of the newly unlocked card. Input, the pause menu and the
 * cursor are locked when the reveal begins and are released only when ResetHand's return tween
 * completes. DrawUI starts the trace, DoWhileAnimating moves the hand each frame while LateUpdate
 * keeps the clone pinned over the original, and ResetHand ends it. PageGenerator.LevelDataReset
 * runs as soon as tracing has started, not when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Transitions;

namespace WorldMap
{
    public class DrawObject : MonoBehaviour
    {
        /// <summary>
        /// Seconds the hand spends tracing. The mask tweens run 0.2 s longer, so the reveal
        /// finishes just after the hand stops.
        /// </summary>
        float drawTime = 2f;
        /// <summary>
        /// Angular rate of the hand's sine wobble. At 25 one wobble takes about 2π/25 ≈ 0.25 s.
        /// </summary>
        float handMoveSpeed = 25f;
        [SerializeField] private GameObject pencilDust;

        [SerializeField] private RectTransform azuraHand;
        [SerializeField] private RectTransform mask;
        [SerializeField] private RectTransform guiMain;
        [SerializeField] private RectTransform testObject;    
        private UIHandler UIHandler;
        /// <summary>
        /// Child of azuraHand that follows the trace; ResetHand returns it to local zero and moves
        /// the outer hand to the arm position.
        /// </summary>
        private Transform azuraHandContainer;

        /// <summary>
        /// Set by DoWhileAnimating and read by LateUpdate while drawing is true.
        /// </summary>
        private Transform originalObject;
        private Transform cloneObject;

        private RectTransform bookMain;

        private bool drawing;
        private Vector2 handPos;
        /// <summary>
        /// Elapsed trace time in seconds; it starts at 0 and is only ever increased.
        /// </summary>
        private float t;

        private void Start()
        {
            UIHandler = GetComponent<UIHandler>();
            azuraHandContainer = azuraHand.Find("HandContainer");
            bookMain = transform.Find("BookMain").GetComponent<RectTransform>();

            // CancelWith stops the coroutine if this object is destroyed mid-reveal.
            Timing.RunCoroutine(DrawNewCard().CancelWith(gameObject));
        }

        private void PlayStampSound()
        {
            AudioManager.instance.PlaySound(SoundEffects.UI, "Stamp_WorldMap");
        }

        private IEnumerator<float> DrawNewCard()
        {
            // The PageGenerator fields are read one frame later, after the Start methods of the
            // scene's objects have run.
            yield return Timing.WaitForOneFrame;
            if (PageGenerator.drawLastCard)
            {
                // Stays disabled until OnDrawAnimationFinished; in the credits branch of ResetHand
                // it is never re-enabled, because the scene changes.
                UIHandler.inputEnabled = false;
                PauseMenu.instance.canOpen = false;

                // Set hand position.
                azuraHand.anchoredPosition = new Vector2(304, -179);
                
                Cursor.lockState = CursorLockMode.Locked;
                
                // Disable real level in the world map.
                if (PageGenerator.levelCardToDraw)
                {
                    // DrawUI hides the real card again, and DoWhileAnimating shows it once the
                    // trace ends.
                    PageGenerator.levelCardToDraw.gameObject.SetActive(false);
                }

                // Show stamps and level grade.
                RectTransform levelCardCompleted = PageGenerator.levelCardCompleted;
                Transform badges = levelCardCompleted.Find("Badges");
                Image flag = badges.Find("LevelCompletion").Find("Flag").GetComponent<Image>();
                // The flag starts invisible, three times its size and tilted −20°, so the stamp
                // tween can settle it back; a 40×40 flag starts at 120×120.
                flag.color = new Color(1, 1, 1, 0);
                RectTransform flagRect = flag.GetComponent<RectTransform>();
                Vector2 defaultFlagSize = flagRect.sizeDelta;
                flagRect.sizeDelta = defaultFlagSize * 3;
                flagRect.rotation = Quaternion.Euler(0, 0, -20);

                // Get other stamps.
                Image levelArt = null;
                if (levelCardCompleted)
                {
                    levelArt = levelCardCompleted.Find("LevelImage").GetComponent<Image>();
                    levelArt.color = new Color(1, 1, 1, 0);
                }

                Image grade = badges.Find("Rank").GetChild(0).GetComponent<Image>();
                grade.color = new Color(1, 1, 1, 0);

                // The stamp waits for the scene-entry transition to finish, so it is seen.
                while (Transitions.TransitionPlaying)
                    yield return Timing.WaitForOneFrame;

                // The three joined tweens run together from 0 s. Append places flagShake after the
                // longest of them (0.5 s), and the following Join starts bookShake alongside it,
                // so the sequence lasts 0.5 + 0.4 = 0.9 s.
                Sequence stamp = DOTween.Sequence();
                
                Tween flagColor = flag.DOColor(Color.white, 0.15f).SetEase(Ease.Linear);
                // The stamp sound plays when the elastic scale settles at 0.5 s, as the shakes
                // begin.
                Tween flagScale = flagRect.DOSizeDelta(defaultFlagSize, 0.5f).SetEase(Ease.OutElastic).OnComplete(PlayStampSound);
                Tween flagRot = flagRect.DORotate(Vector3.zero, 0.5f).SetEase(Ease.OutElastic);
                Tween flagShake = flagRect.DOShakeAnchorPos(0.4f, 1, 30, 90, false, true);

                Tween bookShake = bookMain.DOShakeAnchorPos(0.2f, 5, 20, 90, false, true);
                stamp.Join(flagColor);
                stamp.Join(flagScale);
                stamp.Join(flagRot);
                stamp.Append(flagShake);
                stamp.Join(bookShake);

                yield return Timing.WaitUntilDone(stamp.WaitForCompletion(true));
                
                if (levelArt != null)
                {
                    AudioManager.instance.PlaySound(SoundEffects.UI, "WorldMapChime");
                    float gradeAppearTime = 1f;
                    Tween levelColor = levelArt.DOColor(Color.white, 1f).SetEase(Ease.Linear);
                    // The grade fades alongside the art; only the art is awaited, and both take 1
                    // s.
                    Tween gradeColor = grade.DOColor(Color.white, gradeAppearTime).SetEase(Ease.Linear);
                    
                    yield return Timing.WaitUntilDone(levelColor.WaitForCompletion(true));
                }

                // Without a newly unlocked card, the hand just returns and the reveal ends.
                if (PageGenerator.levelCardToDraw)
                {
                    DrawUI(PageGenerator.levelCardToDraw);
                }
                else
                {
                    ResetHand();
                }
            }
            else
            {
                AudioManager.instance.PlayMusic("Map");
            }

            // DrawUI only starts tweens and returns, so this reset happens while the hand is still
            // moving.
            PageGenerator.LevelDataReset();
        }

        /// <summary>
        /// Reveals a copy of the card through a mask. The mask starts at zero size at the card's
        /// top-left corner and tweens toward the bottom-right corner while growing to twice the
        /// card's size, widening what shows of the clone.
        /// </summary>
        public void DrawUI(RectTransform objectToDraw)
        {
            mask.gameObject.SetActive(true);

            // Parenting the clone under the mask lets only the uncovered area show.
            GameObject clone = Instantiate(objectToDraw.gameObject, mask.transform);
            clone.SetActive(true);

            objectToDraw.gameObject.SetActive(false);

            RectTransform toDrawRect = clone.GetComponent<RectTransform>();
            // Copied explicitly because the clone now sits under a different parent.
            toDrawRect.sizeDelta = objectToDraw.sizeDelta;

            // The clone keeps the look of the set-up card but not its setup or click wiring.
            Destroy(clone.GetComponent<LevelCardComponent>());
            mask.sizeDelta = new Vector2(0, 0);

            // Get bottom right corner
            mask.transform.position = objectToDraw.transform.position;
            // The mask's anchoredPosition is used as a probe. From the card centre it is shifted
            // by (+w/2, −h/2) to read the bottom-right corner, re-centred, then shifted by (−w/2,
            // +h/2), which leaves the mask at the top-left corner. For a 200×100 card the offsets
            // are (100, −50) and (−100, 50).
            mask.anchoredPosition -= new Vector2(-objectToDraw.rect.width * 0.5f, objectToDraw.rect.height * 0.5f);
            Vector2 bottomRight = mask.transform.position;
            mask.transform.position = objectToDraw.transform.position;

            // Get top left corner
            mask.anchoredPosition += new Vector2(-objectToDraw.rect.width * 0.5f, objectToDraw.rect.height * 0.5f);
            Vector2 topLeft = mask.transform.position;

            // The hand flies to the start corner in 0.35 s, and only then does the trace begin.
            azuraHandContainer.transform.DOMove(topLeft, 0.35f).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                AudioManager.instance.PlaySoundFade(SoundEffects.UI, "WorldMapDrawCard", 0.4f, 0, false, false);

            // This seeds the un-wobbled path point that DoWhileAnimating steps toward the end
            // corner.
            handPos = topLeft;
                mask.transform.DOMove(bottomRight, drawTime + 0.2f).SetEase(Ease.Linear);
                mask.DOSizeDelta(objectToDraw.sizeDelta * 2, drawTime + 0.2f).SetEase(Ease.Linear);
                
                Timing.RunCoroutine(DoWhileAnimating(objectToDraw, toDrawRect, bottomRight).CancelWith(gameObject));
            });
        }

        /// <summary>
        /// Ends a reveal in one of two ways: after level "1-2" it moves to the Credits scene;
        /// otherwise the hand returns and the locks are released when that tween completes.
        /// </summary>
        private void ResetHand()
        {
            if (GoalBalloon.lastLevelCompleted == "1-2")
            {
                Cursor.lockState = CursorLockMode.None;

                DoTransition()
                    .SetScene("Credits")
                    .SetWaitTime(0.25f)
                    .SetDuration(0.5f);
            }
            else
            {
                // Both tweens take 0.5 s; OnComplete fires OnDrawAnimationFinished.
                azuraHandContainer.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutExpo).OnComplete(
                    OnDrawAnimationFinished);
                azuraHand.DOMove(UIHandler.GetArmPosition(), 0.5f).SetEase(Ease.OutExpo);
                AudioManager.instance.PlayMusic("Map");
            }
        }

        private IEnumerator<float> DoWhileAnimating(RectTransform original, RectTransform clone, Vector2 handEndPos)
        {
            // The step per frame is dist·dt/drawTime, so the hand covers the diagonal in drawTime.
            // With dist 300 and drawTime 2 it moves 150 units per second, 2.4 per frame at 60 fps.
            float dist = (azuraHandContainer.transform.position.ToVector2() - handEndPos).magnitude;
            cloneObject = clone;
            originalObject = original;

            drawing = true;

            while (t < drawTime)
            {
                // Hand movements
                float wave = Mathf.Sin(t * handMoveSpeed);
                // The wobble amplitude rises from 0 to 2.75 at t = 1 and falls back to 0 at t = 2,
                // since sin(π) = 0. The wobble is added equally on both axes, along a diagonal.
                float mag = 2.75f * Mathf.Sin((Mathf.PI / 2) * t);
                handPos =
                    Vector2.MoveTowards(handPos, handEndPos, (dist * Time.deltaTime * (1 / drawTime)) * 1);
                azuraHandContainer.transform.position = handPos + new Vector2(wave, wave) * mag;

                // Keep the clone on top of the original
                cloneObject.transform.position = originalObject.transform.position;
                cloneObject.transform.rotation = originalObject.transform.rotation;

                t += Time.deltaTime;

                // No dust is spawned in the first and last 0.1 s of the trace.
                if (t < drawTime - 0.1f && t > 0.1f)
                {
                    GameObject dust = Instantiate(pencilDust, guiMain);
                    dust.transform.position = azuraHandContainer.transform.position;
                    dust.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-180.0f, 180.0f));
                    float scale = UnityEngine.Random.Range(.95f, 1.15f);
                    dust.transform.localScale = new Vector3(scale, scale, 1);
                    dust.SetActive(true);
                }

                yield return Timing.WaitForOneFrame;
            }

            // LateUpdate stops copying before the clone is destroyed.
            drawing = false;
            ResetHand();

            Destroy(cloneObject.gameObject);
            mask.gameObject.SetActive(false);
            // Brings back the real card, with its own component and click handler.
            original.gameObject.SetActive(true);
        }

        /// <summary>
        /// Undoes the locks set when the reveal began.
        /// </summary>
        private void OnDrawAnimationFinished()
        {
            Cursor.lockState = CursorLockMode.None;
            UIHandler.inputEnabled = true;
            PauseMenu.instance.canOpen = true;
        }

        // Used to update drawing in case the hand needs to move
        private void LateUpdate()
        {
            // Runs after the Update-phase tweens and coroutines, so the clone matches the
            // original's final pose each frame.
            if (drawing)
            {
                cloneObject.transform.position = originalObject.transform.position;
                cloneObject.transform.rotation = originalObject.transform.rotation;
            }
        }
    }
}
