/*
 * Shows a story-mode level's details popup and, once the player confirms, sets up and loads that
 * level. ShowNewLevel fills the icon, reward text, title, description and earned stars from the
 * level list and remembers the pressed button. OnPressPlay marks the choice as accepted and starts
 * the exit animation, and OnHidden then passes the stored button to PrepareInfoOfLevel. That
 * method records progress in StoryModeData and hands the level's JSON detail string to one of the
 * Prepare methods, which fill GameSetup or league data and load a scene. The databases are read
 * lazily through InitializeData, which Update retries until they exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewLevelWin : SystemWindow {

    public Text Reward;
    public Image Icon;
    public Sprite VideoIcon;
    public Sprite PenaltyIcon;
    public Sprite TrainingIcon;
    public Sprite MatchIcon;
    public Sprite LeagueIcon;
    public Sprite LockedIcon;

    /// <summary>
    /// Texture copies of the icon sprites, filled in Awake and destroyed in OnDestroy;
    /// GetImageForLevel returns these where a texture is needed instead of a sprite.
    /// </summary>
    public Texture2D VideoText;
    public Texture2D PenaltyText;
    public Texture2D TrainingText;
    public Texture2D MatchText;
    public Texture2D LeagueText;
    public Texture2D LockedText;

    public int Level;
    public int numStars;
    public List<Transform> goldStars = new List<Transform>();
    public Text LevelText;
    public Text Description;
    LocalizationMgr localizationMgr;
    public TeamsDataJSON    TeamsData;
    public Levels           LevelsData;
    private GameSetup setup;

    public TeamDataJSON myTeam;
    public Image blocker;
    /// <summary>
    /// Set only after every database in SetupFiles was present; until then InitializeData keeps
    /// retrying.
    /// </summary>
    bool initializedData = false;
    public bool IsActive = false;
    /// <summary>
    /// Reset to false by ShowNewLevel and set by OnPressPlay; OnHidden starts the level only when
    /// it is true, so closing the window just hides it.
    /// </summary>
    bool acceptNewLevel = false;

    /// <summary>
    /// Button whose level the window is showing, kept so OnHidden can start that level after the
    /// exit animation.
    /// </summary>
    ButtonIndex but;

    protected override void Awake()
    {
        base.Awake();
        initializedData = false;
        localizationMgr = FindObjectOfType<LocalizationMgr>();
        // The blocker only catches input while the window is up: ShowNewLevel turns it on and
        // OnHidden turns it off.
        blocker.raycastTarget = false;
        VideoText = VideoIcon.ConvertToTexture2D();
        PenaltyText = PenaltyIcon.ConvertToTexture2D();
        TrainingText = TrainingIcon.ConvertToTexture2D();
        MatchText = MatchIcon.ConvertToTexture2D();
        LeagueText = LeagueIcon.ConvertToTexture2D();
        LockedText = LockedIcon.ConvertToTexture2D();
    }

    protected override void OnHidden()
    {
        base.OnHidden();
        IsActive = false;
        // Runs after the window has finished hiding, so starting the level here rather than in
        // OnPressPlay lets the exit animation play first.
        if (acceptNewLevel)
            PrepareInfoOfLevel(but);
        blocker.raycastTarget = false;
    }

    void OnDestroy()
    {
        // Releases each texture produced in Awake, skipping any that are null.
        if (VideoText != null)
            Destroy(VideoText);
        if (PenaltyText != null)
            Destroy(PenaltyText);
        if (TrainingText != null)
            Destroy(TrainingText);
        if (MatchText != null)
            Destroy(MatchText);
        if (LeagueText != null)
            Destroy(LeagueText);
        if (LockedText != null)
            Destroy(LockedText);
    }

    public void ShowNewLevel(ButtonIndex button)
    {
        blocker.raycastTarget = true;
        // ShowNewLevel can run before Awake found the manager, so it is looked up again here if
        // missing.
        if (localizationMgr == null)
            localizationMgr = FindObjectOfType<LocalizationMgr>();
        button.PlaySound();
            Icon.overrideSprite = GetSpriteForLevel(button.Index);
            Reward.text         = GetRewardForLevel(button.Index);
            acceptNewLevel      = false;
            but                 = button;
            IsActive            = true;
            Level               = button.Index;
            // Levels are shown counting from one: button index 0 displays as the "Level" key
            // followed by " 1".
            LevelText.text      = localizationMgr.GetLocalizatedKey("Level") + " " + (button.Index +1).ToString();
            LevelData.LEVEL_TYPE levelType = LevelsData.levels[button.Index].GetLevelType();

            // The description key is the level type name; for matches the game mode string is
            // appended after an underscore, giving the MATCH name plus "_" plus the mode.
            string desc = levelType.ToString();

            if (levelType == LevelData.LEVEL_TYPE.MATCH)
            {
                MatchLevelDetailInfo info   = JsonUtility.FromJson<MatchLevelDetailInfo>(LevelsData.levels[button.Index].levelDetailInfo);
                desc = desc + "_" + info.info.gameModeStr;
            }

                Description.text = localizationMgr.GetLocalizatedKey(desc);

            // Stars come from the saved per-level list; a level with no entry yet counts as 0
            // stars.
            numStars = (StoryModeData.Singleton.LevelStars.Count > button.Index) ? StoryModeData.Singleton.LevelStars[button.Index] : 0;
            for (int i = 0;i< goldStars.Count;i++)
            {
                // With numStars 2 and three star objects, entries 0 and 1 are shown and entry 2
                // hidden; unassigned or destroyed entries are skipped.
                if (goldStars[i])
                {
                    goldStars[i].gameObject.SetActive(i < numStars);
                }
            }

            animator.SetBool("Enter", true);
    }

    public void OnPressPlay ()
    {
        acceptNewLevel = true;
        animator.SetBool("Enter", false);
    }

    public void OnPressCloseButton()
    {
        animator.SetBool("Enter", false);
    }

    void PrepareVideo(string detailInfo)
    {
        
        // The raw detail string is passed to the video scene through PlayerPrefs under the "Video"
        // key.
        PlayerPrefs.SetString("Video", detailInfo);
        FindObjectOfType<LoadingScreen>().Load("VideoPlayerScene", false);
    }

    void PrepareTraining(string detailInfo)
    {
        TrainingLevel info = JsonUtility.FromJson<TrainingLevel>(detailInfo);
        // The training file name is stored in the static GameSetup.TrainingLevel before the
        // "Training" scene is loaded.
        GameSetup.TrainingLevel = info.levelFile;
        FindObjectOfType<LoadingScreen>().Load("Training", true);
    }

    void PrepareSingleMatch(string detailInfo)
    {
        // Relies on setup, myTeam and TeamsData having been filled by InitializeData, which
        // PrepareInfoOfLevel calls first.
        MatchLevelDetailInfo info = JsonUtility.FromJson<MatchLevelDetailInfo>(detailInfo);

        setup.data.MatchInfo.gameMode = info.info.GetGameMode();
        setup.data.MatchInfo.GameTime = info.info.MatchTime;
        setup.data.MatchInfo.PlayAtHome = info.info.PlayAtHome;

        // The player's team takes the home or visitor slot as the level says, and the opponent
        // from OpponentIndex takes the other; only the opponent's tactic is set from the level
        // data.
        if(info.info.PlayAtHome)
        {
            setup.data.MatchInfo.HomeTeam = myTeam;
            setup.data.MatchInfo.VisitorTeam = TeamsData.teams[info.info.OpponentIndex];
            setup.data.MatchInfo.VisitorTactic = info.info.GetTactic();
        }
        else 
        {
            setup.data.MatchInfo.VisitorTeam = myTeam;
            setup.data.MatchInfo.HomeTeam = TeamsData.teams[info.info.OpponentIndex];
            setup.data.MatchInfo.HomeTactic = info.info.GetTactic();
        }

        FindObjectOfType<LoadingScreen>().Load("Match", true);

    }

    void PrepareLeague(string detailInfo, int index)
    {
        LeagueLevelInfo info = JsonUtility.FromJson<LeagueLevelInfo>(detailInfo);
        // A new league is built when the player picks a different league level than last time or
        // the stored league has not begun; otherwise the existing league is kept and play resumes.
        if (StoryModeData.Singleton.LastPlayedLeagueLevel != index || !StoryModeData.Singleton.League.HasBegan())
        {
            StoryModeData.Singleton.League.Clean();
            TeamDataJSON myTeam = StoryModeData.Singleton.MyTeam;
            // Team id 0 is added with the flag true, before the level's listed team ids, which are
            // each added with false.
            StoryModeData.Singleton.League.AddTeam(0, true);

            List<TeamDataJSON> teams = SetupFiles.TeamsDataBase.teams;
            GameSetup setup = FindObjectOfType<GameSetup>();
            setup.data.MatchInfo.GameTime = info.MatchTime;
            for (int i = 0; i < info.TeamsId.Count; i++)
            {
                StoryModeData.Singleton.League.AddTeam(info.TeamsId[i], false);
                
            }

            StoryModeData.Singleton.League.StartLeague();
        }
        // Recorded even when the league is reused, so choosing the same level again continues it.
        StoryModeData.Singleton.LastPlayedLeagueLevel = index;
        FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
    }

    public void InitializeData() {
        // Idempotent: after one successful run the flag makes later calls do nothing.
        if(!initializedData) {
            // If any database is not loaded yet, the method returns without setting the flag, so
            // Update and the getters retry on later calls.
            if(SetupFiles.TeamsDataBase   == null
            || SetupFiles.PlayersDataBase == null
            || SetupFiles.LevelsDataBase  == null)
                return;

                TeamsData                   = SetupFiles.TeamsDataBase;
                LevelsData                  = SetupFiles.LevelsDataBase;
                setup = FindObjectOfType<GameSetup>();

                // A save without a chosen team gets the first team in the database, and that
                // choice is saved at once.
                if(StoryModeData.Singleton.MyTeam == null)
                { 
                    StoryModeData.Singleton.MyTeam = TeamsData.teams[0];
                    StoryModeData.Singleton.Save();
                }
                myTeam = StoryModeData.Singleton.MyTeam;
                initializedData = true;
        }

    }

    public void PrepareInfoOfLevel(ButtonIndex button)
    {
        // A locked level or zero lives stops here with a vibrate message, before any state is
        // changed.
        if (button.IsBlocked || StoryModeData.Singleton.livesData.nLives <= 0)
        {
                MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.VIBRATE_LIVES);
             return;
        }

        int Level = button.Index;
        InitializeData();


        // The analytics event is sent only for levels past the last won one, e.g. LastWonLevel 4
        // and index 5, not when replaying earlier levels.
        if (StoryModeData.Singleton.LastWonLevel < button.Index) {
			Dictionary<string, object> parms = new Dictionary<string, object>();
			parms.Add ("Value", button.Index);
			AnaliticsTest.SendEvent ("LoadLevel", parms);
		}



        GameSetup.LevelType                         = LevelsData.levels[Level].GetLevelType();
		StoryModeData.Singleton.LastPlayedLevel     = button.Index;
        // The world name is taken from the button's grandparent object in the hierarchy.
        StoryModeData.Singleton.LastWorld           = button.transform.parent.parent.name;
		StoryModeData.Singleton.IWonTheLastLevel    = false;
		// Progress is saved before any scene load starts, with IWonTheLastLevel cleared for this
		// attempt.
		StoryModeData.Singleton.Save();

		GameSetup.Map                               = LevelsData.levels[Level].Map;
        GameSetup.TerrainType                       = LevelsData.levels[Level].GetTerrainType();
        // LastLevel is true only when this level's ID equals the list's LastLevel value.
        StoryModeData.Singleton.LastLevel           = LevelsData.levels[Level].levelID == LevelsData.LastLevel;

        // Each level type has its own Prepare method that parses the JSON detail string; any other
        // type loads nothing.
        switch(LevelsData.levels[Level].GetLevelType())
        {
            case LevelData.LEVEL_TYPE.MATCH:
                PrepareSingleMatch(LevelsData.levels[Level].levelDetailInfo);
                break;
            case LevelData.LEVEL_TYPE.VIDEO:
                PrepareVideo(LevelsData.levels[Level].levelDetailInfo);
                break;
            case LevelData.LEVEL_TYPE.LEAGUE:
                PrepareLeague((LevelsData.levels[Level].levelDetailInfo), Level);
                break;
            case LevelData.LEVEL_TYPE.TRAINING:
                PrepareTraining((LevelsData.levels[Level].levelDetailInfo));
                break;
            default:
                break;        
        }
        // Disabling the component stops Update from polling InitializeData once a level has been
        // launched.
        enabled = false;
    }

    /// <summary>
    /// Polls each frame until the databases are available.
    /// </summary>
    void Update () {
        InitializeData();
	}

	/// <summary>
	/// Blocked levels return the locked texture without touching level data, so this works before
	/// the databases load.
	/// </summary>
	public Texture2D GetImageForLevel(int level, bool Blocked = false)
    {
        if (Blocked)
            return LockedText;
        InitializeData();
        LevelData lData = LevelsData.levels[level];
        switch(lData.GetLevelType())
        {
            case LevelData.LEVEL_TYPE.VIDEO:
                return VideoText;
            case LevelData.LEVEL_TYPE.MATCH:

                MatchLevelDetailInfo info = JsonUtility.FromJson<MatchLevelDetailInfo>(lData.levelDetailInfo);

                Field.GAME_MODE gMode = info.info.GetGameMode();

                // Matches played only as penalties get the penalty image; every other match mode
                // gets the match image.
                if (gMode == Field.GAME_MODE.ONLY_PENALTIES)
                    return PenaltyText;
                return MatchText;

            case LevelData.LEVEL_TYPE.TRAINING:
                return TrainingText;
            case LevelData.LEVEL_TYPE.LEAGUE:
                return LeagueText;
            default:
                return null;
        }
    }

    /// <summary>
    /// Same mapping as GetImageForLevel but returns the sprites; ShowNewLevel calls it without
    /// Blocked.
    /// </summary>
    public Sprite GetSpriteForLevel(int level, bool Blocked = false)
    {
        if (Blocked)
            return LockedIcon;
        InitializeData();
        LevelData lData = LevelsData.levels[level];
        switch (lData.GetLevelType())
        {
            case LevelData.LEVEL_TYPE.VIDEO:
                return VideoIcon;
            case LevelData.LEVEL_TYPE.MATCH:

                MatchLevelDetailInfo info = JsonUtility.FromJson<MatchLevelDetailInfo>(lData.levelDetailInfo);

                Field.GAME_MODE gMode = info.info.GetGameMode();

                if (gMode == Field.GAME_MODE.ONLY_PENALTIES)
                    return PenaltyIcon;
                return MatchIcon;

            case LevelData.LEVEL_TYPE.TRAINING:
                return TrainingIcon;
            case LevelData.LEVEL_TYPE.LEAGUE:
                return LeagueIcon;
            default:
                return null;
        }
    }

    /// <summary>
    /// Builds the reward line from the level's reward type and its JSON detail; for COINS with
    /// amount 50 the text is "50", two spaces, then the "Gadir" and "CoinsRW" keys joined.
    /// </summary>
    public string GetRewardForLevel(int level)
    {
        InitializeData();
        string reward = string.Empty;
        LevelData lData = LevelsData.levels[level];
        switch (lData.GetRewardType())
        {
            case LevelData.REWARD_TYPE.COINS:
                RewardCoins coins = JsonUtility.FromJson<RewardCoins>(lData.rewardDetailInfo);
                reward = coins.amount.ToString() + "  " + localizationMgr.GetLocalizatedKey("Gadir") + localizationMgr.GetLocalizatedKey("CoinsRW");
                break;
            case LevelData.REWARD_TYPE.PLAYER:
                RewardPlayer player = JsonUtility.FromJson<RewardPlayer>(lData.rewardDetailInfo);
                // Player and team rewards look the name up by id in the player or team database.
                reward = localizationMgr.GetLocalizatedKey("PlayerRW") + "\n" + SetupFiles.PlayersDataBase.data[player.id].FirstName;
                break;
            case LevelData.REWARD_TYPE.POWER_UP:
                RewardPowerUp pup = JsonUtility.FromJson<RewardPowerUp>(lData.rewardDetailInfo);
                reward = localizationMgr.GetLocalizatedKey("PowerUpRW") + "\n" + localizationMgr.GetLocalizatedKey(pup.name);
                break;
            case LevelData.REWARD_TYPE.TEAM:
                RewardTeam team = JsonUtility.FromJson<RewardTeam>(lData.rewardDetailInfo);
                reward = localizationMgr.GetLocalizatedKey("TeamRW") + "\n" + SetupFiles.TeamsDataBase.teams[team.id].TeamName;
                break;
            case LevelData.REWARD_TYPE.LEVEL_UP:
                RewardLevelUp lu = JsonUtility.FromJson<RewardLevelUp>(lData.rewardDetailInfo);
                reward = localizationMgr.GetLocalizatedKey("LevelUpDesc") + " \"" + localizationMgr.GetLocalizatedKey(lu.abilitystr) + "\"";
                break;
        }

        // A reward type with no case leaves the text empty, and it becomes the "None" key when a
        // localization manager exists.
        if (string.IsNullOrEmpty(reward) && localizationMgr != null)
            reward = localizationMgr.GetLocalizatedKey("None");
        return reward;
    }
}
