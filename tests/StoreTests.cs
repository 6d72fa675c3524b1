/*
 * Drives the store scene: browsing buses with the arrows, unlocking one through a rewarded video,
 * choosing its colour and selecting it for the levels. Entering the store unlocks the first bus.
 * Each bus keeps a saved colour number that picks the texture on both its body and its glass.
 * Tests check the objects shown, the arrow buttons' states and the saved keys.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// Looked up on each use, since a scene load destroys the store's objects and builds new ones.
    /// </summary>
    static StoreManager Store => Object.FindObjectOfType<StoreManager>();
    static bool Interactable(string arrow) => Find(arrow).GetComponent<Button>().interactable;

    [Fact]
    public void EntryUnlocksTheFirstBusAndShowsItInItsColour()
    {
        // Cash set before entering is shown in the store; on entry only bus 1 is unlocked, each
        // bus starts on colour 1, and the city bus is drawn yellow.
        Prefs.SetCash(750);
        Do("OnPlayBtnClick");
        Assert.Equal(("Unlocked", "Locked", "Locked"), (Prefs.GetBusUnlockStatus(1), Prefs.GetBusUnlockStatus(2), Prefs.GetBusUnlockStatus(3)));
        Assert.Equal(1, Prefs.GetCurrentBusColorNumber(3));
        Assert.Equal("750", Text("cashText"));
        Assert.True(Shown("CityBus"));
        Assert.False(Shown("SchoolBus") || Shown("Coach"));
        Assert.Equal("CityBusYellow", Store.busList[0].busBody.mainTexture.name);
        Assert.Equal("CityBusYellow", Store.busList[0].busGlass.mainTexture.name);
        Assert.False(Interactable("leftArrowBtn"));
        Assert.True(Interactable("rightArrowBtn"));
    }

    [Fact]
    public void ArrowsBrowseTheBusesToTheLastOne()
    {
        // One step right shows the locked school bus with its 1000 price, and buy takes the place
        // of select and customize.
        Do("OnPlayBtnClick", "OnChooseBusBtnClick 1");
        Assert.True(Shown("SchoolBus"));
        Assert.False(Shown("CityBus"));
        Assert.True(Shown("buyBusBtn") && Shown("busPriceBox"));
        Assert.False(Shown("selectBusBtn") || Shown("customizeBusBtn"));
        Assert.Equal("1000", Text("busPriceText"));
        // After three seconds the stat bars reach the school bus's values and the camera has
        // turned about the vertical axis.
        Do("wait 3");
        Assert.Equal(0.6f, Find("speed").GetComponent<Image>().fillAmount, 2);
        Assert.Equal(0.7f, Find("braking").GetComponent<Image>().fillAmount, 2);
        Assert.True(Find("cameraObj").transform.eulerAngles.y > 0f);

        // The third bus is the last, so the right arrow disables; two steps left return to the
        // unlocked first bus.
        Do("OnChooseBusBtnClick 1");
        Assert.False(Interactable("rightArrowBtn"));
        Assert.True(Interactable("leftArrowBtn"));
        Do("OnChooseBusBtnClick -1", "OnChooseBusBtnClick -1");
        Assert.True(Shown("selectBusBtn") && Shown("customizeBusBtn"));
        Assert.False(Shown("buyBusBtn"));
    }

    [Fact]
    public void OnlyTheVideoCallbackUnlocksABus()
    {
        Do("OnPlayBtnClick", "OnChooseBusBtnClick 1", "OnBuyBusBtnClick");
        Assert.True(Shown("CarPan"));
        // The video never answers, so the button only hides the panel; the callback sent by hand
        // unlocks bus 2 and swaps buy for select, with no scene load.
        Do("UnlockCar");
        Assert.False(Shown("CarPan"));
        Assert.Contains("[Android] CarVideo", log.ToString());
        Assert.Equal("Locked", Prefs.GetBusUnlockStatus(2));

        Find("StoreManager").SendMessage("CarVideo_CallBack");
        Assert.Equal("Unlocked", Prefs.GetBusUnlockStatus(2));
        Assert.True(Shown("selectBusBtn"));
        Assert.False(Shown("buyBusBtn"));
    }

    [Fact]
    public void CustomizeMovesTheMarkerAndSavesTheColour()
    {
        // Customizing starts with the marker under the first colour button, matching the saved
        // colour 1.
        Do("OnPlayBtnClick", "OnCustomizeBusBtnClick");
        Assert.True(Shown("customizePanel"));
        Assert.False(Shown("storePanel"));
        Assert.Equal("colorBtn1", Find("selectedColorObj").transform.parent.gameObject.name);

        // Choosing colour 3 moves the marker under and onto that button, turns body and glass
        // blue, and saves 3 for bus 1.
        Do("OnChooseBusColorBtnClick 3");
        Assert.Equal("colorBtn3", Find("selectedColorObj").transform.parent.gameObject.name);
        Assert.Equal(Find("colorBtn3").transform.position, Find("selectedColorObj").transform.position);
        Assert.Equal("CityBusBlue", Store.busList[0].busBody.mainTexture.name);
        Assert.Equal("CityBusBlue", Store.busList[0].busGlass.mainTexture.name);
        Assert.Equal(3, Prefs.GetCurrentBusColorNumber(1));
        Do("OnDoneButtonClick");
        Assert.True(Shown("storePanel"));
        Assert.False(Shown("customizePanel"));
    }

    [Fact]
    public void SelectSavesTheBusAndLoadsLevelSelection()
    {
        // With bus 2 unlocked first, select saves it as the current bus by number and name, then
        // loads level selection.
        Prefs.SetBusUnlockStatus(2, "Unlocked");
        Do("OnPlayBtnClick", "OnChooseBusBtnClick 1", "OnSelectBusBtnClick");
        Assert.Equal(2, Prefs.GetCurrentBusNumber());
        Assert.Equal("SchoolBus", Prefs.GetPlayerBus());
        Assert.Equal("LevelSelection", Engine.sceneName);
    }

    [Fact]
    public void BackKeyLeavesCustomizeThenTheStore()
    {
        // The first Escape leaves customize for the store panel within the store scene; a second
        // Escape loads the main menu.
        Do("OnPlayBtnClick", "OnCustomizeBusBtnClick", "Escape");
        Assert.True(Shown("storePanel"));
        Assert.Equal("Store", Engine.sceneName);
        Do("Escape");
        Assert.Equal("MainMenu", Engine.sceneName);
    }
}
