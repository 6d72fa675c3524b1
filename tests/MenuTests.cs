using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void BootKeepsItsManagersAndLoadsTheMainMenu()
    {
        Assert.Equal("MainMenu", Engine.sceneName);
        // The Managers object survives into the main menu, and its components are the instances
        // that the static accessors return.
        Assert.True(Find("Managers").GetComponent<PlayerPrefsManager>() == Prefs);
        Assert.True(Find("Managers").GetComponent<SoundManager>() == SoundManager.GetInstance);
    }

    [Fact]
    public void MenuPanelsBackKeyQuitAndPlay()
    {
        // Settings opens over the menu panel; the first Escape closes settings, and the second
        // opens the quit panel.
        Do("OnSettingsBtnClick");
        Assert.True(Shown("settingsPanel") && Shown("menuPanel"));
        Do("Escape");
        Assert.False(Shown("settingsPanel"));
        Do("Escape");
        Assert.True(Shown("quitPanel"));
        Do("OnQuitActionBtnClick false");
        Assert.False(Shown("quitPanel"));
        Assert.True(Shown("menuPanel"));
        // Confirming quit sets the engine's quit flag, and the log shows a button click and a
        // ChaPing call.
        Do("OnQuitBtnClick", "OnQuitActionBtnClick true");
        Assert.True(Engine.quit);
        Assert.Contains("[Audio] buttonClickSource plays", log.ToString());
        Assert.Contains("[Android] ChaPing", log.ToString());

        var bar = Find("loadingBar").GetComponent<Image>();
        // The loading bar is full once the store scene has loaded.
        Do("OnPlayBtnClick");
        Assert.Equal(1f, bar.fillAmount);
        Assert.Equal("Store", Engine.sceneName);
    }

    [Fact]
    public void SettingsAreDefaultOnFirstStartAndSavedOnLaterStarts()
    {
        // On a first start: full volume, tilt controls, default quality at quality level 3 and
        // menu music playing.
        Assert.Equal(1f, Find("gameVolSlider").GetComponent<Slider>().value);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(("touchControlUnselected", "tiltControlSelected"), (Sprite("touchControlBtn"), Sprite("tiltControlBtn")));
        Assert.Equal("defaultQualitySelected", Sprite("defaultQualityBtn"));
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.True(Find("menuMusicSource").GetComponent<AudioSource>().isPlaying);

        Do("OnChangeControlsBtnClick Touch", "OnChangeQualityBtnClick High", "set gameVolSlider.value 0.4", "OnChangeGameVolumeBtnClick");
        // Start reboots with the saved keys file kept, so these choices must come back from it;
        // High quality maps to quality level 4.
        Start();
        Assert.Equal(0.4f, Find("gameVolSlider").GetComponent<Slider>().value);
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal(("touchControlSelected", "tiltControlUnselected"), (Sprite("touchControlBtn"), Sprite("tiltControlBtn")));
        Assert.Equal(("defaultQualityUnselected", "highQualitySelected"), (Sprite("defaultQualityBtn"), Sprite("highQualityBtn")));
        Assert.Equal(4, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void ControlsChoiceIsShownSavedAndGivenToTheCarController()
    {
        Do("OnSettingsBtnClick", "OnChangeControlsBtnClick Steering");
        Assert.Equal("touchControlUnselected", Sprite("touchControlBtn"));
        Assert.Equal("tiltControlUnselected", Sprite("tiltControlBtn"));
        Assert.Equal("steeringControlSelected", Sprite("steeringControlBtn"));
        Assert.Equal("Steering", Prefs.GetControls());

        // Once a level is entered, the saved Steering choice is handed to the car controller
        // settings as SteeringWheel.
        Do("OnPlayBtnClick", "OnSelectBusBtnClick", "OnPlayLevelBtnClick 1");
        Assert.Equal(RCC_Settings.MobileController.SteeringWheel, RCC_Settings.Instance.mobileController);
    }

    [Fact]
    public void QualityChoiceIsShownSetAndSaved()
    {
        // Low maps to quality level 2 and marks the other two quality buttons unselected.
        Do("OnSettingsBtnClick", "OnChangeQualityBtnClick Low");
        Assert.Equal("lowQualitySelected", Sprite("lowQualityBtn"));
        Assert.Equal("defaultQualityUnselected", Sprite("defaultQualityBtn"));
        Assert.Equal("highQualityUnselected", Sprite("highQualityBtn"));
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal("Low", Prefs.GetQuality());
    }

    [Fact]
    public void GameVolumeIsSavedAndGivenToTheListener()
    {
        // The slider's value is saved and applied to the listener's volume.
        Do("OnSettingsBtnClick", "set gameVolSlider.value 0.25", "OnChangeGameVolumeBtnClick");
        Assert.Equal(0.25f, Prefs.GetGameVolume());
        Assert.Equal(0.25f, AudioListener.volume);
    }

    [Fact]
    public void ExternalLinkOpensItsUrl()
    {
        // The link passed as the command's argument is opened as given.
        Do("OnExternalLinkBtnClick https://example.com/more-games");
        Assert.Contains("[Application] opens https://example.com/more-games", log.ToString());
    }

    [Fact]
    public void SoundManagerPlaysPausesAndSetsVolumes()
    {
        var click = Find("buttonClickSource").GetComponent<AudioSource>();
        var music = Find("menuMusicSource").GetComponent<AudioSource>();
        // The sound volume goes to the click source and the music volume to the music source.
        Do("StopMusic");
        Assert.False(music.isPlaying);
        Do("PlayMusic", "PlayButtonClickSound", "SetSoundVolume 0.3", "SetMusicVolume 0.6");
        Assert.True(music.isPlaying && click.isPlaying);
        Assert.Equal((0.3f, 0.6f), (click.volume, music.volume));
    }
}
