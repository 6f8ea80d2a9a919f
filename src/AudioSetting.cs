/*
 * Drives one volume slider: on start it loads the saved value for the channel chosen by nSlider,
 * and on each frame the slider has moved it applies the new value to the listener or the
 * AudioManager, updates the percentage label and saves the value to PlayerPrefs.
 */
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class AudioSetting : MonoBehaviour
{
    [SerializeField] int nSlider;

    private Slider volumeSlider;
    private Text percentage;
    private string playerPrefKey;

    private float currentValue;

    void Start()
    {
        volumeSlider = GetComponentInChildren<Slider>();
        percentage = transform.Find("Percentage").GetComponent<Text>();

        // 0 is master, 1 music and 2 sound; Update uses the same mapping to decide where the value
        // goes.
        if (nSlider == 0)
        {
            GetData("Master volume");
        }
        else if (nSlider == 1)
        {
            GetData("Music volume");
        }
        else if (nSlider == 2)
        {
            GetData("Sound volume");
        }
    }

    void GetData(string key)
    {
        playerPrefKey = key;

        // With no saved key, currentValue stays 0, so if the slider starts elsewhere the first
        // Update applies and saves that starting value.
        if (PlayerPrefs.HasKey(key))
        {
            currentValue = PlayerPrefs.GetFloat(key);
            volumeSlider.value = currentValue;
            percentage.text = Mathf.Round(volumeSlider.value * 100f) + "%";
        }
    }

    void Update()
    {
        // Only execute the value change if it has changed, instead of every update frame.
        if (currentValue != volumeSlider.value)
        {
            if (nSlider == 0)
            {
                AudioListener.volume = volumeSlider.value;
            }
            else if (nSlider == 1)
            {
                AudioManager.instance.SetMusicVolumes(volumeSlider.value);
            }
            else if (nSlider == 2)
            {
                AudioManager.instance.SetSoundVolumes(volumeSlider.value);
            }

            percentage.text = Mathf.Round(volumeSlider.value * 100f) + "%";
            PlayerPrefs.SetFloat(playerPrefKey, volumeSlider.value);
            currentValue = volumeSlider.value;
        }
    }
}
