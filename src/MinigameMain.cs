/*
 * Runs a timed challenge. ActivateMinigame starts the timer and a ChildMinigame, AddToCounter
 * counts progress toward objectiveTarget, and reaching the target calls WinMinigame, which reveals
 * the challenge coin, disables the return doors and hides the timer. Update counts the time down
 * while the player is alive, the game is unpaused and no dialogue is open, and when it reaches
 * zero it calls ResetMinigame so the challenge can be started again. The static wonMinigame flag
 * is cleared only by ResetMinigames, which Start registers with CleanUpLevel, and while it is set
 * Setup shows the finished state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MEC;
using System.Collections.Generic;

public class MinigameMain : MonoBehaviour
{
    /// <summary>
    /// Because this flag is static, a single win marks every MinigameMain as won.
    /// </summary>
    public static bool wonMinigame;

    [SerializeField] private bool setupBeforeButtonClick = true;
    public int objectiveTarget;
    [SerializeField] private ChildMinigame childMinigame;
    [SerializeField] private float time = 12f;
    [SerializeField] private Text timerText;
    [SerializeField] private Image timerIcon;
    [SerializeField] private Image objectiveIcon;
    [SerializeField] private GameObject timerFrame;
    [SerializeField] private GameObject iconFrame;
    [SerializeField] private GameObject door;
    [SerializeField] private GameObject goodJobText;
    [SerializeField] private Sprite[] timerSprites;
    [SerializeField] private Sprite spriteIcon;
    [SerializeField] private Text levelCounter;
    private int objectiveCollected;
    private float currentTimerState;
    private float startTime;
    [HideInInspector]
    public bool minigameActivated;
    private bool timerAnimating;
    private RectTransform timerRectTransform;
    private Text UICounter;
    private float timerAnimationFinishedTime;
    public string coinName;
    private float timerY;
    private Door returnDoor;
    private ChallengeCoin coin;

    private Canvas canvas;

    private Vector2 offScreenPos;

    public virtual void Start()
    {
        UICounter = iconFrame.GetComponentInChildren<Text>();
        timerRectTransform = timerFrame.GetComponent<RectTransform>();
        timerY = timerRectTransform.anchoredPosition.y;
        // The timer starts 80 units below its layout position and slides up to timerY when it is
        // turned on.
        offScreenPos = timerRectTransform.anchoredPosition - new Vector2(0, 80);
        timerRectTransform.anchoredPosition = offScreenPos;

        startTime = time;
        objectiveIcon.sprite = spriteIcon;

        // A target with two or more digits shifts the timer 30 units left.
        if (objectiveTarget.ToString().Length > 1)
        {
            timerRectTransform.anchoredPosition -= Vector2.right * 30;
        }

        if (CameraController.instance && CameraController.instance.cam != null)
        {
            canvas = GetComponentInChildren<Canvas>();

            if (canvas)
            {
                canvas.worldCamera = CameraController.instance.cam;
            }
        }

        //Setup
        Timing.RunCoroutine(Setup().CancelWith(gameObject));

        CleanUpLevel.AppendAction(ResetMinigames);
    }

    public ChallengeCoin GetCoin()
    {
        //Set up the coin that appears when the minigame is beaten
        if (coinName == "ChallengeCrescent1")
        {
            return CollectibleManager.instance.crescent1.GetComponent<ChallengeCoin>();
        }

        if (coinName == "ChallengeCrescent2")
        {
            return CollectibleManager.instance.crescent2.GetComponent<ChallengeCoin>();
        }

        return CollectibleManager.instance.coin.GetComponent<ChallengeCoin>();
    }

    private IEnumerator<float> Setup()
    {
        // Waits one frame at a time until CollectibleManager exists, because GetCoin reads from
        // it.
        while(CollectibleManager.instance == null)
        {
            yield return Timing.WaitForOneFrame;
        }

        coin = GetCoin();

        Door connectedDoor = null;

        if (door)
        {
            returnDoor = door.GetComponentInParent<Door>();
            connectedDoor = returnDoor.connectedDoor.GetComponent<Door>();
        }

        //Defaults for when you've already beaten the minigame
        if (wonMinigame)
        {
            if (door)
            {
                door.SetActive(true);

                returnDoor.enabled = false;
                Destroy(returnDoor.gameObject.GetComponent<CircleCollider2D>());

                if(connectedDoor != null)
                {
                    connectedDoor.enabled = false;
                    Destroy(connectedDoor.gameObject.GetComponent<CircleCollider2D>());
                }
            }

            if (levelCounter) levelCounter.gameObject.SetActive(false);
            if (goodJobText != null) goodJobText.SetActive(true);
            // ResetCoin is called only when the coin's object is not in the manager's savedCoins
            // list.
            if (!CollectibleManager.instance.savedCoins.Contains(coin.gameObject))
            {
                coin.ResetCoin();
            }

            yield break;
        }

        if (levelCounter)
        {
            levelCounter.text = "0/" + objectiveTarget;
        }

        timerFrame.gameObject.SetActive(false);
        coin.Hide();

        // setupBeforeButtonClick decides whether the child sets up here or in ActivateMinigame
        // just before it starts.
        if (setupBeforeButtonClick)
        {
            childMinigame.SetupMinigame();
        }
    }

    public virtual void ActivateMinigame()
    {
        // The guard stops a repeated activation from restarting the timer or zeroing the counter
        // while a run is in progress.
        if (!minigameActivated)
        {
            TimerOn();
            objectiveCollected = 0;

            if(!setupBeforeButtonClick)
            {
                childMinigame.SetupMinigame();
            }
            childMinigame.ActivateMinigame();

            if (levelCounter) levelCounter.text = "0/" + objectiveTarget;

            minigameActivated = true;
        }
    }

    void SetTimer()
    {
        timerText.text = Mathf.Ceil(time).ToString();
        // Maps the remaining time onto sprite indices 0 to Length-3. For example, with 10 sprites
        // and startTime 12, a time of 6 gives ceil(0.5 * 8) - 1 = 3. TimerOff uses the last
        // sprite. Update subtracts deltaTime before calling this, so time is below startTime and
        // the index does not go under 0.
        int timerState = Mathf.CeilToInt((1 - (time / startTime)) * (timerSprites.Length - 2)) - 1;
        if (timerState != currentTimerState)
        {
            timerIcon.sprite = timerSprites[timerState];
            currentTimerState = timerState;
        }
    }

    void TimerOn()
    {
        AudioManager.instance.PlaySound(SoundEffects.UI, "TimerTick");

        UICounter.text = "0/" + objectiveTarget;
        timerAnimating = true;

        timerFrame.SetActive(true);

        // OutBack overshoots, so the bob in Update waits for this completion, which also records
        // the time the sine bob is measured from.
        timerRectTransform.DOAnchorPosY(timerY, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            timerAnimating = false;
            timerAnimationFinishedTime = Time.time;
        });
    }

    void TimerOff()
    {
        AudioManager.instance.StopSound(SoundEffects.UI, "TimerTick");
        AudioManager.instance.StopSound(SoundEffects.UI, "TimerTickFast");

        timerAnimating = true;
        timerIcon.sprite = timerSprites[timerSprites.Length-1];
        
        timerRectTransform.DOAnchorPosY(offScreenPos.y, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // If the minigame was started again during the slide-out, the frame stays visible and
            // timerAnimating stays true until the new TimerOn tween completes.
            if (!minigameActivated)
            {
                timerFrame.SetActive(false);
                timerAnimating = false;
            }
        });
    }

    public void AddToCounter(int amount = 1)
    {
        if (minigameActivated)
        {
            // An amount of 0 counts as 1, and the total is clamped to objectiveTarget. For
            // example, 4 + 3 with a target of 5 shows 5/5 and wins.
            if (amount == 0) amount = 1;

            objectiveCollected += amount;

            if (objectiveCollected > objectiveTarget)
            {
                objectiveCollected = objectiveTarget;
            }

            UICounter.text = objectiveCollected + "/" + objectiveTarget;
            if (levelCounter) levelCounter.text = UICounter.text;

            if (objectiveCollected >= objectiveTarget)
            {
                WinMinigame();
            }
        }
    }

    public virtual void WinMinigame()
    {
        if (!wonMinigame)
        {
            wonMinigame = true;
            minigameActivated = false;

            if (door)
            {
                door.SetActive(true);
                returnDoor.enabled = false;
                Destroy(returnDoor.gameObject.GetComponent<CircleCollider2D>());

                Door connectedDoor = returnDoor.connectedDoor.GetComponent<Door>();
                if(connectedDoor != null)
                {
                    connectedDoor.enabled = false;
                    Destroy(connectedDoor.gameObject.GetComponent<CircleCollider2D>());
                }
            }

            TimerOff();

            if (levelCounter) levelCounter.gameObject.SetActive(false);
            if (goodJobText != null) goodJobText.SetActive(true);

            //Sound effect
            AudioManager.instance.PlaySound(SoundEffects.Collectibles, "CoinAppear");

            coin.AnimateAppear();

            childMinigame.OnWinMinigame();
        }
    }

    public virtual void ResetMinigame()
    {
        if (!wonMinigame && minigameActivated)
        {
            childMinigame.ResetMinigame();

            minigameActivated = false;
            // Restores the full duration so the next ActivateMinigame counts down from the start
            // again.
            time = startTime;
            timerText.text = "0";
            TimerOff();

            if(MinigameButton.instance) MinigameButton.instance.ResetButton();
        }
    }

    public static void ResetMinigames()
    {
        wonMinigame = false;
    }

    void Update()
    {
        // Sounds stop whenever the player is dead, the game is paused or dialogue is open. Only
        // death, with the game unpaused and no dialogue open, deactivates the minigame, so pause
        // and dialogue leave it active and counting resumes afterwards.
        if (Player.instance.dead || Time.timeScale == 0 || DialogueManager.instance.dialogueInUse)
        {
            AudioManager.instance.StopSound(SoundEffects.UI, "TimerTickFast");
            AudioManager.instance.StopSound(SoundEffects.UI, "TimerTick");

            if (Time.timeScale > 0 && !DialogueManager.instance.dialogueInUse)
            {
                minigameActivated = false;
            }
        }

        if (minigameActivated && !wonMinigame && !Player.instance.dead && Time.timeScale > 0 && !DialogueManager.instance.dialogueInUse)
        {
            if (!timerAnimating)
            {
                // Bobs the timer up and down by 4 units around timerY at 10 radians per second,
                // measured from when the slide-in finished.
                float y = timerY + Mathf.Sin((Time.time - timerAnimationFinishedTime) * 10) * 4;
                timerRectTransform.anchoredPosition = new Vector3(timerRectTransform.anchoredPosition.x, y);
            }
            
            time -= Time.deltaTime;

            if (time > 0)
            {
                SetTimer();
            }
            else
            {
                AudioManager.instance.PlaySound(SoundEffects.UI, "TimerWhistle");
                AudioManager.instance.StopSound(SoundEffects.UI, "TimerTick");
                AudioManager.instance.StopSound(SoundEffects.UI, "TimerTickFast");
                // ResetMinigame needs minigameActivated to still be true, which it is here. The
                // return skips the tick sounds below.
                ResetMinigame();
                return;
            }

            // Below 1.5 seconds the fast tick loops in place of the normal tick.
            if(time < 1.5f)
            {
                AudioManager.instance.PlaySound(SoundEffects.UI, "TimerTickFast", true);
                AudioManager.instance.StopSound(SoundEffects.UI, "TimerTick");
            }
            else
            {
                AudioManager.instance.PlaySound(SoundEffects.UI, "TimerTick", true);
            }
        }
    }
}
