using System;
using System.IO;
using UnityEngine;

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
}
