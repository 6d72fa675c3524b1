using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game from the console host's boot scene, as a first start with no saved keys, and plays it
// through the host's commands; the stand-ins' lines go to the log.
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        // One key file per test process, emptied before each test, so every test begins as a first
        // start.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), $"BusGameTests-{Environment.ProcessId}.txt");
        PlayerPrefs.DeleteAll();
        Start();
    }

    // A start of the program: the engine begins anew and the saved keys are read from their file.
    protected void Start()
    {
        Engine.Reset();
        Engine.Log = log;
        // The path is set again unchanged so that the keys are read back from the file, as at a
        // real start.
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Host.Boot();
    }

    /// <summary>
    /// Each constructor empties the file anyway; this only removes it when the test ends.
    /// </summary>
    public void Dispose() => File.Delete(PlayerPrefs.FilePath);

    protected static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Host.Execute(command);
        }
    }

    protected static PlayerPrefsManager Prefs => PlayerPrefsManager.GetInstance;
    protected static GameObject Find(string name) => Host.Find(name);
    protected static bool Shown(string name) => Find(name).activeInHierarchy;
    protected static string Sprite(string name) => Find(name).GetComponent<Image>().sprite.name;
    protected static string Text(string name) => Find(name).GetComponent<Text>().text;
}
