/*
 * Runs the main menu. On wake it shows the menu panel and writes defaults for any missing settings
 * key. It then applies the saved volume, starts the menu music and marks the saved control scheme
 * and quality in the button sprites. Buttons and Escape move between the menu, settings, quit and
 * loading panels through ShowHidePanel. Play loads the Store scene while a coroutine fills the
 * loading bar. Settings changes are saved at once, but the control scheme only takes effect when
 * GameManager reads it in gameplay. Several handlers also call "ChaPing" on the Android activity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    [Header("Panels")]
    public GameObject menuPanel;
    public GameObject settingsPanel;
    public GameObject quitPanel;
    public GameObject loadingPanel;
    public Image loadingBar;

    [Header("Settings")]
    public Slider gameVolSlider;

    /// <summary>
    /// In each group of three, the chosen option gets its selected sprite and the other two their
    /// unselected ones.
    /// </summary>
    [Space(5f)]
    public Sprite touchControlSelected;
    public Sprite touchControlUnselected;
    public Sprite tiltControlSelected;
    public Sprite tiltControlUnselected;
    public Sprite steeringControlSelected;
    public Sprite steeringControlUnselected;
    public Image touchControlBtn;
    public Image tiltControlBtn;
    public Image steeringControlBtn;

    [Space(5f)]
    public Sprite lowQualitySelected;
    public Sprite lowQualityUnselected;
    public Sprite defaultQualitySelected;
    public Sprite defaultQualityUnselected;
    public Sprite highQualitySelected;
    public Sprite highQualityUnselected;
    public Image lowQualityBtn;
    public Image defaultQualityBtn;
    public Image highQualityBtn;



    /// <summary>
    /// Settings and Quit open over the menu, which stays active. OnBackBtnClick relies on this to
    /// tell an open overlay from the plain menu. Unknown names do nothing.
    /// </summary>
    private void ShowHidePanel(string panelName)
    {
        switch (panelName)
        {
            case "Menu":
                menuPanel.SetActive(true);
                settingsPanel.SetActive(false);
                quitPanel.SetActive(false);
                loadingPanel.SetActive(false);
                break;

            case "Settings":
                menuPanel.SetActive(true);
                settingsPanel.SetActive(true);
                quitPanel.SetActive(false);
                loadingPanel.SetActive(false);
                break;

            case "Quit":
                menuPanel.SetActive(true);
                settingsPanel.SetActive(false);
                quitPanel.SetActive(true);
                loadingPanel.SetActive(false);
                break;

            case "Loading":
                menuPanel.SetActive(false);
                settingsPanel.SetActive(false);
                quitPanel.SetActive(false);
                loadingPanel.SetActive(true);

                loadingBar.fillAmount = 0f;
                break;
        }
    }

    private void LoadSettings()
    {
        // Defaults are written only for missing keys, so the reads below find a stored value:
        // volume 1, Tilt controls and Default quality.
        if (!PlayerPrefsManager.GetInstance.CheckGameVolKey())
        {
            PlayerPrefsManager.GetInstance.SetGameVolume(1f);
        }

        if (!PlayerPrefsManager.GetInstance.CheckControlsKey())
        {
            PlayerPrefsManager.GetInstance.SetControls("Tilt");
        }

        if (!PlayerPrefsManager.GetInstance.CheckQualityKey())
        {
            PlayerPrefsManager.GetInstance.SetQuality("Default");
        }

        // Game Volume
        gameVolSlider.value = PlayerPrefsManager.GetInstance.GetGameVolume();
        // AudioListener.volume scales all audio output, so the slider works as a master volume.
        AudioListener.volume = gameVolSlider.value;
        SoundManager.GetInstance.PlayMusic();

        // Controls
        string controls = PlayerPrefsManager.GetInstance.GetControls();

        // Only sprites change here; GameManager.LoadControls maps this same stored value to RCC's
        // controller when gameplay starts.
        switch (controls)
        {
            case "Touch":
                touchControlBtn.sprite = touchControlSelected;
                tiltControlBtn.sprite = tiltControlUnselected;
                steeringControlBtn.sprite = steeringControlUnselected;
                break;

            case "Tilt":
                touchControlBtn.sprite = touchControlUnselected;
                tiltControlBtn.sprite = tiltControlSelected;
                steeringControlBtn.sprite = steeringControlUnselected;
                break;

            case "Steering":
                touchControlBtn.sprite = touchControlUnselected;
                tiltControlBtn.sprite = tiltControlUnselected;
                steeringControlBtn.sprite = steeringControlSelected;
                break;
        }

        // Quality
        string quality = PlayerPrefsManager.GetInstance.GetQuality();

        // The names map to indices in the project's quality list: Low 2, Default 3, High 4. An
        // unrecognised string leaves quality and sprites unchanged.
        switch (quality)
        {
            case "Low":
                lowQualityBtn.sprite = lowQualitySelected;
                defaultQualityBtn.sprite = defaultQualityUnselected;
                highQualityBtn.sprite = highQualityUnselected;
                QualitySettings.SetQualityLevel(2);
                break;

            case "Default":
                lowQualityBtn.sprite = lowQualityUnselected;
                defaultQualityBtn.sprite = defaultQualitySelected;
                highQualityBtn.sprite = highQualityUnselected;
                QualitySettings.SetQualityLevel(3);
                break;

            case "High":
                lowQualityBtn.sprite = lowQualityUnselected;
                defaultQualityBtn.sprite = defaultQualityUnselected;
                highQualityBtn.sprite = highQualitySelected;
                QualitySettings.SetQualityLevel(4);
                break;
        }
    }

    /// <summary>
    /// If settings or quit is open, this returns to the plain menu; otherwise it opens the quit
    /// panel, so two presses open and then close it. While loading, the menu is inactive and the
    /// panels stay as they are. The Android call below runs in every case.
    /// </summary>
    public void OnBackBtnClick()
    {
        SoundManager.GetInstance.PlayButtonClickSound();

        if (menuPanel.activeInHierarchy)
        {
            if (settingsPanel.activeInHierarchy || quitPanel.activeInHierarchy)
            {
                ShowHidePanel("Menu");
            }

            else
            {
                ShowHidePanel("Quit");
            }
        }
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ChaPing");
            }
        }
    }

    public void OnPlayBtnClick()
    {
        SoundManager.GetInstance.PlayButtonClickSound();

        ShowHidePanel("Loading");
        // The coroutine lives on this object, so the bar updates until the new scene replaces this
        // one.
        StartCoroutine(LoadScene("Store"));
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ChaPing");
            }
        }
    }

    public void OnSettingsBtnClick()
    {
        SoundManager.GetInstance.PlayButtonClickSound();

        ShowHidePanel("Settings");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ChaPing");
            }
        }
    }

    public void OnQuitBtnClick()
    {
        SoundManager.GetInstance.PlayButtonClickSound();

        ShowHidePanel("Quit");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ChaPing");
            }
        }
    }

    /// <summary>
    /// The url comes from the button's event and goes straight to Application.OpenURL.
    /// </summary>
    public void OnExternalLinkBtnClick(string url)
    {
        SoundManager.GetInstance.PlayButtonClickSound();

        Application.OpenURL(url);
    }

    /// <summary>
    /// true quits the application, which has no effect in the editor; false returns to the plain
    /// menu.
    /// </summary>
    public void OnQuitActionBtnClick(bool isQuit)
    {
        SoundManager.GetInstance.PlayButtonClickSound();

        if (isQuit)
        {
            Application.Quit();
        }

        else
        {
            ShowHidePanel("Menu");
        }
    }

    #region Settings
    /// <summary>
    /// The sprite switch ignores unknown options, but the option is saved anyway.
    /// GameManager.LoadControls then leaves the mobile controller unchanged for it.
    /// </summary>
    public void OnChangeControlsBtnClick(string option)
    {
        SoundManager.GetInstance.PlayButtonClickSound();

        switch (option)
        {
            case "Touch":
                touchControlBtn.sprite = touchControlSelected;
                tiltControlBtn.sprite = tiltControlUnselected;
                steeringControlBtn.sprite = steeringControlUnselected;
                break;

            case "Tilt":
                touchControlBtn.sprite = touchControlUnselected;
                tiltControlBtn.sprite = tiltControlSelected;
                steeringControlBtn.sprite = steeringControlUnselected;
                break;

            case "Steering":
                touchControlBtn.sprite = touchControlUnselected;
                tiltControlBtn.sprite = tiltControlUnselected;
                steeringControlBtn.sprite = steeringControlSelected;
                break;
        }

        PlayerPrefsManager.GetInstance.SetControls(option);
    }

    /// <summary>
    /// Uses the same mapping as LoadSettings (Low 2, Default 3, High 4). Quality is applied
    /// immediately, and the option is saved even when unrecognised.
    /// </summary>
    public void OnChangeQualityBtnClick(string option)
    {
        SoundManager.GetInstance.PlayButtonClickSound();

        switch (option)
        {
            case "Low":
                lowQualityBtn.sprite = lowQualitySelected;
                defaultQualityBtn.sprite = defaultQualityUnselected;
                highQualityBtn.sprite = highQualityUnselected;
                QualitySettings.SetQualityLevel(2);
                break;

            case "Default":
                lowQualityBtn.sprite = lowQualityUnselected;
                defaultQualityBtn.sprite = defaultQualitySelected;
                highQualityBtn.sprite = highQualityUnselected;
                QualitySettings.SetQualityLevel(3);
                break;

            case "High":
                lowQualityBtn.sprite = lowQualityUnselected;
                defaultQualityBtn.sprite = defaultQualityUnselected;
                highQualityBtn.sprite = highQualitySelected;
                QualitySettings.SetQualityLevel(4);
                break;
        }

        PlayerPrefsManager.GetInstance.SetQuality(option);
    }

    /// <summary>
    /// Takes no argument and reads the slider itself, then saves the value and applies it as master
    /// volume.
    /// </summary>
    public void OnChangeGameVolumeBtnClick()
    {
        PlayerPrefsManager.GetInstance.SetGameVolume(gameVolSlider.value);
        AudioListener.volume = gameVolSlider.value;
    }
    #endregion

    void Awake()
    {
        // The menu is shown first; LoadSettings then fills in the settings controls while that
        // panel stays hidden.
        ShowHidePanel("Menu");

        LoadSettings();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // OnBackBtnClick plays the click sound itself, whereas LevelsManager plays it in
            // Update.
            OnBackBtnClick();
        }
    }

    IEnumerator LoadScene(string levelName)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(levelName);

        while (!async.isDone)
        {
            // Progress halts at 0.9 until the scene activates, so dividing by 0.9 gives a full bar
            // at that point; e.g. 0.63 shows 0.7.
            float loadValue = Mathf.Clamp01(async.progress / 0.9f);

            loadingBar.fillAmount = loadValue;

            yield return null;
        }
    }
}
