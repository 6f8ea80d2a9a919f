/*
 * Plays the opening of the end card. "Level" drops from 10 units above and "Complete" rises from
 * 10 below, then the word "Level" bobs up and back while a shine sweeps across. After three
 * seconds the board drops in as the title container leaves, and when the board lands
 * EndCardMain.ShowScores begins the score count.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using MEC;

namespace EndCard
{
    public class LevelCompleteAnimation : MonoBehaviour
    {
        [SerializeField] private GameObject levelText;
        [SerializeField] private GameObject completeText;
        [SerializeField] private GameObject levelCompleteContainer;
        [SerializeField] private GameObject shine;
        [SerializeField] private GameObject board;

        private EndCardMain main;

        void Start()
        {
            main = GetComponent<EndCardMain>();
            Timing.RunCoroutine(DoAnimation());
        }

        private IEnumerator<float> DoAnimation()
        {
            // Start positions are captured before the texts are offset, so the tweens return each
            // text to where the scene placed it.
            Vector2 levelStart = levelText.transform.position;
            Vector2 completeStart = completeText.transform.position;

            // Hidden until it has been moved below its spot, so it never appears at rest first.
            completeText.SetActive(false);

            levelText.transform.localScale = new Vector3(0.6f, 0.8f, 1f);
            levelText.transform.position += (Vector3.up * 10f);
            yield return Timing.WaitForSeconds(0.25f);
            AudioManager.instance.PlayMusic("LevelCompleteFanfare");
            levelText.transform.DOMoveY(levelStart.y, 0.5f).SetEase(Ease.OutBack, 2f);
            levelText.transform.DOScale(1f, 0.25f).SetDelay(0.25f).SetEase(Ease.OutFlash);

            yield return Timing.WaitForSeconds(0.25f);

            completeText.transform.localScale = new Vector3(0.7f, 1f, 1f);
            completeText.transform.position -= (Vector3.up * 10f);
            completeText.SetActive(true);
            completeText.transform.DOMoveY(completeStart.y, 0.5f).SetEase(Ease.OutBack);
            completeText.transform.DOScale(1f, 0.25f).SetDelay(0.25f).SetEase(Ease.OutFlash);

            yield return Timing.WaitForSeconds(0.2f);

            levelText.transform.DOScale(new Vector3(0.9f, 1.1f, 1f), 0.1f);
            levelText.transform.DOMoveY(levelStart.y + 2f, 0.2f).SetEase(Ease.OutSine);
            yield return Timing.WaitForSeconds(0.15f);

            levelText.transform.DOScale(1f, 0.1f);
            levelText.transform.DOMoveY(levelStart.y, 0.2f).SetEase(Ease.InOutSine);
            shine.transform.DOMoveX(34f, 0.6f).SetEase(Ease.Linear);

            yield return Timing.WaitForSeconds(3f);
            
            Tween boardTween1 = board.transform.DOMove(Vector3.zero, 1f).SetEase(Ease.OutBounce);
            Tween boardTween2 = levelCompleteContainer.transform.DOMoveY(-20f, 0.5f).SetEase(Ease.InOutSine);
            
            Sequence boardSequence = DOTween.Sequence();
            boardSequence.Join(boardTween1);
            boardSequence.Join(boardTween2);

            // Handing the sequence to EndCardMain lets a skip press complete the board drop at
            // once.
            main.boardSequence = boardSequence;

            AudioManager.instance.PlayMusic("LevelCompleteLoop");

            // Waits on the board tween alone. The container tween lasts half as long, so it has
            // finished by then.
            yield return Timing.WaitUntilDone(boardTween1.WaitForCompletion(true));

            main.ShowScores();
        }
    }
}
