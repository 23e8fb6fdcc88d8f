/*
 * Runs the quick-match setup screen. Dropdowns for both teams, their tactics, the game mode and
 * the game time edit GameSetup's MatchInfo, and each setter saves at once. Start reads GameSetup,
 * toggles the stereoscopic effect and calls OnLoaded. OnLoaded parses the team and player JSON
 * assets, fills the dropdowns and applies the stored choices. Option lists are rebuilt in the
 * current language on each language change, and pressing start fades out before the match scene
 * loads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class StartGame : UIScreen {

    public Text TouchToStart;
    public FalseStereoscopicVision vision;
    public TextAsset asset;
    public TextAsset assetPlayers;
    public TeamsDataJSON TeamsData;
    public PlayerDataBase PlayersData;
    public Dropdown Team1;
    public Dropdown Team2;
    public Dropdown TacticTeam1;
    public Dropdown TacticTeam2;
    public Dropdown GameTime;
    public Dropdown GameMode;

    public Image Team1Img;
    public Image Team2Img;
    public Animator VS;

    /// <summary>
    /// Assigned in Start; Awake uses its own local lookup, so the methods that read this field need
    /// Start to have run.
    /// </summary>
    GameSetup setup;

    protected override void Awake()
    {
        base.Awake();
        GameSetup setup = FindObjectOfType<GameSetup>();

        // The shields shown before Start come from the teams already stored in MatchInfo.
        Team1Img.sprite = LoadShield.LoadShieldSprite(setup.data.MatchInfo.HomeTeam.ShieldPath);
        Team2Img.sprite = LoadShield.LoadShieldSprite(setup.data.MatchInfo.VisitorTeam.ShieldPath);

        // The VS animator plays its IN state each time the screen is shown.
        OnShown += StartGame_OnShown;
    }

    private void StartGame_OnShown(UIScreen screen)
    {
        VS.Play("IN");
    }

    protected override void LocalizationBehaviour_OnLanguageChange(LocalizationMgr mgr)
    {
        base.LocalizationBehaviour_OnLanguageChange(mgr);

        UpdateLanguage();
    }

    private void UpdateLanguage()
    {
        UpdateGameMode();
        UpdateGameTime();
        UpdateTactics();
        UpdateTouchToStart();
    }

    private void UpdateTouchToStart()
    {
        TouchToStart.text = LocalizationMgr.GetLocalizatedKey("TOUCH TO START");
    }

    private void UpdateTactics()
    {
        TacticTeam1.ClearOptions();
        TacticTeam2.ClearOptions();

        List<string> options = new List<string>();

        // Only every third tactic value below T_COUNT gets an option, so dropdown index i stands
        // for tactic 3 × i. SetTacticTeam1 and SetTacticTeam2 multiply back, e.g. index 2 gives
        // tactic 6.
        for (int i = 0; i < (int)TeamTactics.TACTICS.T_COUNT; i += 3)
        {
            string s = ((TeamTactics.TACTICS)i).ToString();
            options.Add(LocalizationMgr.GetLocalizatedKey(s));
        }

        TacticTeam1.AddOptions(options);
        TacticTeam2.AddOptions(options);
    }

    private void UpdateGameTime()
    {
        Text[] texts = GameTime.GetComponentsInChildren<Text>();
        foreach (Text t in texts)
        {
            // Only a child Text named exactly "GameTIme" receives the localized label.
            if (t.name == "GameTIme")
            {
                t.text = LocalizationMgr.GetLocalizatedKey("GAMETIME");
            }
        }

        // The four options line up with SetGameTime and GetGameTimeValue: index 0 is 1, 1 is 5, 2
        // is 10, 3 is 15.
        GameTime.ClearOptions();
        List<string> options = new List<string>();
        options.Add(LocalizationMgr.GetLocalizatedKey("ONE MINUT"));
        options.Add(LocalizationMgr.GetLocalizatedKey("FIVE MINUTS"));
        options.Add(LocalizationMgr.GetLocalizatedKey("TEN MINUTS"));
        options.Add(LocalizationMgr.GetLocalizatedKey("FIFTEEN MINUTS"));

        GameTime.AddOptions(options);
    }

    private void UpdateGameMode()
    {
        Text[] texts = GameMode.GetComponentsInChildren<Text>();
        foreach (Text t in texts)
        {
            if (t.name == "GameMode")
            {
                t.text = LocalizationMgr.GetLocalizatedKey("GAMEMODE");
            }
        }

        GameMode.ClearOptions();
        List<string> options = new List<string>();
        // The first four GAME_MODE values are listed in enum order, so the dropdown index equals
        // the value SetGameType casts back.
        for (int i = 0; i < 4; i++)
        {
            string s = ((Field.GAME_MODE)i).ToString();
            options.Add(LocalizationMgr.GetLocalizatedKey(s));
        }

        GameMode.AddOptions(options);
    }

    public void GoBack()
    {
        GameSetup.GameMode = GameSetup.GAME_MODE.NONE;
        ScreenMgr.LoadScreen("MainMenu");

    }

    public void OnPressEditTeam()
    {
        ScreenMgr.LoadScreen("EditTeam");
    }

    void OnLoaded()
    {
        TeamsData = JsonUtility.FromJson<TeamsDataJSON>(asset.text);
        PlayersData = JsonUtility.FromJson<PlayerDataBase>(assetPlayers.text);

        List<string> teamsName = new List<string>();
        foreach (TeamDataJSON team in TeamsData.teams)
        {
            // The "PLAYER Team" entry is listed under the saved MyTeamName when one exists. Names
            // keep the order of TeamsData.teams, so a team dropdown index is also an index into
            // that list.
            if (team.TeamName == "PLAYER Team" && PlayerPrefs.HasKey("MyTeamName"))
            {
                teamsName.Add(PlayerPrefs.GetString("MyTeamName"));
            }
            else
            {
                teamsName.Add(team.TeamName);
            }
        }

        // UpdateLanguage clears and rebuilds only the tactic, game time and game mode lists; the
        // team dropdowns are filled here and never cleared.
        UpdateLanguage();

        Team1.AddOptions(teamsName);
        Team2.AddOptions(teamsName);
        GameMode.value = (int)(setup.data.MatchInfo.gameMode);

        GameTime.value = GetGameTimeValue();

        if (setup.data.MatchInfo.HomeTeam != null)
        {
            // IndexOf gives -1 when a stored team name is not in the list; with no stored home
            // team, the first two entries are preselected.
            Team1.value = teamsName.IndexOf(setup.data.MatchInfo.HomeTeam.TeamName);
            Team2.value = teamsName.IndexOf(setup.data.MatchInfo.VisitorTeam.TeamName);
        }
        else
        {
            Team1.value = 0;
            Team2.value = 1;
        }

        // Applying the selections also sets both shield images and saves the setup.
        SetTeam1(Team1.value);
        SetTeam2(Team2.value);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

    }

    // Use this for initialization
    void Start()
    {
        // The effect is searched among the parent's children, inactive ones included, and is
        // enabled only in eye_magic glasses mode.
        vision = transform.parent.GetComponentInChildren<FalseStereoscopicVision>(true);
        setup = FindObjectOfType<GameSetup>();
        if (setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
        {
            vision.enabled = true;
        }
        else
        {
            vision.enabled = false;
        }

        OnLoaded();
    }

    public void SetTeam1(int index)
    {
        // Index 0 is the player's own team from StoryModeData; any other index takes that entry of
        // TeamsData.teams.
        if (index == 0)
        {
            setup.data.MatchInfo.HomeTeam = StoryModeData.Singleton.MyTeam;
        }
        else
            setup.data.MatchInfo.HomeTeam = TeamsData.teams[index];

        Team1Img.sprite = LoadShield.LoadShieldSprite(setup.data.MatchInfo.HomeTeam.ShieldPath);
        setup.Save();
    }

    public void SetTeam2(int index)
    {
        if (index == 0)
        {
            setup.data.MatchInfo.VisitorTeam = StoryModeData.Singleton.MyTeam;
        }
        else
            setup.data.MatchInfo.VisitorTeam = TeamsData.teams[index];
        Team2Img.sprite = LoadShield.LoadShieldSprite(setup.data.MatchInfo.VisitorTeam.ShieldPath);
        setup.Save();
    }

    public void SetTacticTeam1(int index)
    {
        setup.data.MatchInfo.HomeTactic = (TeamTactics.TACTICS)(3 * index);
        setup.Save();
    }

    public void SetTacticTeam2(int index)
    {
        setup.data.MatchInfo.VisitorTactic = (TeamTactics.TACTICS)(3 * index);
        setup.Save();
    }

    public void SetGameType(int value)
    {
        setup.data.MatchInfo.gameMode = (Field.GAME_MODE)value;
        setup.Save();
    }
    public void SetGameTime(int value)
    {
        if (value == 0)
            setup.data.MatchInfo.GameTime = 1;
        else if (value == 1)
            setup.data.MatchInfo.GameTime = 5;
        else if (value == 2)
            setup.data.MatchInfo.GameTime = 10;
        else if (value == 3)
            setup.data.MatchInfo.GameTime = 15;



        setup.Save();
    }

    int GetGameTimeValue()
    {
        // This is the reverse of SetGameTime; a GameTime other than 1, 5, 10 or 15 saves the setup
        // and returns -1.
        if (setup.data.MatchInfo.GameTime == 1f) return 0;
        else if (setup.data.MatchInfo.GameTime == 5f) return 1;
        else if (setup.data.MatchInfo.GameTime == 10f) return 2;
        else if (setup.data.MatchInfo.GameTime == 15f) return 3;
        setup.Save();
        return -1;
    }

    public void OnFInishFade(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
        FindObjectOfType<LoadingScreen>().Load("Match", false);
    }

    public void StartGameOK()
    {
        // The Match scene loads in OnFInishFade, after the fade ends. A further press only restarts
        // the fade (DoFade stops the running one), and LoadingScreen.Load ignores a second load.
        FadeMgr.DoFade(new FadeMgr.FadeData(1, 1, OnFInishFade));
        setup.Save();
        enabled = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
