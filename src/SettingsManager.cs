/*
 * Settings-menu handlers: one flips between full screen and windowed, the other applies the slider
 * to a mixer level in decibels and to the sound manager.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    private bool isFullScreen = true;

    public AudioMixer am;
    [SerializeField] private Slider slider;
    private float debug;


    public void FullScreenToggle()
    {

        // Flips the actual screen mode, so a windowed start goes full screen on the first call.
        isFullScreen = !Screen.fullScreen;
        Screen.fullScreen = isFullScreen;
    }

    public void AudioVolume()
    {

        float currentSonVolume = slider.value;

        if (am != null)
        {
            // Lerp clamps the slider to 0..1: 0 gives -80 dB, 1 gives 0 dB and 0.5 gives -40 dB,
            // linear in decibels.
            float volumeDB = Mathf.Lerp(-80f, 0f, currentSonVolume);
            am.SetFloat("masterVolume", volumeDB);
        }
        if (SoundManager.Instance != null)
        {
            // The sound manager gets the raw slider value, not the decibel value.
            SoundManager.Instance.SetMasterVolume(currentSonVolume);
        }

        Debug.Log($"Значение слайдера: {currentSonVolume}");
    }
}
