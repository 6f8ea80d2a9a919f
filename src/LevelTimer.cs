/*
 * Counts level time in a static float. The count starts on the player's first horizontal move or
 * vertical motion while input is enabled, is shown through the Text each frame after that, and
 * other code stops or reads it through the static methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTimer : MonoBehaviour
{
    [SerializeField] Text timer;

    static bool timerStarted;
	static float time;

    void Start()
    {
        // Registered with CleanUpLevel so the static time is zeroed when the level is cleaned up.
        CleanUpLevel.AppendAction(ResetAndStopTimer);
    }

    public static float GetLevelTime(bool resetTimer)
    {
        // Clamped to 0–5999.99 seconds, just under 100 minutes; passing resetTimer also stops the
        // count.
        float value = Mathf.Clamp(time, 0f, 5999.99f);

        if (resetTimer)
        {
            timerStarted = false;
            time = 0f;
        }

        return value;
    }

    void ResetAndStopTimer()
    {
        timerStarted = false;
        time = 0f;
    }

    public static void StopTimer()
    {
        timerStarted = false;
    }

    void SetTimer()
	{
        if (!timerStarted && !PlayerInput.instance.inputDisabled)
        {
            if (Player.instance.moveDirection != 0f || Player.instance.velocity.y != 0f)
            {
                timerStarted = true;
            }
        }
        
		if (timerStarted)
		{
			timer.text = Utility.FormatFloatAsTimestamp(time);
		}
	}

	void Update()
	{
		// Don't count timer when game is paused.
		if (Time.timeScale == 0f) return;
		if (!PlayerInput.instance) return;
		if (!Player.instance) return;

        if (timerStarted)
        {
            time += Time.deltaTime;
        }

        SetTimer();
	}
}
