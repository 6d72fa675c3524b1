/*
 * Drives level selection. On wake it writes default lock states for level buttons that lack one. A
 * tap on an unlocked level writes its race type, AI difficulty, laps and opponent count to
 * PlayerPrefs and loads Gameplay; a locked level opens the unlock panel instead. currentLevel and
 * totalLevels are static, so GameManager and PickPassengers read them after the scene change. Back
 * leaves for the Store scene with a progress bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RGSK;

/// <summary>
/// Per-level race setup; levels[n - 1] belongs to level number n.
/// </summary>
[System.Serializable]
public class LevelsData
{
    public string levelName;
    public RaceManager.RaceType raceType;
    public OpponentControl.AiDifficulty aiDifficulty;
    public int laps = 1;
    public int aiCount = 4;
}

public class LevelsManager : MonoBehaviour
{
    [Header("Panels")]
    public GameObject levelSelectionPanel;
    public GameObject loadingPanel;
    public Image loadingBar;

    [Header("Level Buttons")]
    public Button[] levelBtns;

    [Header("Level Details")]
    public LevelsData[] levels;

    public static int currentLevel;
    public static int totalLevels;
    public GameObject UnlockPan;

    /// <summary>
    /// Unknown panel names change nothing, and "Loading" also empties the bar.
    /// </summary>
    private void ShowHidePanel(string panelName)
    {
        switch (panelName)
        {
            case "LevelSelection":
                levelSelectionPanel.SetActive(true);
                loadingPanel.SetActive(false);
                break;

            case "Loading":
                levelSelectionPanel.SetActive(false);
                loadingPanel.SetActive(true);

                loadingBar.fillAmount = 0f;
                break;
        }
    }

    public void OnBackBtnClick()
    {
        // This only acts while the selection panel shows, so further presses during loading start
        // no second load.
        if (levelSelectionPanel.activeInHierarchy)
        {
            ShowHidePanel("Loading");
            StartCoroutine(LoadScene("Store"));
        }
    }

    private void LoadLevels()
    {
        // Only missing keys are written, so saved unlocks survive. On first run, level 1 becomes
        // Unlocked and levels 2..levelBtns.Length become Locked.
        for (int i = 1; i <= levelBtns.Length; i++)
        {
            if (!PlayerPrefsManager.GetInstance.CheckLevelUnlockStatusKey(i))
            {
                if (i == 1)
                {
                    PlayerPrefsManager.GetInstance.SetLevelUnlockStatus(i, "Unlocked");
                }

                else
                {
                    PlayerPrefsManager.GetInstance.SetLevelUnlockStatus(i, "Locked");
                }
            }

        }

        // This counts LevelsData entries, not buttons; PickPassengers compares it with
        // currentLevel to hide the next button after the last level.
        totalLevels = levels.Length;
    }

    public void OnPlayLevelBtnClick(int lvlNum)
    {
        // Stored even for a locked level, because LevelVideo_CallBack later unlocks whichever
        // level this holds.
        currentLevel = lvlNum;

        // The status must be exactly "Unlocked"; a missing key reads as an empty string and counts
        // as locked.
        if (PlayerPrefsManager.GetInstance.GetLevelUnlockStatus(currentLevel) == "Unlocked")
        {
            PlayerPrefsManager.GetInstance.SetLevelType(levels[currentLevel - 1].raceType.ToString());
            PlayerPrefsManager.GetInstance.SetAIDifficulty(levels[currentLevel - 1].aiDifficulty.ToString());
            PlayerPrefsManager.GetInstance.SetTotalLaps(levels[currentLevel - 1].laps);
            PlayerPrefsManager.GetInstance.SetAICount(levels[currentLevel - 1].aiCount);

            ShowHidePanel("Loading");
            // Loaded without the LoadScene coroutine, so the loading bar stays at zero.
            SceneManager.LoadSceneAsync("Gameplay");
        }
        else
        {
            UnlockPan.SetActive(true);
        }

    }

    public void WatchVideo()
    {
        UnlockPan.SetActive(false);
        // Calls "LevelVideo" on the current Android activity through the Unity player class.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("LevelVideo");
            }
        }
    }

    private void LevelVideo_CallBack()
    {
        // Unlocks currentLevel, then repeats OnPlayLevelBtnClick's prefs setup and scene load.
        PlayerPrefsManager.GetInstance.SetLevelUnlockStatus(currentLevel, "Unlocked");
        PlayerPrefsManager.GetInstance.SetLevelType(levels[currentLevel - 1].raceType.ToString());
        PlayerPrefsManager.GetInstance.SetAIDifficulty(levels[currentLevel - 1].aiDifficulty.ToString());
        PlayerPrefsManager.GetInstance.SetTotalLaps(levels[currentLevel - 1].laps);
        PlayerPrefsManager.GetInstance.SetAICount(levels[currentLevel - 1].aiCount);

        ShowHidePanel("Loading");
        SceneManager.LoadSceneAsync("Gameplay");
    }

    void Awake()
    {
        LoadLevels();
        ShowHidePanel("LevelSelection");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SoundManager.GetInstance.PlayButtonClickSound();
            OnBackBtnClick();
        }
    }

    IEnumerator LoadScene(string levelName)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(levelName);

        while (!async.isDone)
        {
            // Async progress halts at 0.9 until activation, so dividing by 0.9 maps it to 0..1; a
            // progress of 0.45 fills half the bar.
            float loadValue = Mathf.Clamp01(async.progress / 0.9f);

            loadingBar.fillAmount = loadValue;

            yield return null;
        }
    }
}
