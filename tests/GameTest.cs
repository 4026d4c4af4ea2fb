using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a new world over its own PlayerPrefs file, records the game's log, and fails
// when the game threw.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    readonly List<string> _exceptions = new List<string>();
    readonly string _prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        PlayerPrefs.FilePath = _prefs;
        Application.logToConsole = false;
        Application.logMessageReceived = (message, stack, type) =>
        {
            Log.Add(message);
            if (type == LogType.Exception) _exceptions.Add(message);
        };
        YPurchaseBridge.PayForTests(false);
        SceneKit.NewWorld();
    }

    // A second start of the game over the same saved values.
    protected MainScene Restart(Action<MainScene> addScenes = null)
    {
        PlayerPrefs.FilePath = _prefs;
        SceneKit.NewWorld();
        return MainScene.Build(addScenes);
    }

    // The main scene with one mini-game scene, opened as the menu's cloud would open it.
    protected static MainScene Open<T>(Func<MainScene, T> build, out T scene)
    {
        T built = default;
        var main = MainScene.Build(m => built = build(m));
        scene = built;
        main.Holder.OpenScene();
        return main;
    }

    // The last stage is done: the level ends at SceneHolder.LevelDone, the menu comes back and the
    // scene is put away.
    protected void AssertLevelDone(MainScene main, GameObject scene)
    {
        Assert.True(Engine.RunUntil(() => Log.Contains("LevelDone"), 10));
        Assert.True(Engine.RunUntil(() => main.Menu.activeSelf, 10));
        Assert.False(scene.activeSelf);
        Assert.Single(Log, line => line == "LevelDone");
    }

    public void Dispose()
    {
        File.Delete(_prefs);
        Assert.True(_exceptions.Count == 0, string.Join("\n", _exceptions));
    }
}
