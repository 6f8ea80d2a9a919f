using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// This is the script for the leafly minigame found in Pistachio's town. The timer rises out of the ground once you interact with the minigame to start it.
// Once the timer is done or the player had not killed all the leaflys, the timer goes back into the ground.

public class LeaflyMinigame : MonoBehaviour
{
    [SerializeField] private GameObject coin;
    [SerializeField] private Text timerText;
    [SerializeField] private Image timerIcon;
    [SerializeField] private GameObject timerFrame, leaflyFrame;
    [SerializeField] private List<GameObject> leafliesToKill = new List<GameObject>();
    [SerializeField] private Sprite[] timerSprites;
    [SerializeField] private Text counter;
    [SerializeField] private GameObject goodJobText;
    [SerializeField] private GameObject arrow;
    [SerializeField] private GameObject door;

    private int leafliesKilled;
    private bool minigameActivated, timerAnimating;
    private static bool wonMinigame;
    private float startTime, currentTimerState, timerAnimationFinishedTime;
    private RectTransform timerRectTransform;
    private Text leaflyUIText;
    private Door returnDoor;
    private Vector3 offScreenPos;
    private float timerY;
    private List<GameObject> leaflyClones = new List<GameObject>();
    private List<GameObject> arrows = new List<GameObject>();

    // Starting time for the timer.
    private float time = 12f;

    // Once leafly is initialized, set up all variables and objects.
    private IEnumerator Setup()
    {
        // Get timer UI graphics.
        timerRectTransform = timerFrame.GetComponent<RectTransform>();
        // Position off screen.
        timerY = timerRectTransform.anchoredPosition.y;
        offScreenPos = timerRectTransform.anchoredPosition - new Vector2(0f, 80f);
        timerRectTransform.anchoredPosition = offScreenPos;

        // Wait until instances are loaded.
        yield return new WaitUntil(() => CollectibleManager.instance != null);
        returnDoor = door.GetComponentInParent<Door>();

        // Reset if won.
        if (wonMinigame)
        {
            GetComponentInParent<MinigameButton>().SetButton();
            door.SetActive(true);
            returnDoor.enabled = false;
            Destroy(returnDoor.gameObject.GetComponent<CircleCollider2D>());
            counter.gameObject.SetActive(false);
            goodJobText.SetActive(true);
            arrow.SetActive(false);

            if (!CollectibleManager.instance.savedCoins.Contains(CollectibleManager.instance.crescent2))
                CollectibleManager.instance.crescent2.GetComponent<ChallengeCoin>().ResetCoin();

            yield break;
        }
        
        // Set up variables.
        startTime = time;
        leaflyUIText = leaflyFrame.GetComponentInChildren<Text>();
        timerFrame.gameObject.SetActive(false);
        CollectibleManager.instance.crescent2.GetComponent<ChallengeCoin>().Hide();

        // Create arrow on top of leaflys and create a clone of leaflys at original spot.
        foreach (GameObject leafly in leafliesToKill)
        {
            GameObject newArrow = Instantiate(arrow, leafly.transform);
            newArrow.name = "KillArrow";
            newArrow.transform.localPosition = Vector3.zero + Vector3.up * 1.25f;
            arrows.Add(newArrow);
            GameObject leaflyClone = Instantiate(leafly, leafly.transform.parent);
            leaflyClone.SetActive(false);
            leaflyClones.Add(leaflyClone);
        }

        // Turn off arrows and arrow.
        foreach (GameObject arrow in arrows)
            arrow.SetActive(false);
        arrow.SetActive(false);
    }

    // Start setup.
    private void Start()
    {
        StartCoroutine(Setup());
    }

    // Handle pausing and count down the timer.
    private void Update()
    {
        if (Player.instance.dead || Time.timeScale == 0f || DialogueManager.instance.dialogueInUse)
        {
            AudioManager.instance.StopSound(SoundEffects.UI, "TimerTickFast");
            AudioManager.instance.StopSound(SoundEffects.UI, "TimerTick");
            
            if (Time.timeScale > 0f && !DialogueManager.instance.dialogueInUse)
                minigameActivated = false;
        }

        if (minigameActivated && !wonMinigame && !Player.instance.dead && Time.timeScale > 0f && !DialogueManager.instance.dialogueInUse)
        {
            // Add bobbing motion to timer
            if (!timerAnimating)
            {
                float y = timerY + Mathf.Sin((Time.time - timerAnimationFinishedTime) * 10f) * 4f;
                timerRectTransform.anchoredPosition = new Vector3(timerRectTransform.anchoredPosition.x, y);
            }

            // Time countdown
            time -= Time.deltaTime;
            if (time > 0)
            {
                SetTimer();
            }
            else
            {
                // Lost minigame
                AudioManager.instance.PlaySound(SoundEffects.UI, "TimerWhistle");
                AudioManager.instance.StopSound(SoundEffects.UI, "TimerTick");
                AudioManager.instance.StopSound(SoundEffects.UI, "TimerTickFast");
                ResetMinigame();
                return;
            }

            if (time < 1.5f)
            {
                AudioManager.instance.PlaySound(SoundEffects.UI, "TimerTickFast", true);
                AudioManager.instance.StopSound(SoundEffects.UI, "TimerTick");
            }
            else
                AudioManager.instance.PlaySound(SoundEffects.UI, "TimerTick", true);
        }
    }

