/*
 * Runs the main menu. On Start it discards any leftover network manager, settles the time scale,
 * starts music, sets the initial button and the fade colour, and opens the invite window when the
 * Facebook API reports a login. Showing the menu sets BaseScene.game_context to the main-menu
 * context, and hiding it restores the context read at Start. The press handlers set
 * GameSetup.GameMode where needed, then load the matching screen or scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : UIScreen
{
    public TextMesh NameFB;
    public Renderer renderFB;
    FacebookAPI api;


    protected override void Start()
    {
        // A MyNetworkManager still present, such as one kept alive with DontDestroyOnLoad by
        // MultiplayerClient, is destroyed here.
        MyNetworkManager net = FindObjectOfType<MyNetworkManager>();
        
        if (net != null)
        {
            Destroy(net.gameObject);
        }

        // Only a positive time scale is reset to 1; a time scale of 0 is left as it is.
        if (Time.timeScale>0)
        Time.timeScale = 1;
        
        // This value is stored here and written back in OnHidingEnter, so hiding the menu returns
        // BaseScene.game_context to its value at Start.
        lastContext = BaseScene.game_context;
        
        Debug.Log(" LAsT CONTEXT:" + lastContext);
        base.Start();

        api = FindObjectOfType<FacebookAPI>();
        FindObjectOfType<BaseScene>().initialButton = this.StartOption.GetComponent<Button>();
        // The handler is removed both in OnDestroy and inside OnLoadingFinish, so the fade runs
        // only on the first load finish.
        FindObjectOfType<LoadingScreen>().OnFinish += OnLoadingFinish;
        FadeMgr.SetMaterialColor(Color.black);

        MusicPlayList mpl = FindObjectOfType<MusicPlayList>();
        if (mpl != null && !mpl.IsPlaying())
        {
            mpl.PlayNextSong();
        }

        if (api.logged)
        {
            Singletons.singletons.InviteMgr.Show();

        }

    }

    public override void OnShownEnter()
    {
        DaylyReward.IsTimeToAReward();
        base.OnShownEnter();
    }


    public void OnPressedMainSetup()
    {
    }

    protected override void OnDestroy()
    {
        LoadingScreen ls = FindObjectOfType<LoadingScreen>();
        if (ls != null)
        {
            ls.OnFinish -= OnLoadingFinish;
        }
        base.OnDestroy();
    }

    private void OnLoadingFinish(LoadingScreen screen)
    {
        screen.OnFinish -= OnLoadingFinish;
        if (FadeMgr != null)
        {
            // The fade goes from 0 to 1, and OnFInishFade is passed as its completion callback.
            FadeMgr.DoFade(new FadeMgr.FadeData(0, 1, OnFInishFade));
        }
    }


    public void OnFInishFade(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
       
    }


    static bool shownInvite = false;
    BaseScene.GAMECONTEXT lastContext;
    public override void OnHidingEnter()
    {
        BaseScene.game_context = lastContext;
        base.OnHidingEnter();
    }

    public override void OnShowingEnter()
    {
        BaseScene.game_context = BaseScene.GAMECONTEXT.CG_MAIN_MENU;
        base.OnShowingEnter();
    }
         
    public void OnPressFacebook()
    {
        
        // When logged out, this resets the server-failure window and the invite callbacks before
        // logging in. When logged in, it logs out and clears InviteToFriendsMgr.ShowOneTime.
        if (!api.logged)
        {
            ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
            Singletons.singletons.InviteMgr.ResetCallbacks();
            api.DoLoggingIn();
        }
        else
        {
            api.DoLoggingOut();
            InviteToFriendsMgr.ShowOneTime = false;
        }
    }

    public void OnShowRewardedVideo()
    {
        UnityAdsTest.ShowRewardedAds();
    }
     
    public void OnPressStoryMode()
    {
        GameSetup.GameMode = GameSetup.GAME_MODE.STORY_MODE;
        FindObjectOfType<LoadingScreen>().Load("Map",true);
    }

    public void OnPressQuickMatch()
    {
        GameSetup.GameMode = GameSetup.GAME_MODE.SINGLE_MATCH;

        ScreenMgr.LoadScreen("QuickMatch");
    }

    public void OnPressMultiplayerMatch()
    {
        GameSetup.GameMode = GameSetup.GAME_MODE.MULTIPLAYER_MATCH;

        // A multiplayer match always starts on the first team's map, with the match level type and
        // grass terrain.
        GameSetup.Map = SetupFiles.TeamsDataBase.teams[0].Map;
        GameSetup.LevelType = LevelData.LEVEL_TYPE.MATCH;
        GameSetup.GameMode = GameSetup.GAME_MODE.MULTIPLAYER_MATCH;
        GameSetup.TerrainType = GameSetup.TERRAIN_TYPE.GRASS;

        ScreenMgr.LoadScreen("Multiplayer_Selection");
    }
             
    public void OnPressEditTeam()
    {
        ScreenMgr.LoadScreen("EditTeam");
    }

    public void OnPressShop()
    {
        ScreenMgr.LoadScreen("Shop");
    }
    public void OnPressSetup()
    {
        ScreenMgr.LoadScreen("Settings"); 
    }
    public void OnPressCredits()
    {
        GameSetup.GameMode = GameSetup.GAME_MODE.SINGLE_MATCH;
        ScreenMgr.LoadScreen("Credits");
    }
    public void OnPressExit()
    {
        // The exit is logged either way, but quitting only starts if a QuitGame object exists in
        // the scene.
        Singletons.LogEvent("MainMenu", "Exit Game", "Exit", 1);
        QuitGame qg = FindObjectOfType<QuitGame>();
        if (qg!=null)
        {
            qg.ManualActivation();
        }
    }



}
