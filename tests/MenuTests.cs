/*
 * Drives the menu scene through its buttons, volume slider and sound manager, checking what they
 * print and change, and that the sound manager outlives the load of the game while a second copy
 * is removed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : SceneTest
{
    [Fact]
    public void ExitQuitsAndPlayLoadsTheGameKeepingTheSoundManager()
    {
        Scenes.Menu();
        var sound = SoundManager.Instance;
        bool quit = false;
        Action onQuit = () => quit = true;
        // Application.quitting is static, so the handler is detached right after the press and the
        // closure does not stay subscribed.
        Application.quitting += onQuit;
        string log = Output(Find<MenuManager>().ExitPressed);
        Application.quitting -= onQuit;
        Assert.True(quit);
        Assert.Contains("Exit", log);

        Find<MenuManager>().PlayPressed();
        // LoadScene only takes effect at the end of a frame, so one frame must run before the
        // game's player exists.
        Run(1);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Player"));
        Assert.Empty(Object.FindObjectsByType<MenuManager>(FindObjectsSortMode.None));
        // The != here is the overloaded one, so it fails if the load destroyed the manager, not
        // just if the reference is missing.
        Assert.True(sound != null && SoundManager.Instance == sound);
    }

    [Fact]
    public void VolumeSliderSetsTheMixerInDecibelsAndTheMasterVolumeAndFullScreenFlips()
    {
        Scenes.Menu();
        var settings = Find<SettingsManager>();
        Find<Slider>().value = 0.5f;
        Assert.Contains("0.5", Output(settings.AudioVolume));
        settings.am.GetFloat("masterVolume", out float decibels);
        Assert.Equal(-40f, decibels);
        Assert.Equal(0.5f, SoundManager.Instance.masterVolume);

        settings.FullScreenToggle();
        Assert.False(Screen.fullScreen);
        settings.FullScreenToggle();
        Assert.True(Screen.fullScreen);
    }

    [Fact]
    public void AmbientLoopPlaysAtAmbientTimesMasterVolumeAndASecondSoundManagerIsDestroyed()
    {
        Scenes.Menu();
        var sound = SoundManager.Instance;
        var ambient = sound.GetComponent<AudioSource>();
        Assert.True(ambient.isPlaying && ambient.loop);
        sound.SetMasterVolume(0.5f);
        // At master 0.5 the source reads 0.25, so the ambient level the menu starts the loop with
        // is 0.5.
        Assert.Equal(0.25f, ambient.volume);

        var copy = new GameObject("Copy").AddComponent<SoundManager>();
        // The copy wakes inside AddComponent because its object is active; a Destroy is only
        // carried out at the end of a frame, so copy compares equal to null only after this frame.
        Run(1);
        Assert.True(copy == null);
        Assert.Same(sound, SoundManager.Instance);

        sound.StopAmbient();
        Assert.False(ambient.isPlaying);
        sound.PlayAmbient(AudioClip.Create("storm"), 0.8f);
        Assert.True(ambient.isPlaying && ambient.clip.name == "storm");
        // 0.8 × master 0.5 = 0.4, compared to 4 decimal places; the check after the next frame
        // shows that nothing resets the level.
        Assert.Equal(0.4f, ambient.volume, 4);
        Run(1);
        Assert.Equal(0.4f, ambient.volume, 4);
    }
}