    // Sets timer for leafly minigame.
    private void SetTimer()
    {
        timerText.text = Mathf.Ceil(time).ToString();

        // Update clock state
        int state = (int)Mathf.Ceil((1 - time / startTime) * (timerSprites.Length - 2)) - 1;
        if (state != currentTimerState)
        {
            timerIcon.sprite = timerSprites[state];
            currentTimerState = state;
        }
    }

    // Starts the minigame.
    public void ActivateMinigame()
    {
        if (!minigameActivated)
        {
            // Timer up
            StartCoroutine(TimerOn());

            // Set number of leaflies flying all around.
            counter.text = "0/6";
            foreach (GameObject leafly in leafliesToKill)
            {
                if (leafly.gameObject)
                    leafly.SetActive(false);
            }

            // Activate the clones as the new leaflies to kill.
            leafliesToKill.Clear();
            foreach (GameObject leaflyClone in leaflyClones)
            {
                leaflyClone.SetActive(true);
                leaflyClone.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(5);
                leafliesToKill.Add(leaflyClone);
            }
            leaflyClones.Clear();

            // Create new leaflyClones and deactivate new ones added
            foreach (GameObject leafly in leafliesToKill)
            {
                GameObject leaflyClone = Instantiate(leafly, leafly.transform.parent);
                leaflyClone.SetActive(false);
                leaflyClones.Add(leaflyClone);
            }

            minigameActivated = true;
        }
    }

    // Adds to counter when leafly dies.
    public void AddToCounter()
    {
        if (minigameActivated)
        {
            leafliesKilled++;
            counter.text = leafliesKilled + "/6";
            leaflyUIText.text = counter.text;

            // Win game once the number of leafliesKilled is the amount of leaflies flying around.
            if (leafliesKilled == leafliesToKill.Count)
                WinMinigame();
        }
    }

    // Timer comes up (with sound) from ground.
    private IEnumerator TimerOn()
    {
        // Start ticking sound
        AudioManager.instance.PlaySound(SoundEffects.UI, "TimerTick");

        // Pop up.
        leaflyUIText.text = counter.text;
        timerAnimating = true;
        timerFrame.SetActive(true);
        timerRectTransform.DOAnchorPosY(timerY, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        timerAnimating = false;
        timerAnimationFinishedTime = Time.time;
    }

    // Timer goes down (no sound).
    private IEnumerator TimerOff()
    {
        // Stop the ticking sounds.
        AudioManager.instance.StopSound(SoundEffects.UI, "TimerTick");
        AudioManager.instance.StopSound(SoundEffects.UI, "TimerTickFast");
        timerAnimating = true;

        // Stop timer icon and sink down.
        timerIcon.sprite = timerSprites[timerSprites.Length - 1];
        timerRectTransform.DOAnchorPosY(offScreenPos.y, 0.5f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(0.5f);
        if (!minigameActivated)
        {
            // Off.
            leaflyUIText.text = counter.text;
            timerFrame.SetActive(false);
            timerAnimating = false;
        }
    }

    // Win the minigame!
    private void WinMinigame()
    {
        if (!wonMinigame)
        {
            wonMinigame = true;
            minigameActivated = false;
            door.SetActive(true);
            returnDoor.enabled = false;
            Destroy(returnDoor.gameObject.GetComponent<CircleCollider2D>());
            counter.gameObject.SetActive(false);
            goodJobText.SetActive(true);
            CollectibleManager.instance.crescent2.GetComponent<ChallengeCoin>().AnimateAppear();
            StartCoroutine(TimerOff());
        }
    }

    // Lost leafly minigame! So disappointed.
    public void ResetMinigame()
    {
        if (!wonMinigame && minigameActivated)
        {
            minigameActivated = false;
            leafliesKilled = 0;
            time = startTime;
            timerText.text = "0";
            
            // Start lowering timer.
            timerRectTransform.DOAnchorPosY(timerY, 0.5f).SetEase(Ease.InBack);
            StartCoroutine(TimerOff());

            // Set button back to being activatable.
            GetComponentInParent<MinigameButton>().ResetButton();

            foreach (GameObject leafly in leafliesToKill)
            {
                if (leafly.gameObject)
                    leafly.transform.GetChild(leafly.transform.childCount - 1).gameObject.SetActive(false);
            }
        }
    }
}
