/*
 * Plays level selection and gameplay through the console host's commands and checks the results.
 * Tests read unlock states and race settings from the saved keys, check which panels are shown,
 * and check the timer and timeScale. They also check the race fields that the racing kit's
 * Statistics reports. Each test starts from a fresh boot with no saved keys, so level 1 is the
 * only unlocked level unless a test unlocks another first.
 */
using RGSK;
using UnityEngine;
using Xunit;

public class LevelSelectionTests : GameTest
{
    [Fact]
    public void UnlockedLevelSavesItsRaceAndLoadsGameplay()
    {
        // Play leads from the main menu to the store, and select leads from the store to level
        // selection; on a first start only level 1 is unlocked.
        Do("OnPlayBtnClick", "OnSelectBusBtnClick");
        Assert.Equal(("Unlocked", "Locked", "Locked"), (Prefs.GetLevelUnlockStatus(1), Prefs.GetLevelUnlockStatus(2), Prefs.GetLevelUnlockStatus(3)));
        Do("OnPlayLevelBtnClick 1");
        // Level 1's saved race is a circuit of one lap against two easy opponents.
        Assert.Equal(("Circuit", "Easy", 1, 2), (Prefs.GetLevelType(), Prefs.GetAIDifficulty(), Prefs.GetTotalLaps(), Prefs.GetAICount()));
        Assert.Equal("Gameplay", Engine.sceneName);
    }

    [Fact]
    public void LockedLevelOffersAVideoThatOnlyItsCallbackGrants()
    {
        Do("OnPlayBtnClick", "OnSelectBusBtnClick", "OnPlayLevelBtnClick 2");
        Assert.True(Shown("UnlockPan"));
        // The ad call never answers, so watching the video only hides the panel, leaving level 2
        // locked and the scene unchanged.
        Do("WatchVideo");
        Assert.False(Shown("UnlockPan"));
        Assert.Contains("[Android] LevelVideo", log.ToString());
        Assert.Equal("Locked", Prefs.GetLevelUnlockStatus(2));
        Assert.Equal("LevelSelection", Engine.sceneName);

        // The callback is sent by hand in place of the ad service's answer. After settling, level
        // 2 is unlocked, its sprint of two laps against three medium opponents is saved, and
        // Gameplay is loaded.
        Find("LevelsManager").SendMessage("LevelVideo_CallBack");
        Host.Settle();
        Assert.Equal("Unlocked", Prefs.GetLevelUnlockStatus(2));
        Assert.Equal(("Sprint", "Medium", 2, 3), (Prefs.GetLevelType(), Prefs.GetAIDifficulty(), Prefs.GetTotalLaps(), Prefs.GetAICount()));
        Assert.Equal("Gameplay", Engine.sceneName);
    }

    [Fact]
    public void BackKeyLoadsTheStore()
    {
        // Escape in level selection goes back to the store, not the main menu.
        Do("OnPlayBtnClick", "OnSelectBusBtnClick", "Escape");
        Assert.Equal("Store", Engine.sceneName);
    }
}

public class GameplayTests : GameTest
{
    /// <summary>
    /// Unlocks the level in the saved keys first, so that any level can be entered from level
    /// selection.
    /// </summary>
    void Play(int level)
    {
        Prefs.SetLevelUnlockStatus(level, "Unlocked");
        Do("OnPlayBtnClick", "OnSelectBusBtnClick", "OnPlayLevelBtnClick " + level);
    }

    /// <summary>
    /// The player's race statistics, whose fields the set commands write and the tests read.
    /// </summary>
    static Statistics Player => Find("Player").GetComponent<Statistics>();

