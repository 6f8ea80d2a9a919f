/*
 * Loads six on/off settings from PlayerPrefs at Start and shows each one by activating or hiding
 * its checkmark object. Each public toggle method flips one flag, updates its checkmark, passes
 * the value to a live singleton and saves it back as 1 or 0, then plays a UI sound.
 * PlayerPrefs.GetInt returns 0 for a missing key, so every setting starts off until it is first
 * toggled. The two HUD toggles pass their value on only when LevelHUD.instance exists; the input
 * toggles use their singleton with no check.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class GeneralToggles : MonoBehaviour
{
    [SerializeField] private GameObject checkmarkAutoSprint;
    [SerializeField] private GameObject checkmarkDoubleTap;
    [SerializeField] private GameObject checkmarkLockWheelUI;
    [SerializeField] private GameObject checkmarkHideAbilityIcons;
    [SerializeField] private GameObject checkmarkGamepad;
    [SerializeField] private GameObject checkmarkVineStab;

    private bool autoSprint, doubleTap, lockCharacterWheelUI, hideAbilityIcons, gamepadEnabled, vineStabDown;

    private void Start()
    {
        // Any stored value other than 1, including a missing key, reads as false.
        autoSprint = PlayerPrefs.GetInt("AutoSprint") == 1;
        doubleTap = PlayerPrefs.GetInt("DoubleTapSprint") == 1;
        lockCharacterWheelUI = PlayerPrefs.GetInt("LockCharacterWheel") == 1;
        hideAbilityIcons = PlayerPrefs.GetInt("HideAbilityIcons") == 1;
        gamepadEnabled = PlayerPrefs.GetInt("GamepadEnabled") == 1;
        vineStabDown = PlayerPrefs.GetInt("VineStabDown") == 1;

        // The checkmarks must match the loaded flags here, because each toggle only inverts the
        // flag and never re-reads the stored pref.
        checkmarkDoubleTap.SetActive(doubleTap);
        checkmarkAutoSprint.SetActive(autoSprint);
        checkmarkLockWheelUI.SetActive(lockCharacterWheelUI);
        checkmarkHideAbilityIcons.SetActive(hideAbilityIcons);
        checkmarkGamepad.SetActive(gamepadEnabled);
        checkmarkVineStab.SetActive(vineStabDown);
    }

    private void ToggleSFX()
    {
        AudioManager.instance.PlaySound(SoundEffects.UI, "Toggle");
    }

    public void ToggleGamepad()
    {
        gamepadEnabled = !gamepadEnabled;
        checkmarkGamepad.SetActive(gamepadEnabled);
        // Sets the live input singleton right away so the change applies at once; the PlayerPrefs
        // write is what Start reads next time.
        InputControl.instance.gamepadEnabled = gamepadEnabled;
        PlayerPrefs.SetInt("GamepadEnabled", gamepadEnabled ? 1 : 0);
        ToggleSFX();
    }

    public void ToggleVineStab()
    {
        vineStabDown = !vineStabDown;
        checkmarkVineStab.SetActive(vineStabDown);
        InputControl.instance.vineStabDown = vineStabDown;
        PlayerPrefs.SetInt("VineStabDown", vineStabDown ? 1 : 0);
        ToggleSFX();
    }

    public void ToggleAutoSprint()
    {
        autoSprint = !autoSprint;
        checkmarkAutoSprint.SetActive(autoSprint);
        PlayerInput.instance.autoSprint = autoSprint;
        PlayerPrefs.SetInt("AutoSprint", autoSprint ? 1 : 0);
        ToggleSFX();
    }
    public void ToggleDoubleTap()
    {
        doubleTap = !doubleTap;
        checkmarkDoubleTap.SetActive(doubleTap);
        PlayerInput.instance.doubleTapToSprint = doubleTap;
        PlayerPrefs.SetInt("DoubleTapSprint", doubleTap ? 1 : 0);
        ToggleSFX();
    }

    public void ToggleCharacterWheelLock()
    {
        lockCharacterWheelUI = !lockCharacterWheelUI;
        checkmarkLockWheelUI.SetActive(lockCharacterWheelUI);
        // When there is no LevelHUD instance, only the checkmark and the saved pref change.
        if (LevelHUD.instance)
        {
            LevelHUD.instance.lockCharacterWheel = lockCharacterWheelUI;
        }
        PlayerPrefs.SetInt("LockCharacterWheel", lockCharacterWheelUI ? 1 : 0);
        ToggleSFX();
    }
    public void ToggleAbilityIcons()
    {
        hideAbilityIcons = !hideAbilityIcons;
        checkmarkHideAbilityIcons.SetActive(hideAbilityIcons);
        if (LevelHUD.instance)
        {
            LevelHUD.instance.hideAbilityUI = hideAbilityIcons;
        }
        PlayerPrefs.SetInt("HideAbilityIcons", hideAbilityIcons ? 1 : 0);
        ToggleSFX();
    }
}
