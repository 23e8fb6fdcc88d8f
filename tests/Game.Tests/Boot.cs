using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Starts the first scene as the player does, in a persistent data folder of its own.</summary>
public static class Boot
{
    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Boots until the loader animator is told "loaded"; returns that animator.</summary>
    public static Animator Run(string dataFolder = null)
    {
        StandInLoop.Reset();
        // The device's language, which a first start takes as the game's: English on every machine.
        System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en");
        StoryModeData.Singleton = null;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder ?? NewDataFolder());
        LoadingAssetBundlesScene.Build();
        Animator loader = UnityEngine.Object.FindObjectOfType<AssetBundleLoaderMgr>().loadingAnimator;
        for (int i = 0; i < 3000 && !loader.GetBool("loaded"); i++)
        {
            StandInLoop.RunFrames(1);
            System.Threading.Thread.Sleep(1);
        }
        return loader;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>Runs the action; an exception that the engine logged (as Unity would) fails the test.</summary>
    public static void NoException(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); console.Write(log.ToString()); }
        Assert.DoesNotContain("Exception: ", log.ToString());
    }
}
