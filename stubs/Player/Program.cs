// Stand-in of the Unity player: builds the first scene (LoadingAssetBundles) and runs the frame loop.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 600;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--frames")
                frames = int.Parse(args[i + 1]);

        LoadingAssetBundlesScene.Build();
        for (int i = 0; i < frames && !StandInLoop.QuitRequested; i++)
        {
            StandInLoop.RunFrames(1);
            // Gives the web requests, which answer in real time, a moment between frames.
            System.Threading.Thread.Sleep(1);
        }
        Debug.Log("Player: stopped after " + StandInLoop.Frame + " frames");
        return 0;
    }
}
