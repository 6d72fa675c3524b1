/*
 * Runs one gameplay level. Start pauses the menu music, applies the saved control scheme and
 * activates the level numbered LevelsManager.currentLevel. Two seconds later it shows that level's
 * objective with time frozen until StartRace. Each frame after the race starts, it counts the
 * level timer down, pausing for tips, and fails the race once time runs out. levelCash is static
 * so PickPassengers can pay it out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RGSK;

[System.Serializable]
public class Levels
{
    public string levelName;
    public GameObject levelObj;
    public string levelObjective;
    public float levelTimer;
    public int levelRewardCash;
}

public class GameManager : MonoBehaviour
{
    public GameObject objectivePanel;
    public Text objectiveText;
    public Text timerText;
    public Levels[] levels;
    public static bool isLevelFailed;
    public static int levelCash;
    public Statistics playerStats;
    public RaceManager raceManager;

    private float timer;
    private bool isTimerOver;

    public GameObject TipsPan;
    public Text TipsText;

    private void LoadLevel()
    {
        // Level numbers are 1-based, so entry i - 1 is matched against currentLevel. A
        // currentLevel outside 1..levels.Length leaves every level inactive and timer at 0.
        for (int i = 1; i <= levels.Length; i++)
        {
            if (i == LevelsManager.currentLevel)
            {
                levels[i - 1].levelObj.SetActive(true);
                levelCash = levels[i - 1].levelRewardCash;

                timer = levels[i - 1].levelTimer;

                // E.g. a timer of 125 gives minutes 2 and seconds 5, shown as "02:05".
                int minutes = Mathf.FloorToInt(timer / 60f);
                int seconds = Mathf.FloorToInt(timer - minutes * 60);
                timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            }
            else
            {
                levels[i - 1].levelObj.SetActive(false);
            }
        }

        isTimerOver = false;
        isLevelFailed = false;
    }

    private void LoadControls()
    {
        string controls = PlayerPrefsManager.GetInstance.GetControls();

        // Any other stored value leaves RCC's mobile controller as it was.
        switch (controls)
        {
            case "Touch":
                RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.TouchScreen;
                break;

            case "Tilt":
                RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.Gyro;
                break;

            case "Steering":
                RCC_Settings.Instance.mobileController = RCC_Settings.MobileController.SteeringWheel;
                break;
        }
    }

    private void RaceFailed()
    {
        isLevelFailed = true;
        playerStats.FinishRace();
    }

    // Start is called before the first frame update
    void Start()
    {
        SoundManager.GetInstance.StopMusic();

        objectivePanel.SetActive(false);
        // LoadRaceObjective sets timeScale to 0, and StartRace restores it.
        Invoke("LoadRaceObjective", 2f);
        LoadControls();
        LoadLevel();
    }

    private void LoadRaceObjective()
    {
        objectivePanel.SetActive(true);
        objectiveText.text = levels[LevelsManager.currentLevel - 1].levelObjective;

        Time.timeScale = 0f;
    }

    public void StartRace()
    {
        objectivePanel.SetActive(false);

        Time.timeScale = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        // Looked up when unset: the Statistics of the first Player-tagged object and any
        // RaceManager in the scene.
        if (playerStats == null)
        {
            playerStats = GameObject.FindGameObjectWithTag("Player").GetComponent<Statistics>();
        }

        if (raceManager == null)
        {
            raceManager = FindObjectOfType<RaceManager>();
        }

        if (!playerStats.finishedRace && raceManager.raceStarted)
        {
            if (timer > 0.2f)
            {
                int minutes = Mathf.FloorToInt(timer / 60f);
                int seconds = Mathf.FloorToInt(timer - minutes * 60);
                timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);

                // The text shows the value before this frame's decrement.
                timer -= Time.deltaTime;

                //插屏
                if (Mathf.FloorToInt(timer) % 35 == 0 && Mathf.FloorToInt(timer) >= 10)
                {
                    // This fires at whole seconds 35, 70, 105 and so on. Update still runs at
                    // timeScale 0, so the extra timer-- moves e.g. 70.4 to 69.4, whose floor no
                    // longer matches, and the tip is not raised again. Yes resumes time.
                    TipsPan.SetActive(true);
                    Time.timeScale = 0;
                    TipsText.text = "离比赛结束还有" + Mathf.FloorToInt(timer).ToString() + "秒,抓紧时间冲刺吧！";
                    timer--;
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            jo.Call("ChaPing");
                        }
                    }
                }
            }
            else
            {
                if (!isTimerOver)
                {
                    // Without the flag, RaceFailed would repeat every frame while the timer stays
                    // at or below 0.2 and the race is unfinished.
                    RaceFailed();
                    isTimerOver = true;
                }
            }
        }
    }

    public void Yes()
    {
        TipsPan.SetActive(false);
        Time.timeScale = 1;
    }
}
