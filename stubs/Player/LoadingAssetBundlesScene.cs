// Stand-in of the Unity player: the objects of the first scene, LoadingAssetBundles, with the
// components, parent/child places and inspector fields that the scripts read.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Creates the object tree of the LoadingAssetBundles scene in code and wires the inspector fields
/// between its components. Build keeps the root inactive while it adds and links everything, then
/// activates it and enables CheckingUpdates last, so that component starts only once the rest is in
/// place.
/// </summary>
public static class LoadingAssetBundlesScene
{
    /// <summary>An address on this machine where nothing listens: the content server is not rebuilt.</summary>
    public static string UnusedLocalServer()
    {
        // Port 0 lets the system pick a free loopback port. The listener is closed again at once,
        // so the returned address points at a port that was free a moment earlier.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return "http://127.0.0.1:" + port;
    }

    public static void Build()
    {
        // Build index 0: Application.LoadLevel(0) and a reset of the cache load this scene again.
        SceneManager.SceneBuilders["LoadingAssetBundles"] = Build;
        var root = new GameObject("Singletons");
        root.SetActive(false);
        var singletons = root.AddComponent<Singletons>();
        singletons.enabled = false;

        var eventSystem = Child<EventSystem>(root, "EventSystem");
        eventSystem.gameObject.AddComponent<StandaloneInputModule>();
        eventSystem.gameObject.AddComponent<EventSystemInit>().system = eventSystem;

        var loaderText = Child<Text>(root, "LoaderText");
        var loader = Child<AssetBundleLoaderMgr>(root, "AssetBundleLoaderMgr");
        loader.text = loaderText;
        loader.loadingAnimator = Child<Animator>(loader.gameObject, "Loader");

        var setup = Child<SetupFiles>(root, "SetupFiles");
        Child<UnityShop>(setup.gameObject, "UnityShop");
        setup.mgr = loader;
        setup.ServerAdress = UnusedLocalServer();
        singletons.setupFiles = setup;

        Child<LocalizationMgr>(root, "LocalizationMgr").stringDictionary = new StringDictionary();
        var gameSetup = Child<GameSetup>(root, "GameSetup");
        // The scene's serialized settings: nested classes are never null, as Unity's serializer makes them.
        gameSetup.data = JsonUtility.FromJson<Data>("{}");
        gameSetup.MasterGroup = new AudioMixerGroup();

        var loading = Window<LoadingScreen>(root, "LoadingScreen");
        loading.anim = loading.GetComponent<Animator>();
        loading.gameObject.AddComponent<AudioSource>();
        loading.canvas = new GameObject("Canvas");
        loading.canvas.transform.SetParent(loading.transform);
        loading.loadingBar = Child<Image>(loading.canvas, "LoadingBar").gameObject;
        loading.loadingText = Child<Text>(loading.canvas, "LoadingText");
        loading.TipsTitle = Child<Text>(loading.canvas, "TipsTitle");
        loading.TipsContent = Child<Text>(loading.canvas, "TipsContent");
        loading.PressAnyKey = Child<Text>(loading.canvas, "PressAnyKey");
        loading.cam = Child<Camera>(loading.gameObject, "Camera");
        loading.cam.gameObject.AddComponent<AudioListener>();
        var vision = Child<FalseStereoscopicVision>(loading.gameObject, "StereoscopicCamera");
        vision.enabled = false;
        vision.gameObject.SetActive(false);
        vision.UICamera = loading.cam;
        vision.RenderTextures = new List<RenderTexture>();
        vision.Materials = new List<Material>();
        vision.RenderPlanes = new List<GameObject>();
        vision.Magic = Shader.Find("Magic");
        vision.Magic2 = Shader.Find("Magic2");
        vision.RedCyan = Shader.Find("RedCyan");
        // The loading screen starts hidden: its controller's first state is "OnHidden".
        loading.hasExited = true;

        var music = new GameObject("Music");
        music.transform.SetParent(root.transform);
        music.SetActive(false);
        var crossFade = music.AddComponent<AudioCrossFade>();
        crossFade.Player1 = music.AddComponent<AudioSource>();
        crossFade.Player2 = music.AddComponent<AudioSource>();
        music.SetActive(true);

        Child<UserInventory>(root, "UserInventory");
        Child<Purchaser>(root, "Purchaser");
        Child<UnityAdsTest>(root, "UnityAdsTest");
        Child<FacebookAPI>(root, "FacebookAPI");
        singletons.Analitycs = Child<GoogleAnalyticsV3>(root, "GoogleAnalyticsV3");

        singletons.InviteMgr = Window<InviteToFriendsMgr>(root, "InviteToFriends");
        Window<UserInDataBaseWin>(root, "UserInDataBase");
        Window<NewUserWin>(root, "NewUser");
        Window<AnotherSession>(root, "AnotherSession").anotherWindows = new List<Animator>();
        singletons.incompatibleClient = Window<IncompatiblePlatformsClient>(root, "IncompatibleClient");
        singletons.incompatibleClient.text = Child<Text>(singletons.incompatibleClient.gameObject, "Text");
        singletons.incompatibleServer = Window<IncompatiblePlatformsServer>(root, "IncompatibleServer");
        singletons.incompatibleServer.text = Child<Text>(singletons.incompatibleServer.gameObject, "Text");
        singletons.newWorlds = Window<NewWorldsAvaible>(root, "NewWorlds");
        singletons.newWorlds.text = Child<Text>(singletons.newWorlds.gameObject, "Text");
        singletons.transfer = Child<TransferFile>(root, "TransferFile");
        setup.ServerFail = Window<ServerFailDownloadingWindow>(root, "ServerFail");
        setup.ServerFail.text = Child<Text>(setup.ServerFail.gameObject, "Text");
        setup.ServerFail.loading = loading;
        singletons.Windows.AddRange(new SystemWindow[] { singletons.incompatibleClient, singletons.incompatibleServer, singletons.newWorlds, setup.ServerFail });

        Child<OnRecoverInternetConnectionMgr>(root, "OnRecoverInternetConnectionMgr");
        Child<CheckSessionMgr>(root, "CheckSessionMgr");
        Child<CheatsMgr>(root, "CheatsMgr");

        var checking = new GameObject("CheckingUpdates").AddComponent<CheckingUpdates>();
        checking.enabled = false;
        checking.LoadingText = Child<Text>(checking.gameObject, "LoadingText");
        checking.singletons = singletons;
        checking.setup = setup;
        checking.askToUser = Window<AskToUserForUpdates>(checking.gameObject, "AskToUser");
        checking.askToUser.text = Child<Text>(checking.askToUser.gameObject, "Text");
        checking.askToUser.checkingUpdates = checking;
        checking.newUpdates = Window<NewUpdates>(checking.gameObject, "NewUpdates");
        checking.newUpdates.text = Child<Text>(checking.newUpdates.gameObject, "Text");
        checking.newUpdates.singletons = singletons;
        singletons.newWorlds.checkingUpdates = checking;

        root.SetActive(true);
        checking.enabled = true;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>A window: its animator stands for the controller, whose states call back through BehaviourCallbacks.</summary>
    static T Window<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.AddComponent<Animator>().AddBehaviour<BehaviourCallbacks>();
        return go.AddComponent<T>();
    }
}