    [Fact]
    public void StartShowsTheLevelItsTimeAndThenItsObjective()
    {
        Play(2);
        Assert.False(Find("menuMusicSource").GetComponent<AudioSource>().isPlaying);
        Assert.True(Shown("Level2"));
        Assert.False(Shown("Level1") || Shown("Level3"));
        // Level 2 grants 800 cash and a two-minute timer.
        Assert.Equal(800, GameManager.levelCash);
        Assert.Equal("02:00", Text("timerText"));
        // The objective panel appears between 1.5 and 2 seconds into the level and holds timeScale
        // at 0 until StartRace.
        Do("wait 1.5");
        Assert.False(Shown("objectivePanel"));
        Do("wait 0.5");
        Assert.True(Shown("objectivePanel"));
        Assert.Equal("Two laps of the harbour before the ferry leaves.", Text("objectiveText"));
        Assert.Equal(0f, Time.timeScale);
        Do("StartRace");
        Assert.False(Shown("objectivePanel"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TimerCountsDownShowsTipsAndFailsTheLevelAtTheEnd()
    {
        Play(1);
        Do("wait 2", "StartRace", "wait 5");
        Assert.Equal("01:30", Text("timerText"));
        // Once raceStarted is set, the tips panel appears between 18.5 and 19.5 seconds later and
        // pauses time until Yes.
        Do("set RaceManager.raceStarted true", "wait 18.5");
        Assert.False(Shown("TipsPan"));
        Do("wait 1");
        Assert.True(Shown("TipsPan"));
        Assert.Contains("70", Text("TipsText"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("[Android] ChaPing", log.ToString());
        Do("Yes");
        Assert.False(Shown("TipsPan"));
        Assert.Equal(1f, Time.timeScale);

        // The level is failed and the player's race is finished only within the last second
        // waited, not before.
        Do("wait 34", "Yes", "wait 34");
        Assert.False(GameManager.isLevelFailed || Player.finishedRace);
        Do("wait 1");
        Assert.True(GameManager.isLevelFailed && Player.finishedRace);
    }

    [Fact]
    public void BusPicksUpTheStationsPassengersWhenGoingTheRightWay()
    {
        Play(1);
        var station = Object.FindObjectOfType<BusStation>();
        // A station holds two or three passengers, all of them active at first.
        Assert.InRange(station.numOfPassengers, 2, 3);
        Assert.Equal(station.numOfPassengers, System.Array.FindAll(station.passengersList, p => p.activeSelf).Length);
        Do("PickupPassenger");
        Assert.False(Shown("passenger1"));
        Assert.False(Find("passenger1").GetComponent<Passenger>().passengerCollider.enabled);

        // Going the wrong way, touching the pickup trigger picks up nobody. Going the right way
        // picks up every passenger at the station and switches off its passengers, trigger and
        // collider.
        Do("set Player.goingWrongway true", "touch PickPassenger");
        Assert.Equal(0, Find("Player").GetComponent<PickPassengers>().numberOfPassengersPicked);
        Do("set Player.goingWrongway false", "touch PickPassenger");
        Assert.Equal(station.numOfPassengers, Find("Player").GetComponent<PickPassengers>().numberOfPassengersPicked);
        Assert.False(Shown("passengers") || Shown("pickupTrigger") || station.pickupCollider.enabled);
    }

    // The button to the next level starts shown, so that hiding it shows.
    [Theory]
    [InlineData(1, 1, "0.5", false, true, 500, "Unlocked", true)] // first place
    [InlineData(1, 2, "0.5", false, false, 0, "Locked", true)] // another place
    [InlineData(3, 1, "0.5", false, false, 1200, "", true)] // first place on the last level
    [InlineData(1, 1, "0.5", true, true, 0, "Locked", false)] // going the wrong way
    [InlineData(1, 1, "0", false, true, 0, "Locked", true)] // the race not yet started
    public void FinishLine(int level, int rank, string completion, bool wrongWay, bool next, int cash, string nextLevel, bool finished)
    {
        // First place on level 1 pays 500 and unlocks level 2, and any other place hides the next
        // button and pays nothing. First place on level 3 pays 1200, hides the button and unlocks
        // no level after it. Going the wrong way leaves the race unfinished, and zero completion
        // finishes the race but pays and unlocks nothing.
        Play(level);
        Find("nextBtn").SetActive(true);
        Do($"set Player.rank {rank}", $"set Player.raceCompletion {completion}", $"set Player.goingWrongway {wrongWay}", "touch FinishLine");
        Assert.Equal(next, Shown("nextBtn"));
        Assert.Equal(cash, Prefs.GetCash());
        Assert.Equal(nextLevel, Prefs.GetLevelUnlockStatus(level + 1));
        Assert.Equal(finished, Player.finishedRace);
    }

    [Fact]
    public void BrakeZonesAreDrawnAsRedCubesInTheirOwnSpace()
    {
        Play(1);
        // Clears cubes drawn earlier, so only this gizmos command's drawing is counted.
        Gizmos.cubes.Clear();
        Do("gizmos");
        var zones = Object.FindObjectOfType<RCC_AIBrakeZonesContainer>().brakeZones;
        // Each of the two brake zones is drawn as one red cube with alpha 0.25. The cube is
        // centred at the zone's own origin, sized by its box collider and placed by its
        // local-to-world matrix; differing matrices show each zone is drawn in its own space.
        Assert.Equal(2, Gizmos.cubes.Count);
        for (int i = 0; i < zones.Count; i++)
        {
            Assert.Equal((zones[i].localToWorldMatrix, new Color(1f, 0f, 0f, 0.25f), Vector3.zero, zones[i].GetComponent<BoxCollider>().size), Gizmos.cubes[i]);
        }
        Assert.NotEqual(Gizmos.cubes[0].matrix, Gizmos.cubes[1].matrix);
        // The first brake zone's target speed is 50.
        Assert.Equal(50f, zones[0].GetComponent<RCC_AIBrakeZone>().targetSpeed);
    }
}
