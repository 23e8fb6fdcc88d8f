/*
 * Exercises the coin economy and the story's lives after a real boot: buying shop items and lives,
 * the timed return of lost lives, the daily reward, and the two resets. Screens are built inactive
 * with their animator and fields, then activated and given a frame. Results are read back from the
 * saves. The inventory is taken from PlayerPrefs and StoryModeData is reloaded, so each check
 * shows what a restart would see.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Boot;

/// <summary>Jobs 11, 12, 13 and 15: the shop with coins, lives, the daily reward, the reset of the story and the cache.</summary>
public class ShopAndLivesTests
{
    // The menu scene's BaseScene, which holds the scene's MessageBox.
    static void MenuScene()
    {
        new GameObject("Scene").AddComponent<BaseScene>().AutoSelectButton = false;
    }

    // A screen or window as the scene holds it: inactive until its inspector fields are set, with its animator.
    static GameObject Window(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<Animator>().AddBehaviour<BehaviourCallbacks>();
        return go;
    }

    static NewShopScr ShopScreen(string itemName, string itemType)
    {
        GameObject go = Window("Shop");
        var shop = go.AddComponent<NewShopScr>();
        ShopInspector(shop, itemName, itemType);
        go.SetActive(true);
        StandInLoop.RunFrames(1);
        return shop;
    }

    static InventoryData SavedInventory()
    {
        // Reads the inventory saved under "UserInventory", passed through
        // EncryptionMgr.DecrypthTripleDes before JSON parsing, so the saved copy is checked rather
        // than the one in memory.
        return JsonUtility.FromJson<InventoryData>(EncryptionMgr.DecrypthTripleDes(PlayerPrefs.GetString("UserInventory")));
    }

    static StoryModeData SavedStory()
    {
        // Clearing the singleton makes the next read of Singleton give a story read back from the
        // save. Later uses of Singleton in the test see that new object.
        StoryModeData.Singleton = null;
        return StoryModeData.Singleton;
    }

    [Fact]
    public void CoinsBuyTheChosenQuantityAndTooFewCoinsAreRefused()
    {
        Boot.Run();
        MenuScene();
        NewShopScr shop = ShopScreen("Freezer_PowerUp", "POWER_UP");
        // With 50 coins and one press of More, two Freezer items leave 10 coins, so each costs 20.
        UserInventory.Singleton.InventoryData.VirtualMoney = 50;

        shop.OnPressMore();
        shop.OnPressBuy();
        ShopItem bought = SavedInventory().shop.HasSomeOne(new ShopItem("Freezer_PowerUp", "POWER_UP", 0, "", "", 0, false));
        Assert.Equal(2, bought.Number);
        Assert.Equal(10, SavedInventory().VirtualMoney);

        // The quantity stays at two, so 10 coins fall short of 40 and nothing changes.
        shop.OnPressBuy();
        Assert.Equal(10, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Equal(2, UserInventory.Singleton.InventoryData.shop.ShopItems[0].Number);

        UserInventory.Singleton.InventoryData.VirtualMoney = 40;
        shop.OnPressBuy();
        // With 40 coins the same two are bought and added to the saved stack: one entry of 4, not
        // a second entry.
        Assert.Equal(4, Assert.Single(SavedInventory().shop.ShopItems).Number);
    }

    [Fact]
    public void LostLevelsTakeLivesThatComeBackWithTimeUpToTheMax()
    {
        Boot.Run();
        MenuScene();
        // A life comes back every 20 minutes.
        Assert.Equal(20, LivesMgr.numMinutsperLive);
        LivesMgr.RemoveOneLive();
        string firstLoss = StoryModeData.Singleton.livesData.LastLostLive;
        LivesMgr.RemoveOneLive();
        Assert.Equal(1, SavedStory().livesData.nLives);
        // Two losses from full lives leave one. The second loss keeps the first loss's time, so
        // the refill clock runs from the first.
        Assert.Equal(firstLoss, StoryModeData.Singleton.livesData.LastLostLive);

        // A lives manager whose two Text children are its counter and its timer.
        var mgr = new GameObject("Lives").AddComponent<LivesMgr>();
        mgr.Lives = Child<Text>(mgr.gameObject, "Lives");
        mgr.Timmming = Child<Text>(mgr.gameObject, "Timming");
        // For a loss 25 minutes ago, one 20-minute life has come back (1 to 2). The next is due at
        // 40 minutes, 15 from now, and test time may take up to a minute off that.
        StoryModeData.Singleton.livesData.LastLostLive = DateTime.Now.AddMinutes(-25).ToString();
        StandInLoop.RunFrames(1);
        Assert.Equal(2, SavedStory().livesData.nLives);
        Assert.Equal("2", mgr.Lives.text);
        Assert.InRange(TimeSpan.Parse(mgr.Timmming.text).TotalSeconds, 14 * 60, 15 * 60);

        // Ten hours covers every refill, so lives cap at MaxLives, the loss time is cleared and
        // the timer text is empty.
        StoryModeData.Singleton.livesData.LastLostLive = DateTime.Now.AddHours(-10).ToString();
        StandInLoop.RunFrames(1);
        Assert.Equal(StoryModeData.MaxLives, SavedStory().livesData.nLives);
        Assert.Empty(StoryModeData.Singleton.livesData.LastLostLive);
        Assert.Equal("3", mgr.Lives.text);
        Assert.Equal("", mgr.Timmming.text);
    }

    [Fact]
    public void LivesAreBoughtWithCoinsUpToTheMax()
    {
        Boot.Run();
        MenuScene();
        GameObject go = Window("BuyLives");
        var buy = go.AddComponent<BuyLives>();
        buy.ScreenMgr = new GameObject("ScreenManager").AddComponent<ScreenManager>();
        buy.ScreenMgr.LoadOnStart = false;
        go.SetActive(true);
        StandInLoop.RunFrames(1);
        LivesMgr.RemoveOneLive();
        LivesMgr.RemoveOneLive();
        UserInventory.Singleton.InventoryData.VirtualMoney = 40;

        // Option 1 buys one life for 10 coins: lives go from 1 to 2 and coins from 40 to 30.
        buy.OnPressBuy(1);
        Assert.Equal(2, SavedStory().livesData.nLives);
        Assert.Equal(30, SavedInventory().VirtualMoney);

        // Option 0 fills to the max and costs 25 here, so 30 coins leave 5.
        buy.OnPressBuy(0);
        Assert.Equal(StoryModeData.MaxLives, SavedStory().livesData.nLives);
        Assert.Equal(5, SavedInventory().VirtualMoney);

        LivesMgr.RemoveOneLive();
        // 5 coins are short of the 10 a life costs, so lives and coins stay as they were.
        buy.OnPressBuy(1);
        Assert.Equal(2, SavedStory().livesData.nLives);
        Assert.Equal(5, SavedInventory().VirtualMoney);

        UserInventory.Singleton.InventoryData.VirtualMoney = 20;
        buy.OnPressBuy(1);
        // The first press fills to the max. The second, made at the max, must not push lives past
        // it.
        buy.OnPressBuy(1);
        Assert.Equal(StoryModeData.MaxLives, SavedStory().livesData.nLives);
    }

    /// <summary>The lives counter's screen manager shows the buy screen, as its OnPressBuy has it load.</summary>
    static BuyLives OpenBuyLives(ScreenManager screens)
    {
        GameObject go = Window("BuyLives");
        var buy = go.AddComponent<BuyLives>();
        buy.ScreenMgr = screens;
        // currentScreen is set to the buy screen as if the manager had loaded it. Then Show and
        // two frames open it.
        screens.currentScreen = buy;
        go.SetActive(true);
        buy.Show();
        StandInLoop.RunFrames(2);
        return buy;
    }

    [Fact]
    public void TheBuyLivesScreenClosesOnceTheLivesAreFull()
    {
        Boot.Run();
        MenuScene();
        var mgr = new GameObject("Lives").AddComponent<LivesMgr>();
        mgr.Lives = Child<Text>(mgr.gameObject, "Lives");
        mgr.Timmming = Child<Text>(mgr.gameObject, "Timming");
        mgr.mgr = new GameObject("ScreenManager").AddComponent<ScreenManager>();
        mgr.mgr.LoadOnStart = false;
        LivesMgr.RemoveOneLive();
        BuyLives buy = OpenBuyLives(mgr.mgr);
        Assert.True(buy.animator.GetBool("Show"));

        // A loss ten hours ago refills every life, and the lives manager is then expected to hide
        // the buy screen.
        StoryModeData.Singleton.livesData.LastLostLive = DateTime.Now.AddHours(-10).ToString();
        StandInLoop.RunFrames(1);
        Assert.False(buy.animator.GetBool("Show"));

        UnityEngine.Object.Destroy(buy.gameObject); // what the screen manager does once it is hidden
        // A buy screen opened while lives are full must not show.
        Assert.False(OpenBuyLives(mgr.mgr).animator.GetBool("Show"));
    }

    [Fact]
    public void TheDailyRewardGivesTheShopsCoinsOnceADay()
    {
        Boot.Run();
        MenuScene();
        GameObject go = Window("DaylyReward");
        var reward = go.AddComponent<DaylyReward>();
        reward.anotherWindows = new List<Animator>();
        Text text = Child<Text>(go, "Text");
        text.gameObject.AddComponent<LocalizationStringId>();
        go.SetActive(true);
        StandInLoop.RunFrames(1);
        // The placeholder is set after the first frame and must be replaced with the reward's 25
        // coins.
        text.text = "[nGadires] coins";

        Assert.True(DaylyReward.IsTimeToAReward());
        Assert.True(reward.animator.GetBool("Enter"));
        Assert.Equal("25 coins", text.text);
        reward.OnPressOK();
        Assert.False(reward.animator.GetBool("Enter"));
        Assert.Equal(25, SavedInventory().VirtualMoney);

        // 23 hours since the last reward is too soon, and 25 hours is past a day. The second call
        // right after a true answer is false, so a reward resets the clock.
        PlayerPrefs.SetString("RewardKey", DateTime.Now.AddHours(-23).ToString());
        Assert.False(DaylyReward.IsTimeToAReward());
        PlayerPrefs.SetString("RewardKey", DateTime.Now.AddHours(-25).ToString());
        Assert.True(DaylyReward.IsTimeToAReward());
        Assert.False(DaylyReward.IsTimeToAReward());
    }

    [Fact]
    public void TheResetClearsStoryAndInventoryThenTheCacheAndBootsAgain()
    {
        Boot.Run();
        MenuScene();
        NewShopScr shop = ShopScreen("Freezer_PowerUp", "POWER_UP");
        UserInventory.Singleton.InventoryData.VirtualMoney = 50;
        shop.OnPressBuy();
        StoryModeData.Singleton.LastUnblockedLevel = 4;
        LivesMgr.RemoveOneLive();

        // ResetStory must empty the inventory of items and coins and restart the story at level 0
        // with full lives and the database's first team.
        shop.ResetStory();
        Assert.Empty(SavedInventory().shop.ShopItems);
        Assert.Equal(0, SavedInventory().VirtualMoney);
        StoryModeData story = SavedStory();
        Assert.Equal(0, story.LastUnblockedLevel);
        Assert.Equal(StoryModeData.MaxLives, story.livesData.nLives);
        Assert.Equal(SetupFiles.TeamsDataBase.teams[0].TeamName, story.MyTeam.TeamName);

        // An empty UnityCache folder is created so that its deletion by ResetAssetBundles can be
        // checked.
        string cache = Path.Combine(Application.persistentDataPath, "UnityCache");
        Directory.CreateDirectory(cache);
        Singletons before = UnityEngine.Object.FindObjectOfType<Singletons>();
        shop.ResetAssetBundles();
        // 180 frames give the deletion and the reload of the loading scene time to finish.
        StandInLoop.RunFrames(3 * 60);
        Assert.False(Directory.Exists(cache));
        // Unity's overloaded == makes a destroyed object equal null, so this checks that the old
        // Singletons object was destroyed.
        Assert.True(before == null);
        Assert.Equal("LoadingAssetBundles", SceneManager.GetActiveScene().name);
        Assert.True(UnityEngine.Object.FindObjectOfType<AssetBundleLoaderMgr>().loadingAnimator.GetBool("loaded"));
    }
}
