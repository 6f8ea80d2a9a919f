/*
 * Handles the credits-screen buttons. Four of them open external web pages through
 * Application.OpenURL, and ExitGame runs a transition to the NewTitle scene with 0.5-second
 * timings on both sides.
 */
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditsButton : MonoBehaviour {
    public void YouTubeButton() {
        Application.OpenURL("https://video.example/channel/studio-channel/featured");
    }

    public void TwitterButton() {
        Application.OpenURL("https://social.example/studio-account");
    }

    public void DiscordButton() {
        Application.OpenURL("https://chat.example/studio-invite");
    }

    public void ExitGame() {
        Transitions.DoTransition().SetScene("NewTitle").SetDuration(0.5f, 0.5f);
    }

    public void Kickstarter() {
        Application.OpenURL("https://crowdfunding.example/projects/studio-project");
    }
}
