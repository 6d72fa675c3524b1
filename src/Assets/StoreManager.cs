/*
 * Runs a bus selection store. On Awake it fills in any missing saved bus data through
 * PlayerPrefsManager and shows the saved bus and color. Button handlers then move a 1-based bus
 * number through busList, switch which bus object is visible and save the choice. ShowHidePanels
 * switches the store, customize and loading panels together, and leaving the store starts an async
 * scene load that drives the loading bar. Each frame, Update eases the stat bars toward the
 * current bus's values and spins the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[System.Serializable]
public class Bus
{
    public string busName;
    public GameObject busObj;
    public Material busBody, busGlass;
    public float acceleration, topSpeed, handling, braking;
    public int bus_price;
    /// <summary>
    /// Indexed by color number minus one; the chosen texture goes on both busBody and busGlass.
    /// </summary>
    public Texture[] colors;
}

public class StoreManager : MonoBehaviour
{
    /// <summary>
    /// Both numbers are 1-based and hold -1 until LoadBusData reads them; being static, they are
    /// shared by every instance and outlive a scene change.
    /// </summary>
    public static int currentBusNum = -1, currentColorNum = -1;
    [Header("Store Panel")]
    public GameObject storePanel;
    public Text cashText;
    public Button rightArrowBtn, leftArrowBtn;
    public GameObject selectBusBtn, buyBusBtn, customizeBusBtn, busPriceBox;
    public Text busPriceText;
    public GameObject notEnoughCashPanel;
    public Image speed, acceleration, handling, braking;
    [Header("Customize Panel")]
    public GameObject customizePanel;
    public GameObject selectedColorObj;
    public GameObject[] colorsBtn;
    [Header("Loading Panel")]
    public GameObject loadingPanel;
    public Image loadingBar;
    [Header("Buses Details")]
    public Bus[] busList;
    [Header("Camera")]
    public GameObject cameraObj;
    public GameObject CarPan;

    public float cameraSpeed = 10.0f;

    /// <summary>
    /// Only "Store", "Customize" and "Loading" change anything; any other name leaves every panel
    /// as it is.
    /// </summary>
    private void ShowHidePanels (string panelName)
    {
        if (panelName == "Store") {
            storePanel.SetActive (true);
            notEnoughCashPanel.SetActive (false);
            customizePanel.SetActive (false);
            loadingPanel.SetActive (false);
        } else if (panelName == "Customize") {
            storePanel.SetActive (false);
            notEnoughCashPanel.SetActive (false);
            customizePanel.SetActive (true);
            loadingPanel.SetActive (false);
            selectedColorObj.SetActive (true);
            // Parenting the marker to the button for the current color, e.g. color 2 at
            // colorsBtn[1], keeps the highlight on that button; currentColorNum must be within
            // 1..colorsBtn.Length.
            selectedColorObj.transform.SetParent (colorsBtn [currentColorNum - 1].transform);
            selectedColorObj.transform.position = colorsBtn [currentColorNum - 1].transform.position;
        } else if (panelName == "Loading") {
            storePanel.SetActive (false);
            notEnoughCashPanel.SetActive (false);
            customizePanel.SetActive (false);
            loadingPanel.SetActive (true);
            loadingBar.fillAmount = 0f;
        }
    }

    /// <summary>
    /// Closes the not-enough-cash popup first if it is open; otherwise it leaves the store for
    /// MainMenu, or goes from the customize panel back to the store.
    /// </summary>
    public void OnBackBtnClick ()
    {
        if (storePanel.activeInHierarchy) {
            if (notEnoughCashPanel.activeInHierarchy) {
                ShowHidePanels ("Store");
            } else {
                ShowHidePanels ("Loading");
                StartCoroutine (LoadScene ("MainMenu"));
            }
        } else {
            if (customizePanel.activeInHierarchy) {
                ShowHidePanels ("Store");
            }
        }
        // Runs on every back press, whichever branch was taken, and calls "ChaPing" on the Android
        // current activity.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ChaPing");
            }
        }
    }

    /// <summary>
    /// Missing keys must be written before the current bus and color are read below, so that on a
    /// first run the reads return bus 1 and color 1.
    /// </summary>
    private void LoadBusData ()
    {
        if (!PlayerPrefsManager.GetInstance.CheckCurrentBusKey ()) {
            PlayerPrefsManager.GetInstance.SetCurrentBusNumber (1);
        }

        for (int i = 1; i <= busList.Length; i++) {
            if (!PlayerPrefsManager.GetInstance.CheckBusUnlockStatusKey (i)) {
                // Only bus 1 starts unlocked; the others start locked until they are bought.
                if (i == 1) {
                    PlayerPrefsManager.GetInstance.SetBusUnlockStatus (i, "Unlocked");
                } else {
                    PlayerPrefsManager.GetInstance.SetBusUnlockStatus (i, "Locked");
                }
            }

            if (!PlayerPrefsManager.GetInstance.CheckCurrentBusColorKey (i)) {
                PlayerPrefsManager.GetInstance.SetCurrentBusColorNumber (i, 1);
            }

            // Every bus object is hidden first so that only the saved bus becomes visible below.
            busList [i - 1].busObj.SetActive (false);
        }

        cashText.text = PlayerPrefsManager.GetInstance.GetCash ().ToString ();
        currentBusNum = PlayerPrefsManager.GetInstance.GetCurrentBusNumber ();
        currentColorNum = PlayerPrefsManager.GetInstance.GetCurrentBusColorNumber (currentBusNum);

        selectBusBtn.SetActive (true);
        buyBusBtn.SetActive (false);
        customizeBusBtn.SetActive (true);
        busPriceBox.SetActive (false);

        // The arrows are turned off at the ends of the list, which keeps currentBusNum inside
        // 1..busList.Length when each step is one.
        if (currentBusNum - 1 == 0) {
            leftArrowBtn.interactable = false;
        } else {
            leftArrowBtn.interactable = true;
        }

        if (currentBusNum == busList.Length) {
            rightArrowBtn.interactable = false;
        } else {
            rightArrowBtn.interactable = true;
        }
        
        busList [currentBusNum - 1].busObj.SetActive (true);
        busList [currentBusNum - 1].busBody.mainTexture = busList [currentBusNum - 1].colors [currentColorNum - 1];
        busList [currentBusNum - 1].busGlass.mainTexture = busList [currentBusNum - 1].colors [currentColorNum - 1];
    }

    /// <summary>
    /// Lerp with t = deltaTime * 3 moves each bar part of the remaining gap every frame, e.g. at 60
    /// fps t = 0.05, so an empty bar heading to 0.8 reaches 0.04 on the first frame; stats are best
    /// kept in 0..1, the range of fillAmount.
    /// </summary>
    private void BusStats ()
    {
        speed.fillAmount = Mathf.Lerp (speed.fillAmount, busList [currentBusNum - 1].topSpeed, Time.deltaTime * 3f);
        acceleration.fillAmount = Mathf.Lerp (acceleration.fillAmount, busList [currentBusNum - 1].acceleration, Time.deltaTime * 3f);
        handling.fillAmount = Mathf.Lerp (handling.fillAmount, busList [currentBusNum - 1].handling, Time.deltaTime * 3f);
        braking.fillAmount = Mathf.Lerp (braking.fillAmount, busList [currentBusNum - 1].braking, Time.deltaTime * 3f);
    }

    /// <summary>
    /// val is added to currentBusNum without any clamping, so staying in range depends on the arrow
    /// buttons being disabled at each end.
    /// </summary>
    public void OnChooseBusBtnClick (int val)
    {
        SoundManager.GetInstance.PlayButtonClickSound();
        currentBusNum += val;

        if (currentBusNum - 1 == 0) {
            leftArrowBtn.interactable = false;
        } else {
            leftArrowBtn.interactable = true;
        }

        if (currentBusNum == busList.Length) {
            rightArrowBtn.interactable = false;
        } else {
            rightArrowBtn.interactable = true;
        }

        for (int i = 1; i <= busList.Length; i++) {
            if (i == currentBusNum) {
                busList [i - 1].busObj.SetActive (true);
            } else {
                busList [i - 1].busObj.SetActive (false);
            }
        }
        
        // A locked bus shows Buy and its price in place of Select and Customize.
        if (PlayerPrefsManager.GetInstance.GetBusUnlockStatus (currentBusNum) == "Locked") {
            buyBusBtn.SetActive (true);
            selectBusBtn.SetActive (false);
            customizeBusBtn.SetActive (false);
            busPriceBox.SetActive (true);
            busPriceText.text = busList [currentBusNum - 1].bus_price.ToString ();
        } else {
            buyBusBtn.SetActive (false);
            selectBusBtn.SetActive (true);
            customizeBusBtn.SetActive (true);
            busPriceBox.SetActive (false);
        }

        notEnoughCashPanel.SetActive (false);

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ChaPing");
            }
        }
    }

    public void OnSelectBusBtnClick ()
    {
        SoundManager.GetInstance.PlayButtonClickSound();
        // The bus number and bus name are saved before the LevelSelection load begins.
        PlayerPrefsManager.GetInstance.SetCurrentBusNumber (currentBusNum);
        PlayerPrefsManager.GetInstance.SetPlayerBus (busList [currentBusNum - 1].busName);
        ShowHidePanels ("Loading");
        StartCoroutine (LoadScene ("LevelSelection"));
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ChaPing");
            }
        }
    }

    public void OnBuyBusBtnClick ()
    {
        SoundManager.GetInstance.PlayButtonClickSound();
        int currentCash = PlayerPrefsManager.GetInstance.GetCash ();

        // Only a locked bus opens CarPan; the cash read above is not compared with any price here.
        if (PlayerPrefsManager.GetInstance.GetBusUnlockStatus (currentBusNum) == "Locked")
        {
            CarPan.SetActive(true);
        }
    }

    /// <summary>
    /// Hides CarPan, then asks the Android activity to run "CarVideo".
    /// </summary>
    public void UnlockCar()
    {
        CarPan.SetActive(false);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CarVideo");
            }
        }
    }

    /// <summary>
    /// Saves the current bus as Unlocked and swaps Buy for Select.
    /// </summary>
    private void CarVideo_CallBack()
    {
        buyBusBtn.SetActive (false);
        selectBusBtn.SetActive (true);
        PlayerPrefsManager.GetInstance.SetBusUnlockStatus (currentBusNum, "Unlocked");
    }

    public void OnCustomizeBusBtnClick ()
    {
        SoundManager.GetInstance.PlayButtonClickSound();
        ShowHidePanels ("Customize");
    }

    /// <summary>
    /// colorId is 1-based, so colorId 3 uses colorsBtn[2] and colors[2]; it is saved per bus, so
    /// each bus keeps its own color.
    /// </summary>
    public void OnChooseBusColorBtnClick (int colorId)
    {
        SoundManager.GetInstance.PlayButtonClickSound();
        currentColorNum = colorId;
        selectedColorObj.SetActive (true);
        selectedColorObj.transform.SetParent (colorsBtn [currentColorNum - 1].transform);
        selectedColorObj.transform.position = colorsBtn [currentColorNum - 1].transform.position;
        busList [currentBusNum - 1].busBody.mainTexture = busList [currentBusNum - 1].colors [currentColorNum - 1];
        busList [currentBusNum - 1].busGlass.mainTexture = busList [currentBusNum - 1].colors [currentColorNum - 1];
        PlayerPrefsManager.GetInstance.SetCurrentBusColorNumber (currentBusNum, currentColorNum);
    }

    public void OnDoneButtonClick ()
    {
        SoundManager.GetInstance.PlayButtonClickSound();
        ShowHidePanels ("Store");
    }

    /// <summary>
    /// LoadBusData must come first, because the Store view relies on the data it reads and the
    /// button states it sets.
    /// </summary>
    private void Awake ()
    {
        LoadBusData ();
        ShowHidePanels ("Store");
    }

    private void Update ()
    {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            SoundManager.GetInstance.PlayButtonClickSound();
            OnBackBtnClick ();
        }
        BusStats ();
        // Rotate takes degrees, so a cameraSpeed of 10 turns the camera all the way around in 36
        // seconds.
        cameraObj.transform.Rotate(0, Time.deltaTime * cameraSpeed, 0);
    }

    private IEnumerator LoadScene (string levelName)
    {
        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (levelName);

        while (!async.isDone) {
            // Unity reports about 0.9 once loading is done and waiting for activation, so dividing
            // by 0.9 maps the bar onto 0..1, e.g. 0.45 becomes 0.5.
            float progress = Mathf.Clamp01 (async.progress / .9f);
            loadingBar.fillAmount = progress;
            yield return null;
        }
    }
}
