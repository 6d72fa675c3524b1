// The game's scenes, built in code in place of the engine's scene files, with made-up data: the boot scene and the
// four scenes that the scripts load by name. Each object is named after the field that holds it.
using System;
using System.Linq;
using System.Reflection;
using RGSK;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Engine.Load looks these up by name after destroying every object that DontDestroyOnLoad did
    /// not keep, so each builder starts from a scene that holds only kept objects.
    /// </summary>
    public static void Register()
    {
        Engine.scenes["Boot"] = Boot;
        Engine.scenes["MainMenu"] = MainMenu;
        Engine.scenes["Store"] = Store;
        Engine.scenes["LevelSelection"] = LevelSelection;
        Engine.scenes["Gameplay"] = Gameplay;
    }

    static void Boot()
    {
        // Engine.Kept follows the parent chain, so if a script keeps Managers, its two audio
        // children survive scene loads with it.
        var managers = new GameObject("Managers");
        var sound = managers.AddComponent<SoundManager>();
        sound.buttonClickSource = Child("buttonClickSource", managers).AddComponent<AudioSource>();
        sound.menuMusicSource = Child("menuMusicSource", managers).AddComponent<AudioSource>();
        managers.AddComponent<PlayerPrefsManager>();
    }

    static void MainMenu()
    {
        // Manager makes one object for each public field of MainMenuManager. The layout then nests
        // settingsPanel and quitPanel in menuPanel, and the settings buttons and slider in
        // settingsPanel, so hiding a panel hides everything inside it.
        Manager<MainMenuManager>("menuPanel: settingsPanel quitPanel; loadingPanel: loadingBar; settingsPanel: gameVolSlider"
            + " touchControlBtn tiltControlBtn steeringControlBtn lowQualityBtn defaultQualityBtn highQualityBtn");
    }

    static void Store()
    {
        // Nesting puts the stat objects, the price box and the buttons inside storePanel, and
        // busPriceText inside busPriceBox, which itself sits under storePanel.
        var store = Manager<StoreManager>("storePanel: cashText leftArrowBtn rightArrowBtn selectBusBtn buyBusBtn customizeBusBtn"
            + " busPriceBox notEnoughCashPanel speed acceleration handling braking; busPriceBox: busPriceText;"
            + " customizePanel: selectedColorObj; loadingPanel: loadingBar");
        // CarPan starts inactive, so neither it nor anything under it is printed or found by
        // active-only searches until a script shows it.
        store.CarPan.SetActive(false);
        // Range(1, 3) yields 1, 2 and 3, so the buttons are colorBtn1 to colorBtn3 inside
        // customizePanel.
        store.colorsBtn = Enumerable.Range(1, 3).Select(i => Child("colorBtn" + i, store.customizePanel)).ToArray();
        for (int i = 0; i < store.colorsBtn.Length; i++)
        {
            // The buttons sit 100 units apart along x, at 0, 100 and 200.
            store.colorsBtn[i].transform.position = new Vector3(100f * i, 0f, 0f);
        }
        // Prices rise from 0 to 2500; the four stats are fractions between 0 and 1.
        store.busList = new[]
        {
            Bus("CityBus", 0, 0.5f, 0.4f, 0.6f, 0.5f),
            Bus("SchoolBus", 1000, 0.6f, 0.5f, 0.5f, 0.7f),
            Bus("Coach", 2500, 0.9f, 0.7f, 0.4f, 0.6f),
        };
    }

    /// <summary>
    /// Each bus gets its own root object, which appears in the printed scene and is destroyed on
    /// the next load. It also gets two materials and three colour textures named bus then colour,
    /// such as CityBusYellow. Materials and textures are not GameObjects, so they never appear
    /// among the scene's objects, and the materials start with no main texture.
    /// </summary>
    static Bus Bus(string name, int price, float topSpeed, float acceleration, float handling, float braking) => new Bus
    {
        busName = name,
        busObj = new GameObject(name),
        busBody = new Material { name = name + "Body" },
        busGlass = new Material { name = name + "Glass" },
        bus_price = price,
        topSpeed = topSpeed,
        acceleration = acceleration,
        handling = handling,
        braking = braking,
        colors = new[] { "Yellow", "Red", "Blue" }.Select(colour => new Texture { name = name + colour }).ToArray(),
    };

    static void LevelSelection()
    {
        var levels = Manager<LevelsManager>("loadingPanel: loadingBar");
        levels.UnlockPan.SetActive(false);
        // Each level button is a Button on its own child of levelSelectionPanel. Buttons start
        // interactable, so the print marks one " (off)" only after a script disables it.
        levels.levelBtns = Enumerable.Range(1, 3).Select(i => Child("levelBtn" + i, levels.levelSelectionPanel).AddComponent<Button>()).ToArray();
        // The names Downtown, Harbour and Hills match the Gameplay scene's levels at the same
        // indexes. Laps run from 1 to 3 and opponents from 2 to 4.
        levels.levels = new[]
        {
            new LevelsData { levelName = "Downtown", raceType = RaceManager.RaceType.Circuit, aiDifficulty = OpponentControl.AiDifficulty.Easy, laps = 1, aiCount = 2 },
            new LevelsData { levelName = "Harbour", raceType = RaceManager.RaceType.Sprint, aiDifficulty = OpponentControl.AiDifficulty.Medium, laps = 2, aiCount = 3 },
            new LevelsData { levelName = "Hills", raceType = RaceManager.RaceType.TimeTrial, aiDifficulty = OpponentControl.AiDifficulty.Hard, laps = 3, aiCount = 4 },
        };
    }

    static void Gameplay()
    {
        var game = Manager<GameManager>("objectivePanel: objectiveText; TipsPan: TipsText");
        game.TipsPan.SetActive(false);
        // Each level has a root object, Level1 to Level3, with a timer of 90, 120 or 150 seconds
        // and a reward of 500, 800 or 1200.
        game.levels = new[]
        {
            new Levels { levelName = "Downtown", levelObj = new GameObject("Level1"), levelObjective = "Pick up the passengers at the station and cross the finish line.", levelTimer = 90f, levelRewardCash = 500 },
            new Levels { levelName = "Harbour", levelObj = new GameObject("Level2"), levelObjective = "Two laps of the harbour before the ferry leaves.", levelTimer = 120f, levelRewardCash = 800 },
            new Levels { levelName = "Hills", levelObj = new GameObject("Level3"), levelObjective = "Beat the coaches over the hills.", levelTimer = 150f, levelRewardCash = 1200 },
        };

        new GameObject("RaceManager").AddComponent<RaceManager>();
        // Host's touch command finds this object by the name Player.
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<Statistics>();
        player.AddComponent<ProgressTracker>();
        player.AddComponent<PickPassengers>();
        var raceUI = new GameObject("RaceUI").AddComponent<RaceUI>();
        raceUI.nextBtn = Child("nextBtn", raceUI.gameObject);
        raceUI.nextBtn.SetActive(false);

        var station = new GameObject("BusStation").AddComponent<BusStation>();
        station.passengers = Child("passengers", station.gameObject);
        station.passengersList = Enumerable.Range(1, 4).Select(i => Child("passenger" + i, station.passengers)).ToArray();
        foreach (var passenger in station.passengersList)
        {
            // Inactive passengers are left out of Engine's active behaviours, so their Passenger
            // scripts neither wake nor update until something activates them.
            passenger.SetActive(false);
            passenger.AddComponent<Passenger>().passengerCollider = passenger.AddComponent<Collider>();
        }
        // "touch PickPassenger" finds this object by its tag, and its BoxCollider is the collider
        // passed to the player's OnTriggerEnter; "touch FinishLine" does the same with the finish
        // line below.
        var pickup = Child("pickupTrigger", station.gameObject);
        pickup.tag = "PickPassenger";
        station.pickupCollider = pickup.AddComponent<BoxCollider>();
        new GameObject("finishLine") { tag = "FinishLine" }.AddComponent<BoxCollider>();

        var brakeZones = new GameObject("brakeZones").AddComponent<RCC_AIBrakeZonesContainer>();
        foreach (var (position, size) in new[] { (new Vector3(40f, 0f, 10f), new Vector3(8f, 4f, 20f)), (new Vector3(-60f, 0f, 90f), new Vector3(12f, 4f, 6f)) })
        {
            // The count is read before the zone is added, so the names are brakeZone1 and
            // brakeZone2 and the turns below are 0 and 90 degrees; the print shows the second zone
            // as turned 90°.
            var zone = Child("brakeZone" + (brakeZones.brakeZones.Count + 1), brakeZones.gameObject);
            zone.transform.position = position;
            zone.transform.Rotate(0f, 90f * brakeZones.brakeZones.Count, 0f);
            zone.AddComponent<BoxCollider>().size = size;
            zone.AddComponent<RCC_AIBrakeZone>();
            brakeZones.brakeZones.Add(zone.transform);
        }
        // Only the second zone gets a target speed of 30; the first keeps RCC_AIBrakeZone's own
        // starting value.
        brakeZones.brakeZones[1].GetComponent<RCC_AIBrakeZone>().targetSpeed = 30f;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    // The scene's manager, with one object for each of its public engine fields, named after the field, and a
    // sprite for each sprite field; the layout "parent: child child; ..." puts objects inside others.
    static T Manager<T>(string layout) where T : MonoBehaviour
    {
        // The manager's object is named after its type, such as StoreManager.
        var manager = new GameObject(typeof(T).Name).AddComponent<T>();
        foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(Sprite))
            {
                field.SetValue(manager, new Sprite { name = field.Name });
            }
            else if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(manager, new GameObject(field.Name));
            }
            else if (field.FieldType.IsSubclassOf(typeof(Component)) && field.FieldType.Namespace.StartsWith("UnityEngine"))
            {
                field.SetValue(manager, new GameObject(field.Name).AddComponent(field.FieldType));
            }
        }
        // ToDictionary throws on a repeated name, so every object alive at this point, including
        // objects kept from earlier scenes, must have a distinct name.
        var objects = Engine.Objects.ToDictionary(o => o.name);
        foreach (var group in layout.Split(';'))
        {
            var parts = group.Split(':');
            // Groups take the form "parent: child child". RemoveEmptyEntries drops the blanks left
            // by the space after the colon, and a name with no object throws KeyNotFoundException.
            foreach (var child in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                objects[child].transform.SetParent(objects[parts[0].Trim()].transform);
            }
        }
        return manager;
    }
}
