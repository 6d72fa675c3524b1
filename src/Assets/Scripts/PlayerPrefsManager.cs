/*
 * Wraps PlayerPrefs behind named keys for settings, vehicles, cash, level unlocks and the race
 * setup read in gameplay. One instance is found lazily, kept across scene loads, and starts
 * loading the MainMenu scene on wake. Getters on a missing key return PlayerPrefs' defaults (0, 0f
 * or an empty string). Callers such as LoadSettings and LevelsManager.LoadLevels write missing
 * keys before reading them.
 */
using UnityEngine;

public class PlayerPrefsManager : MonoBehaviour
{
    private static PlayerPrefsManager instance;
    /// <summary>
    /// Resolved by scene search on first use or after the cached object is destroyed; the result is
    /// null when none exists.
    /// </summary>
    public static PlayerPrefsManager GetInstance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PlayerPrefsManager>();
            }
            return instance;
        }
    }

    #region GameVol

    public bool CheckGameVolKey()
    {
        return PlayerPrefs.HasKey("GAME_VOL");
    }

    public float GetGameVolume()
    {
        return PlayerPrefs.GetFloat("GAME_VOL");
    }

    public void SetGameVolume(float vol)
    {
        PlayerPrefs.SetFloat("GAME_VOL", vol);
    }

    #endregion

    #region Controls

    public bool CheckControlsKey()
    {
        return PlayerPrefs.HasKey("CONTROLS");
    }

    public string GetControls()
    {
        return PlayerPrefs.GetString("CONTROLS");
    }

    public void SetControls(string controls)
    {
        PlayerPrefs.SetString("CONTROLS", controls);
    }

    #endregion

    #region Quality

    public bool CheckQualityKey()
    {
        return PlayerPrefs.HasKey("QUALITY");
    }

    public string GetQuality()
    {
        return PlayerPrefs.GetString("QUALITY");
    }

    public void SetQuality(string quality)
    {
        PlayerPrefs.SetString("QUALITY", quality);
    }

    #endregion

    #region Vehicles

    public bool CheckCurrentBusKey()
    {
        return PlayerPrefs.HasKey("CURRENT_BUS_NUM");
    }

    public int GetCurrentBusNumber()
    {
        return PlayerPrefs.GetInt("CURRENT_BUS_NUM");
    }

    public void SetCurrentBusNumber(int busNum)
    {
        PlayerPrefs.SetInt("CURRENT_BUS_NUM", busNum);
    }

    public bool CheckCurrentBusColorKey(int busNum)
    {
        // Keys are built per bus; e.g. bus 2 uses "BUS_2_COLOR".
        return PlayerPrefs.HasKey("BUS_" + busNum + "_COLOR");
    }

    public int GetCurrentBusColorNumber(int busNum)
    {
        return PlayerPrefs.GetInt("BUS_" + busNum + "_COLOR");
    }

    public void SetCurrentBusColorNumber(int busNum, int colorNum)
    {
        PlayerPrefs.SetInt("BUS_" + busNum + "_COLOR", colorNum);
    }

    public bool CheckBusUnlockStatusKey(int busNum)
    {
        return PlayerPrefs.HasKey("BUS_" + busNum + "_UNLOCKED");
    }

    public string GetBusUnlockStatus(int busNum)
    {
        // Status strings are free text, and callers compare them against the exact values they
        // wrote.
        return PlayerPrefs.GetString("BUS_" + busNum + "_UNLOCKED");
    }

    public void SetBusUnlockStatus(int busNum, string status)
    {
        PlayerPrefs.SetString("BUS_" + busNum + "_UNLOCKED", status);
    }

    public int GetCash()
    {
        // With no key this returns 0, so the first reward is added to zero cash.
        return PlayerPrefs.GetInt("CASH");
    }

    public void SetCash(int cash)
    {
        PlayerPrefs.SetInt("CASH", cash);
    }


    public bool CheckLevelUnlockStatusKey(int lvlNum)
    {
        // Level numbers are 1-based as used by LevelsManager; e.g. level 3 uses
        // "LEVEL_3_UNLOCKED".
        return PlayerPrefs.HasKey("LEVEL_" + lvlNum + "_UNLOCKED");
    }

    public string GetLevelUnlockStatus(int lvlNum)
    {
        return PlayerPrefs.GetString("LEVEL_" + lvlNum + "_UNLOCKED");
    }

    public void SetLevelUnlockStatus(int lvlNum, string status)
    {
        PlayerPrefs.SetString("LEVEL_" + lvlNum + "_UNLOCKED", status);
    }

    #endregion

    #region Levels

    public string GetPlayerBus()
    {
        return PlayerPrefs.GetString("PlayerVehicle");
    }

    public void SetPlayerBus(string busName)
    {
        PlayerPrefs.SetString("PlayerVehicle", busName);
    }

    public string GetLevelType()
    {
        return PlayerPrefs.GetString("RaceType");
    }

    public void SetLevelType(string lvlType)
    {
        // Stores the enum's name string, written by LevelsManager before Gameplay loads.
        PlayerPrefs.SetString("RaceType", lvlType);
    }

    public string GetAIDifficulty()
    {
        return PlayerPrefs.GetString("AiDifficulty");
    }

    public void SetAIDifficulty(string difficulty)
    {
        PlayerPrefs.SetString("AiDifficulty", difficulty);
    }

    public int GetTotalLaps()
    {
        return PlayerPrefs.GetInt("Laps");
    }

    public void SetTotalLaps(int laps)
    {
        PlayerPrefs.SetInt("Laps", laps);
    }

    public int GetAICount()
    {
        return PlayerPrefs.GetInt("Opponents");
    }

    public void SetAICount(int aiCount)
    {
        PlayerPrefs.SetInt("Opponents", aiCount);
    }

    #endregion

    private void Awake()
    {
        // This object, and with it the cached instance, survives the MainMenu load that follows.
        DontDestroyOnLoad(gameObject);
        Application.LoadLevelAsync("MainMenu");
    }
}
