/*
 * Tests that drive story mode through the same calls the player's screens make, then check the
 * match setup, the stored story progress and inventory, and which scene the loading screen was
 * asked for. Each test boots the game, sets how far the story is unlocked, then presses level
 * buttons, reports results through StarsMgr and OnWon, or runs league and quick-match screens
 * assembled by hand from GameObjects. SavedStory and SavedInventory read progress back rather than
 * trusting the objects the test changed. Stars, unlocks and rewards are checked only after the
 * achievement popup's delay has run on the map.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Boot;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Story levels, stars and rewards, the league and the quick match, driven as the player does.</summary>
public class StoryTests
{
    // ---- the scenes' objects, with what their inspectors and animator controllers give ----

    static LoadingScreen BootWithProgress(int lastUnblockedLevel)
    {
        Boot.Run();
        var loading = Object.FindObjectOfType<LoadingScreen>();
        // Set after Boot.Run, so the progress the test picks is what the level buttons see.
        StoryModeData.Singleton.LastUnblockedLevel = lastUnblockedLevel;
        return loading;
    }

    static StoryModeData SavedStory()
    {
        // Clearing the singleton before reading it again makes the assertions look at a newly
        // obtained instance instead of the object held before.
        StoryModeData.Singleton = null;
        return StoryModeData.Singleton;
    }

    // ---- 7: story level launch ----

    [Fact]
    public void PlayingAStoryMatchLevelSetsTheMatchSavesTheStoryAndAsksForTheMatch()
    {
        var loading = BootWithProgress(2);
        var win = LevelWindow();
        var button = LevelButton(2);

        Play(win, button);

        var info = Object.FindObjectOfType<GameSetup>().data.MatchInfo;
        Assert.Equal(LevelData.LEVEL_TYPE.MATCH, GameSetup.LevelType);
        Assert.Equal("Prehistoria/Valley", GameSetup.Map);
        Assert.Equal(GameSetup.TERRAIN_TYPE.GRASS, GameSetup.TerrainType);
        Assert.Equal(StoryModeData.Singleton.MyTeam.TeamName, info.HomeTeam.TeamName);
        Assert.Equal(SetupFiles.TeamsDataBase.teams[1].TeamName, info.VisitorTeam.TeamName);
        Assert.Equal(TeamTactics.TACTICS.T_CONTROL, info.VisitorTactic);
        Assert.Equal(3f, info.GameTime);
        // Level 2 is recorded as last played and not won, since the match has only been asked for,
        // not played.
        var saved = SavedStory();
        Assert.Equal(2, saved.LastPlayedLevel);
        Assert.Equal("Prehistoria", saved.LastWorld);
        Assert.False(saved.IWonTheLastLevel);
        // Nothing loads yet: the loading screen only holds the requested scene name and has its
        // Enter flag raised.
        Assert.Equal("Match", loading.sceneName);
        Assert.True(loading.anim.GetBool("Enter"));
    }

    [Fact]
    public void ALockedLevelOrNoLivesLeftIsRefused()
    {
        var loading = BootWithProgress(2);
        var win = LevelWindow();
        // Level 3 is above LastUnblockedLevel 2, so this press is refused.
        Play(win, LevelButton(3));

        StoryModeData.Singleton.livesData.nLives = 0;
        // Level 2 is unlocked but with no lives left it is refused as well.
        Play(win, LevelButton(2));

        // Both refusals leave LastPlayedLevel at 0 and no scene requested.
        Assert.Equal(0, SavedStory().LastPlayedLevel);
        Assert.Equal(string.Empty, loading.sceneName);
    }

    // ---- 8: stars and rewards ----

    /// <summary>The level is launched and won with its best result, reported as its game does.</summary>
    static void WinBest(int level)
    {
        // Set first, as a launch from the level window does, so the result and OnWon apply to this
        // level.
        StoryModeData.Singleton.LastPlayedLevel = level;
        LevelData data = SetupFiles.LevelsDataBase.levels[level];
        // The StarsMgr call depends on the level's kind: video and training levels get a full 1f
        // result, penalty and match levels a 5–0 score.
        if (data.GetLevelType() == LevelData.LEVEL_TYPE.VIDEO)
            StarsMgr.ManagePointsPerStarInVideo(level, 1f);
        else if (data.GetLevelType() == LevelData.LEVEL_TYPE.TRAINING)
            StarsMgr.ManagePointsPerTraining(level, 1f);
        else if (data.levelDetailInfo.Contains("ONLY_PENALTIES"))
            StarsMgr.ManagePointsPerStarInPenalty(level, 5, 0);
        else
            StarsMgr.ManagePointsPerStarInMatch(level, 5, 0);
        StoryModeData.Singleton.OnWon();
    }

    /// <summary>Back on the map: the achievement popup shows a second after the scene starts.</summary>
    static void BackOnTheMap(NewLevelWin win)
    {
        // Built inactive so its fields are wired before Unity runs its Awake and OnEnable on
        // SetActive(true).
        var go = new GameObject("Logro");
        go.SetActive(false);
        var logro = go.AddComponent<LogroControl>();
        logro.Logro = go.AddComponent<Animator>();
        logro.Text = Child<Text>(go, "Text");
        logro.mgr = win;
        go.SetActive(true);
        // 70 frames let the popup's one-second delay pass so the rewards and unlocks are applied.
        StandInLoop.RunFrames(70);
        Object.Destroy(go);
        // Destroy takes effect at the end of a frame, so one more frame removes the popup before
        // the next step.
        StandInLoop.RunFrames(1);
    }

    static InventoryData SavedInventory()
    {
        // Reads the stored copy: the PlayerPrefs string keyed by UserInventory's type name,
        // decrypted with Triple DES, then parsed from JSON.
        return JsonUtility.FromJson<InventoryData>(EncryptionMgr.DecrypthTripleDes(PlayerPrefs.GetString(typeof(UserInventory).ToString())));
    }

    [Fact]
    public void AWonLevelGetsItsStarsItsRewardAndUnlocksTheNextAllSaved()
    {
        BootWithProgress(0);
        var win = LevelWindow();

        // Level 0's best result should give 3 stars, unlock level 1 and pay 50 coins into the
        // stored inventory.
        WinBest(0);
        BackOnTheMap(win);

        var saved = SavedStory();
        Assert.Equal(3, saved.LevelStars[0]);
        Assert.Equal(1, saved.LastUnblockedLevel);
        Assert.Equal(0, saved.LastWonLevel);
        Assert.Equal(50f, SavedInventory().VirtualMoney);
    }

    [Fact]
    public void AWorseResultKeepsTheBestStars()
    {
        BootWithProgress(2);
        // Earlier results of 1–0 and then 3–0; the 3–0 sets the best stars.
        StarsMgr.ManagePointsPerStarInMatch(2, 1, 0);
        StarsMgr.ManagePointsPerStarInMatch(2, 3, 0);

        // A 0–2 loss earns 0 stars, raises no IncrementedStars flag and leaves the saved 3 stars
        // for level 2 untouched.
        Assert.Equal(0, StarsMgr.ManagePointsPerStarInMatch(2, 0, 2));
        Assert.False(StoryModeData.Singleton.IncrementedStars);
        Assert.Equal(3, SavedStory().LevelStars[2]);
    }

    /// <summary>What the level's reward gives: coins, uses of the power-up, the player, the team, Shamek's ability.</summary>
    static float RewardHeld(int level)
    {
        LevelData data = SetupFiles.LevelsDataBase.levels[level];
        var story = StoryModeData.Singleton;
        var inventory = UserInventory.Singleton.InventoryData;
        // Turns each reward kind into a number that grows when it is granted, e.g. a locked team
        // with two of its players unlocked counts 2, and 3 once the team is unlocked too.
        switch (data.GetRewardType())
        {
            case LevelData.REWARD_TYPE.COINS:
                return inventory.VirtualMoney;
            case LevelData.REWARD_TYPE.POWER_UP:
                string name = JsonUtility.FromJson<RewardPowerUp>(data.rewardDetailInfo).name;
                // Sum over matching names, so duplicate entries add up and an absent item counts
                // 0.
                return inventory.shop.ShopItems.Where(i => i.Name == name).Sum(i => i.Number);
            case LevelData.REWARD_TYPE.PLAYER:
                return story.IsPlayerUnblocked(JsonUtility.FromJson<RewardPlayer>(data.rewardDetailInfo).id) ? 1 : 0;
            case LevelData.REWARD_TYPE.TEAM:
                var team = SetupFiles.TeamsDataBase.teams[JsonUtility.FromJson<RewardTeam>(data.rewardDetailInfo).id];
                return (story.IsTeamUnblocked(team.TeamName) ? 1 : 0) + team.PlayerIDs.Count(story.IsPlayerUnblocked);
            default:
                // Any other reward kind is read as the Shamek ability level named in the reward.
                return story.ShamekData.GetAbility(JsonUtility.FromJson<RewardLevelUp>(data.rewardDetailInfo).ability);
        }
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(5)]
    public void EachRewardIsGrantedOnce(int level)
    {
        // Progress is set to the level itself so its button is playable.
        BootWithProgress(level);
        var win = LevelWindow();
        float before = RewardHeld(level);

        WinBest(level);
        BackOnTheMap(win);
        float granted = RewardHeld(level);
        // A second best win of the same level must not pay the reward again.
        WinBest(level);
        BackOnTheMap(win);

        Assert.True(granted > before);
        Assert.Equal(granted, RewardHeld(level));
    }

    // ---- 9: league ----

    /// <summary>The loading screen's controller runs its course: the scene asked for loads, then the screen hides.</summary>
    static void FollowLoading(LoadingScreen loading)
    {
        Enter(loading.anim, "OnIdle");
        // Waits at most 60 frames for the scene load, so a load that never finishes cannot hang
        // the test.
        for (int i = 0; i < 60 && !loading.HasLoaded; i++)
            StandInLoop.RunFrames(1);
        Enter(loading.anim, "OnHidden");
    }

    /// <summary>The main menu's league screen: the table, its template row, the result popup.</summary>
    static MonoLeague LeagueScreen()
    {
        // Built inactive so MonoLeague and the popup are fully wired before Unity starts them.
        var go = new GameObject("League");
        go.SetActive(false);
        var screen = go.AddComponent<MonoLeague>();
        var table = new GameObject("Table");
        table.transform.SetParent(go.transform);
        // The single template row is named "TablePosition 0" under Table and becomes First; "Last"
        // is added under the same Table.
        var row = Child<TeamClassification>(table, "TablePosition 0");
        row.TeamName = Child<Text>(row.gameObject, "TeamName");
        row.Played = Child<Text>(row.gameObject, "Played");
        row.Won = Child<Text>(row.gameObject, "Won");
        row.Tied = Child<Text>(row.gameObject, "Tied");
        row.Lose = Child<Text>(row.gameObject, "Lose");
        row.Points = Child<Text>(row.gameObject, "Points");
        row.MyGoals = Child<Text>(row.gameObject, "MyGoals");
        row.AnotherGoals = Child<Text>(row.gameObject, "AnotherGoals");
        row.NextNode = Child<Transform>(row.gameObject, "NextNode");
        screen.First = row;
        screen.last = new GameObject("Last");
        screen.last.transform.SetParent(table.transform);
        screen.NextMatchButton = Child<Button>(go, "NextMatch");
        screen.BackButton = Child<Button>(go, "Back").gameObject;
        screen.Day = Child<Text>(go, "Day");
        screen.sms = Child<Text>(go, "Sms");
        screen.DayAnimator = Child<Animator>(go, "DayAnimator");
        screen.SMSGO = new GameObject("WinLose");
        screen.SMSGO.transform.SetParent(go.transform);
        screen.SMSGO.AddComponent<Animator>().AddBehaviour<BehaviourCallbacks>();
        var popup = screen.SMSGO.AddComponent<WinLoseWindow>();
        popup.colorBand = Child<Image>(screen.SMSGO, "ColorBand");
        popup.winloseText = Child<Text>(screen.SMSGO, "WinLoseText");
        popup.ExplainText = Child<Text>(screen.SMSGO, "ExplainText");
        popup.winGO = new List<GameObject>();
        popup.loseGO = new List<GameObject>();
        popup.stars = new List<GameObject>();
        popup.WinLoseAudio = screen.SMSGO.AddComponent<AudioSource>();
        go.SetActive(true);
        // One frame lets the screen's start-up work run, filling the table, before it is returned.
        StandInLoop.RunFrames(1);
        return screen;
    }

    [Fact]
    public void ALeagueLevelPlaysADoubleRoundRobinAndItsWinGivesTheStars()
    {
        // A fixed seed makes the league's random parts come out the same on every run.
        Random.InitState(5);
        var loading = BootWithProgress(6);
        var setup = Object.FindObjectOfType<GameSetup>();
        var story = StoryModeData.Singleton;
        Play(LevelWindow(), LevelButton(6));

        Assert.Equal(6, story.LastPlayedLeagueLevel);
        // The league holds four teams, indexes 0 to 3, in any order.
        Assert.Equal(new[] { 0, 1, 2, 3 }, story.League.teamsData.Select(t => t.TeamIndex).OrderBy(t => t));
        Assert.Equal("MainMenu", loading.sceneName);
        FollowLoading(loading);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        var myMatches = new List<(string, string)>();
        MonoLeague screen = LeagueScreen();
        // Each press plays the next matchday; when the player's own match is asked for, the test
        // reports it.
        while (!story.League.HasFinish())
        {
            screen.OnPressNextMatch();
            if (loading.sceneName == "Match")
            {
                // The match scene reports the score, home side first, as MatchStateMachines does.
                var info = setup.data.MatchInfo;
                Assert.Equal(Field.GAME_MODE.NO_PRORROGUE_AND_NOT_PENALTIES, info.gameMode);
                myMatches.Add((info.HomeTeam.TeamName, info.VisitorTeam.TeamName));
                // PlayJourney takes the home side's goals first, so the player wins 3–0 whether at
                // home or away.
                story.League.PlayJourney(info.PlayAtHome ? 3 : 0, info.PlayAtHome ? 0 : 3);
            }
            Enter(loading.anim, "OnHidden");
            // The screen is rebuilt for each press, as returning to the main menu would do.
            Object.Destroy(screen.gameObject);
            screen = LeagueScreen();
        }

        string me = story.MyTeam.TeamName;
        // Six distinct pairings: home and away against each of the three rivals.
        Assert.Equal(6, myMatches.Distinct().Count());
        foreach (int rival in new[] { 1, 2, 3 })
        {
            string name = SetupFiles.TeamsDataBase.teams[rival].TeamName;
            Assert.Contains((me, name), myMatches);
            Assert.Contains((name, me), myMatches);
        }
        Assert.All(story.League.teamsData, t => Assert.Equal(6, t.TotalMatchesPlayed));
        var points = screen.GetComponentsInChildren<TeamClassification>().Select(r => int.Parse(r.Points.text)).ToList();
        Assert.Equal(4, points.Count);
        // 18 points is six wins at 3 points each, and it heads the table.
        Assert.Equal(18, points[0]);
        // Rows are shown in descending order of points.
        Assert.Equal(points.OrderByDescending(p => p), points);
        var saved = SavedStory();
        Assert.Equal(3, saved.LevelStars[6]);
        // Winning the league gives level 6 three stars and unlocks level 7.
        Assert.Equal(7, saved.LastUnblockedLevel);
    }

    // ---- 10: quick match ----

    [Fact]
    public void AQuickMatchSetsTheChosenTeamsSideModeAndTimeAndAsksForTheMatch()
    {
        var loading = BootWithProgress(0);
        new GameObject("Scene").AddComponent<BaseScene>();
        var go = new GameObject("QuickMatch");
        go.SetActive(false);
        go.AddComponent<Animator>().AddBehaviour<BehaviourCallbacks>();
        var screen = go.AddComponent<NewQuickMatch>();
        var teams = new List<Button>();
        // One button per team in the database, each with its TeamMono index and Blocked image.
        for (int i = 0; i < SetupFiles.TeamsDataBase.teams.Count; i++)
        {
            var team = Child<Button>(go, "Team" + i);
            team.gameObject.AddComponent<Image>();
            var mono = team.gameObject.AddComponent<TeamMono>();
            mono.index = i;
            mono.Blocked = Child<Image>(team.gameObject, "Blocked");
            teams.Add(team);
        }
        screen.GameMode = Child<Toggle>(go, "GameMode");
        screen.Side = Child<Toggle>(go, "Side");
        screen.TimeSlider = Child<Slider>(go, "Time");
        screen.Selection = Child<Image>(go, "Selection").transform;
        screen.Selected = Child<Image>(go, "Selected").transform;
        go.SetActive(true);
        StandInLoop.RunFrames(1);

        // Chooses team 1 as the rival, the way a tap on its button does.
        teams[1].onClick.Invoke();
        // Side on means the player's team plays at home.
        screen.Side.isOn = true;
        // The slider at its midpoint 0.5 is expected to give a GameTime of 7.5.
        screen.TimeSlider.value = 0.5f;
        screen.OnPressStartMatch();

        var info = Object.FindObjectOfType<GameSetup>().data.MatchInfo;
        TeamDataJSON chosen = SetupFiles.TeamsDataBase.teams[1];
        Assert.Equal(GameSetup.GAME_MODE.SINGLE_MATCH, GameSetup.GameMode);
        Assert.Equal(StoryModeData.Singleton.MyTeam.TeamName, info.HomeTeam.TeamName);
        Assert.Equal(chosen.TeamName, info.VisitorTeam.TeamName);
        Assert.True(info.PlayAtHome);
        // The GameMode toggle is left as built, which gives no extra time but penalties.
        Assert.Equal(Field.GAME_MODE.NO_PRORROGE_BUT_PENALTIES, info.gameMode);
        Assert.Equal(7.5f, info.GameTime);
        Assert.Equal(chosen.Map, GameSetup.Map);
        Assert.Equal("Match", loading.sceneName);
        Assert.True(loading.anim.GetBool("Enter"));
    }
}
