/*
 * Base class for the end-to-end tests. The constructor resets the engine, points saves at a new
 * temporary folder, fixes the Play Games and LANG variables and captures the console; Dispose
 * leaves any room, resets again and restores the console. Tests drive the scene through Start or
 * StartOfflineMatch, then Tap, Drag and Run, and read it back with Find, Shown and TextOf. Save
 * and Saved handle player.dat in that folder with BinaryFormatter. Parallel runs are off because
 * the engine, console and environment variables are shared by the whole process.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the scene that example/ builds on a fresh engine, with its own save folder, and drives it
// with taps, drags and fixed frames. The console's output is kept in `log`.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A new folder per test instance, named by a GUID without dashes, so saves from different
    /// tests never meet.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "fight-tests", Guid.NewGuid().ToString("N"));
    protected readonly StringWriter log = new StringWriter();
    protected GameController game;
    /// <summary>
    /// Field initialisers run before the constructor body, so this holds the real console before it
    /// is swapped for log.
    /// </summary>
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Engine.Reset();
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("PLAYGAMES_PLAYER", null);
        Environment.SetEnvironmentVariable("PLAYGAMES_ROOM", "localhost:47199");
        // English by default; a test that wants Russian sets LANG again before calling Start.
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        Console.SetOut(log);
    }

    // Starts the game; a saved player (not first time) skips the tutorial.
    protected void Start(bool firstTime = false, int energy = 5, string player = null)
    {
        Environment.SetEnvironmentVariable("PLAYGAMES_PLAYER", player);
        if (!firstTime)
        {
            var saved = new PlayerData();
            saved.persistent.firstTime = false;
            saved.energy.Value = energy;
            Save(saved);
        }
        Relaunch();
    }

    // The app started again on what it saved.
    protected void Relaunch()
    {
        // Resetting first drops everything from the previous build; Run(1.5f) then gives the fresh
        // scene about 30 frames of 0.05 s.
        Engine.Reset();
        game = GameScene.Build();
        Run(1.5f);
    }

    protected void StartOfflineMatch(string skin)
    {
        Start();
        Tap("PlayButton");
        Tap("OfflineButton");
        Tap(skin);
        Run(3);
    }

    protected void Save(PlayerData player)
    {
        using (var file = File.Create(Path.Combine(dataPath, "player.dat")))
        {
            new BinaryFormatter().Serialize(file, player);
        }
    }

    protected PlayerData Saved()
    {
        using (var file = File.OpenRead(Path.Combine(dataPath, "player.dat")))
        {
            return (PlayerData)new BinaryFormatter().Deserialize(file);
        }
    }

    /// <summary>
    /// Runs fixed-length frames until the summed time reaches seconds: Run(0.5f) is about 10
    /// frames, and Run(1795, 1) is exactly 1795.
    /// </summary>
    protected static void Run(float seconds, float step = 0.05f)
    {
        for (float time = 0; time < seconds; time += step)
        {
            Engine.Frame(step);
        }
    }

    protected static GameObject Find(string name)
    {
        return Engine.Find(name);
    }

    protected static bool Shown(string name)
    {
        var found = Engine.Find(name);
        return found != null && found.activeInHierarchy;
    }

    protected static void Tap(string name)
    {
        Assert.True(Shown(name), name + " is not on the screen");
        Engine.Tap(Engine.Find(name));
        Run(0.5f);
    }

    protected static void Drag(string name, float value)
    {
        Assert.True(Shown(name), name + " is not on the screen");
        // The stub Slider clamps into its range, so Drag(name, 10) lands on the maximum when that
        // is below 10; the release then sends pointer-up.
        Engine.Find(name).GetComponent<Slider>().value = value;
        Engine.Release(Engine.Find(name));
        Run(0.1f);
    }

    protected static string TextOf(string name)
    {
        return Engine.Find(name).GetComponentInChildren<Text>().text;
    }

    public virtual void Dispose()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        Engine.Reset();
        Console.SetOut(console);
    }
}
