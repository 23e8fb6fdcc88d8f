/*
 * Drives the game's host-side jobs (ads, store purchases, sign-in, videos, the quit dialog, an
 * image helper and the stereoscopic loading camera) through the same methods its screens and
 * buttons call. Most tests boot first with Boot.Run, which resets the frame loop and gives the run
 * a fresh persistent data folder. They then build the one screen or object under test by hand: its
 * fields are set while it is inactive, it is activated, and frames are advanced with Frames. Any
 * exception the engine logs during activation or frames fails the test through NoException.
 * Assertions read the live singletons and, for the inventory, the encrypted entry saved in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Boot;
using Object = UnityEngine.Object;

/// <summary>
/// The "host" jobs (ads, store, sign-in, videos, quit dialog) run from their entries as far as the
/// stand-in's services let them.
/// </summary>
public class HostJobTests
{
    /// <summary>
    /// Each frame's logged output is checked, so an exception the engine only logs, and does not
    /// throw, still fails the test.
    /// </summary>
    static void Frames(int n)
    {
        NoException(() => StandInLoop.RunFrames(n));
    }

    /// <summary>
    /// Takes a Component rather than Boot's GameObject, so the inspector lambdas below can hang
    /// children straight under the screen being built.
    /// </summary>
    static T Child<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>A menu screen as its scene holds it: the scene's BaseScene, a ScreenManager, its animator.</summary>
    static T Screen<T>(Action<T> inspector) where T : UIScreen
    {
        // A BaseScene is made only when none exists yet, so several screens built in one test
        // share the same one.
        if (Object.FindObjectOfType<BaseScene>() == null)
            new GameObject("Scene").AddComponent<BaseScene>();
        var manager = new GameObject("ScreenManager").AddComponent<ScreenManager>();
        manager.LoadOnStart = false;
        var go = new GameObject(typeof(T).Name);
        // The object stays inactive while its component is added and the inspector lambda fills
        // it, so that activation, not AddComponent, starts the screen once its fields are set.
        go.SetActive(false);
        go.AddComponent<Animator>();
        T screen = go.AddComponent<T>();
        screen.ScreenMgr = manager;
        inspector(screen);
        NoException(() => go.SetActive(true));
        // One frame lets the newly active screen run its first frame before the test calls into
        // it.
        Frames(1);
        return screen;
    }

    static BuyCoins BuyCoinsScreen()
    {
        return Screen<BuyCoins>(s =>
        {
            // These labels are the screen's three coin-pack figures; the purchase tests later buy
            // the amounts 25 and 50.
            s.NCoins1 = Child<Text>(s, "NCoins1"); s.NCoins1.text = "15";
            s.NCoins2 = Child<Text>(s, "NCoins2"); s.NCoins2.text = "25";
            s.NCoins3 = Child<Text>(s, "NCoins3"); s.NCoins3.text = "50";
        });
    }

    /// <summary>The shop screen with one element, the shop item of that name.</summary>
    static NewShopScr ShopScreen(string itemName, string type)
    {
        return Screen<NewShopScr>(s => ShopInspector(s, itemName, type));
    }

    /// <summary>After the boot, the main menu with what its scene gives it: the fade, the start option.</summary>
    static MainMenu MainMenuScreen()
    {
        Boot.Run();
        var fade = new GameObject("Fade");
        fade.SetActive(false);
        // As with the screens, the fade's renderer is wired while its object is inactive and only
        // then is it activated.
        fade.AddComponent<FadeMgr>().renderer = fade.AddComponent<MeshRenderer>();
        NoException(() => fade.SetActive(true));
        return Screen<MainMenu>(m => m.StartOption = Child<Button>(m, "StoryMode").gameObject);
    }

    static LoadingScreen BootToRestingLoadingScreen()
    {
        Boot.Run();
        return Object.FindObjectOfType<LoadingScreen>();
    }

    /// <summary>
    /// Decrypts and parses the PlayerPrefs entry stored under the UserInventory type name, so
    /// assertions check what was written to storage and not only the in-memory singleton.
    /// </summary>
    static InventoryData SavedInventory()
    {
        return JsonUtility.FromJson<InventoryData>(EncryptionMgr.DecrypthTripleDes(PlayerPrefs.GetString(typeof(UserInventory).ToString())));
    }

    [Fact]
    public void ARewardedVideoGivesNoCoinsForNoAdIsEverReady()
    {
        Boot.Run();
        float coins = UserInventory.Singleton.InventoryData.VirtualMoney;

        BuyCoinsScreen().OnShowRewardedVideo();
        // Ten frames give any ad answer time to arrive; the coins must still match the count read
        // before.
        Frames(10);

        Assert.Equal(coins, UserInventory.Singleton.InventoryData.VirtualMoney);
    }

    [Fact]
    public void TheInHouseAdIsCappedWithinADayAndComesBackTheNextDay()
    {
        Boot.Run();
        UnityAdsTest.AdsInstance.FenvilinAds = new GameObject("HouseAds");
        // Its chance, the prize of the shop's setting, made a certainty.
        Object.FindObjectOfType<UnityShop>().MyShopInventary.HasSomeOne(new ShopItem { Name = "FenvilinAdPriority", Type = "APPLICATION_SETTING" }).Prize = 1f;

        // The first ad ever opens the day without counting; two more pass in it, then none.
        Assert.True(UnityAdsTest.UseFenvilinAds());
        Assert.True(UnityAdsTest.UseFenvilinAds());
        Assert.True(UnityAdsTest.UseFenvilinAds());
        Assert.False(UnityAdsTest.UseFenvilinAds());

        // A day later the window opens again with this ad as its first: two a day.
        PlayerPrefs.SetString("LastAdTime", DateTime.Now.AddDays(-1).ToString());
        Assert.True(UnityAdsTest.UseFenvilinAds());
        Assert.True(UnityAdsTest.UseFenvilinAds());
        Assert.False(UnityAdsTest.UseFenvilinAds());
    }

    [Fact]
    public void APaidAnswerOfTheStoreGrantsTheCoinPackAndTheShopItem()
    {
        Boot.Run();
        // From here on the store answers each purchase as paid.
        UnityPurchasing.TestAnswerPaid = true;
        float coins = UserInventory.Singleton.InventoryData.VirtualMoney;

        BuyCoinsScreen().OnPressBuy(25);
        // One frame is enough: after it, 25 coins are added both in memory and in the saved entry.
        Frames(1);

        Assert.Equal(coins + 25, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Equal(coins + 25, SavedInventory().VirtualMoney);

        ShopScreen("removeads", "APPLICATION_PLUGIN").OnPressBuy();
        Frames(1);

        // A single buy of the plugin item leaves exactly one of it in the saved shop inventory.
        Assert.Equal(1, SavedInventory().shop.HasSomeOne(new ShopItem { Name = "removeads", Type = "APPLICATION_PLUGIN" }).Number);
    }

    [Fact]
    public void TheShopShowsTheStoresPriceAndAnUnpaidPurchaseEndsInTheFailedPathGrantingNothing()
    {
        Boot.Run();
        Purchaser purchaser = Object.FindObjectOfType<Purchaser>();
        float coins = UserInventory.Singleton.InventoryData.VirtualMoney;
        // The raw saved string is kept so the final check can show that neither failed buy wrote
        // anything.
        string saved = PlayerPrefs.GetString(typeof(UserInventory).ToString());

        BuyCoinsScreen().OnPressBuy(50);
        Frames(5);
        NewShopScr shop = ShopScreen("eye_magic", "APPLICATION_PLUGIN");
        // Sixty frames give the store's product data time to reach the shop before its second
        // price label is read.
        Frames(60);
        Assert.Equal("0.99", shop.ItemPrize2.text);
        shop.OnPressBuy();
        Frames(5);

        // The game's OnPurchaseFail cleared what each buy set.
        Assert.Null(purchaser.OnPurchase);
        Assert.Equal(coins, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Equal(saved, PlayerPrefs.GetString(typeof(UserInventory).ToString()));
    }

    [Fact]
    public void AFacebookSignInIsCancelledSoNobodyIsLoggedAndNoSessionStarts()
    {
        MainMenu menu = MainMenuScreen();
        // A server-fail window and the invite manager's button list and scroll content are
        // supplied so that the sign-in path finds them.
        new GameObject("ServerFail").AddComponent<ServerFailWindow>();
        InviteToFriendsMgr invite = Singletons.singletons.InviteMgr;
        invite.MyButtons = new List<Button>();
        invite.ScrollContent = new GameObject("ScrollContent").transform;

        NoException(menu.OnPressFacebook);
        Frames(2);

        Assert.False(Object.FindObjectOfType<FacebookAPI>().logged);
        // Blocked while signing in, given back on the cancel.
        Assert.True(menu.StartOption.GetComponent<Button>().interactable);
        // The search includes inactive children, so the session checker is found even where its
        // object is inactive, and must be disabled.
        Assert.False(Singletons.singletons.GetComponentInChildren<CheckSessionMgr>(true).enabled);
    }

    [Fact]
    public void TheIntroVideoEndsAtOnceAndTheMainMenuIsAskedFor()
    {
        LoadingScreen loading = BootToRestingLoadingScreen();
        var intro = new GameObject("IntroVideo");
        intro.AddComponent<MediaPlayerFullScreenCtrl>();
        intro.AddComponent<OnFinishSingletonVideo>();

        Frames(3);

        // Three frames are enough for the intro video to end and set the loading screen's next
        // scene.
        Assert.Equal("MainMenu", loading.sceneName);
    }

    [Fact]
    public void AStoryVideoEndsAtOnceWinsItsLevelWithTheStarsOfNoProgressAndAsksForTheMap()
    {
        LoadingScreen loading = BootToRestingLoadingScreen();
        StoryModeData.Singleton.LastPlayedLevel = 0;
        // The first level's detail info is stored under "Video", the entry the story video scene
        // is given to play.
        PlayerPrefs.SetString("Video", SetupFiles.LevelsDataBase.levels[0].levelDetailInfo);
        var scene = new GameObject("VideoPlayerScene");
        // Inactive until the video controller and mixer group are set, so the story manager starts
        // with them in place.
        scene.SetActive(false);
        VideoStoryMgr story = scene.AddComponent<VideoStoryMgr>();
        story.videoController = scene.AddComponent<MediaPlayerFullScreenCtrl>();
        story.MasterGroup = Object.FindObjectOfType<GameSetup>().MasterGroup;
        scene.SetActive(true);

        Frames(3);

        Assert.Equal(0, StoryModeData.Singleton.LevelStars[0]);
        // Winning level 0 unblocks level 1, even though it earns 0 stars.
        Assert.Equal(1, StoryModeData.Singleton.LastUnblockedLevel);
        Assert.Equal("Map", loading.sceneName);
    }

    [Fact]
    public void TheQuitDialogPausesTheGameAndItsYesQuits()
    {
        MainMenu menu = MainMenuScreen();
        var go = new GameObject("QuitGame");
        go.SetActive(false);
        go.AddComponent<Animator>();
        QuitGame quit = go.AddComponent<QuitGame>();
        quit.loading = Object.FindObjectOfType<LoadingScreen>();
        // The dialog's own event system is created inactive, as the test expects it at the start.
        quit.MyOwnSystem = Child<EventSystem>(quit, "OwnEventSystem");
        quit.MyOwnSystem.gameObject.SetActive(false);
        NoException(() => go.SetActive(true));

        NoException(menu.OnPressExit);
        // A timeScale of 0 shows the game paused while the dialog is up; its yes sets it back to
        // 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(quit.animator.GetBool("Enter"));

        quit.OnPressYes();
        Assert.True(StandInLoop.QuitRequested);
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>ImageFunctions, which no screen calls yet: the source stays whole between the black bars.</summary>
    [Fact]
    public void PaddingAnImageToAWidthOfSixteenKeepsEverySourceColumn()
    {
        // Twelve white columns padded to sixteen: (16 - 12) / 2 = 2 black columns on each side, so
        // columns 0-1 and 14-15 are black and 2-13 hold the source.
        var source = new Texture2D(12, 1);
        for (int x = 0; x < 12; x++)
            source.SetPixel(x, 0, Color.white);
        var padded = new Texture2D(16, 1);
        var functions = new ImageFunctions();
        functions.setImage(source);

        functions.padWidth(padded);

        Assert.Equal(Color.black, padded.GetPixel(1, 0));
        Assert.Equal(Color.white, padded.GetPixel(2, 0));
        Assert.Equal(Color.white, padded.GetPixel(13, 0));
        Assert.Equal(Color.black, padded.GetPixel(14, 0));
    }

    [Fact]
    public void WithTheEyeMagicGlassesALoadShowsTheSideBySideCopyOfTheLoadingCamera()
    {
        Boot.Run();
        var loading = Object.FindObjectOfType<LoadingScreen>();
        // The glasses mode is set before the load, so the load itself picks the side-by-side view.
        Object.FindObjectOfType<GameSetup>().data.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;
        // Kept to show that hiding the loading screen gives the camera back its old depth.
        float depth = loading.cam.depth;

        NoException(() => loading.Load("MainMenu", false));
        Frames(30);

        Assert.False(loading.cam.enabled);
        Camera copy = loading.GetComponentInChildren<FalseStereoscopicVision>().UICamera2;
        Assert.True(copy.enabled);
        // Half the screen width, one half of the side-by-side pair.
        Assert.Equal(0.5f, loading.cam.rect.width);

        // Hidden, the loading camera gets back the depth it had.
        Enter(loading.anim, "OnHidden");
        Frames(1);
        Assert.Equal(depth, loading.cam.depth);
    }
}
