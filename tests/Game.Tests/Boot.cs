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
        // A start is a new process: the store that the purchaser keeps in its statics is not started yet.
        typeof(Purchaser).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder ?? NewDataFolder());
        // LAN discovery sends only to this machine.
        Environment.SetEnvironmentVariable("UNITY_BROADCAST_ADDRESS", "127.0.0.1");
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

    /// <summary>The animator's controller enters a state: its BehaviourCallbacks are told.</summary>
    public static void Enter(Animator animator, string state)
    {
        animator.Play(state);
        animator.GetBehaviour<BehaviourCallbacks>().OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
    }

    public static Sprite Icon()
    {
        return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
    }

    /// <summary>The map's level window.</summary>
    public static NewLevelWin LevelWindow()
    {
        var go = new GameObject("NewLevelWin");
        go.SetActive(false);
        go.AddComponent<Animator>().AddBehaviour<BehaviourCallbacks>();
        var win = go.AddComponent<NewLevelWin>();
        win.blocker = Child<UnityEngine.UI.Image>(go, "Blocker");
        win.Icon = Child<UnityEngine.UI.Image>(go, "Icon");
        win.Reward = Child<UnityEngine.UI.Text>(go, "Reward");
        win.LevelText = Child<UnityEngine.UI.Text>(go, "LevelText");
        win.Description = Child<UnityEngine.UI.Text>(go, "Description");
        win.VideoIcon = Icon();
        win.PenaltyIcon = Icon();
        win.TrainingIcon = Icon();
        win.MatchIcon = Icon();
        win.LeagueIcon = Icon();
        win.LockedIcon = Icon();
        go.SetActive(true);
        return win;
    }

    /// <summary>A level button of the map, two levels below its world.</summary>
    public static ButtonIndex LevelButton(int index)
    {
        if (!UnityEngine.Object.FindObjectOfType<ButtonsMaterial>())
            new GameObject("ButtonsMaterial").AddComponent<ButtonsMaterial>();
        var world = new GameObject("Prehistoria");
        var levels = new GameObject("Levels");
        levels.transform.SetParent(world.transform);
        var go = new GameObject("Level" + index);
        go.SetActive(false);
        go.transform.SetParent(levels.transform);
        Child<MeshRenderer>(go, "Icon");
        var button = go.AddComponent<ButtonIndex>();
        button.Index = index;
        button.group = new UnityEngine.Audio.AudioMixerGroup();
        button.StarsPrefab = new GameObject("Stars");
        go.SetActive(true);
        return button;
    }

    /// <summary>The player clicks the level, then Play; the window's controller goes in and out.</summary>
    public static void Play(NewLevelWin win, ButtonIndex button)
    {
        win.ShowNewLevel(button);
        Enter(win.animator, "OnEnter");
        win.OnPressPlay();
        Enter(win.animator, "OnHidden");
    }

    /// <summary>The shop screen's inspector fields, with one element selling the item.</summary>
    public static void ShopInspector(NewShopScr shop, string itemName, string itemType)
    {
        GameObject go = shop.gameObject;
        shop.ItemName = Child<UnityEngine.UI.Text>(go, "ItemName");
        shop.ItemDescription = Child<UnityEngine.UI.Text>(go, "ItemDescription");
        shop.ItemPrize = Child<UnityEngine.UI.Text>(go, "ItemPrize");
        shop.ItemPrize2 = Child<UnityEngine.UI.Text>(go, "ItemPrize2");
        shop.ItemAvaible = Child<UnityEngine.UI.Text>(go, "ItemAvaible");
        shop.Quantity = Child<UnityEngine.UI.Text>(go, "Quantity");
        shop.ItemPhoto = Child<UnityEngine.UI.Image>(go, "ItemPhoto");
        shop.Selection = Child<UnityEngine.UI.Image>(go, "Selection").transform;
        shop.BuyButton = Child<UnityEngine.UI.Button>(go, "Buy");
        var element = Child<UnityEngine.UI.Button>(go, itemName);
        element.gameObject.AddComponent<UnityEngine.UI.Image>();
        element.gameObject.AddComponent<OnHighLighted>();
        element.gameObject.AddComponent<ShopElement>().item = new ShopItem(itemName, itemType, 0, "", "", 0, false);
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
