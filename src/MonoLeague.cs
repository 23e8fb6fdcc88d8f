/*
 * Shows the story-mode league table. It takes the league from StoryModeData, prepares the current
 * round, fills rows cloned from one template row and shows the day. While the league runs, the
 * next-match button fills GameSetup with the player's team and the next opponent, then loads the
 * match scene. A finished league shows the win or lose window instead. Hiding that window leads to
 * OnPressQuit, which cleans and saves the league and may cost a life.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MonoLeague : MonoBehaviour {
    public League MyLeague;
        
    public TeamClassification First;
    public GameObject last;
    public Button NextMatchButton;
    public GameObject SMSGO;
    public Text sms;
    public Text Day;
    public LocalizationMgr mgr;
    public Animator DayAnimator;

    public GameObject BackButton;

    // Use this for initialization
    void Start () {
        mgr = FindObjectOfType<LocalizationMgr>();
        
        Initialize();
	}
    void SetCurrentDay()
    {
        // currentDay counts from zero, so currentDay 0 is shown as the localized word, two spaces
        // and 1.
        Day.text = mgr.GetLocalizatedKey("Day") + "  " +  (MyLeague.currentDay + 1);
    }
    void Initialize()
    {
        
        // SMSGO is detached while the table is built. Afterwards it goes under the next-match
        // button's parent at the world position saved here, and stays hidden until a result is
        // shown.
        Vector3 pos = SMSGO.transform.position;
        SMSGO.transform.parent = null;

        MyLeague = StoryModeData.Singleton.League;
        MyLeague.PrepareJourney();

        PrepareMenu();

        SMSGO.transform.parent = NextMatchButton.transform.parent;
        SMSGO.transform.position = pos;
        SMSGO.SetActive(false);
        // The player has won when the first classification entry is the user's team; either way
        // the next-match button is hidden.
        if (MyLeague.HasFinish())
        {
            
            NextMatchButton.gameObject.SetActive(false);
            ShowSMS(MyLeague.GetClassification()[0].IsUser);


        }
        
    }

    public void HideWinLose()
    {
        SMSGO.SetActive(true);
        SMSGO.GetComponent<WinLoseWindow>().Hide();
        // The handler removes itself when it runs, so it fires once per subscription; after the
        // window hides, the screen quits to the map.
        SMSGO.GetComponent<WinLoseWindow>().OnHiddenEvent += MonoLeague_OnHiddenEvent;
        DayAnimator.enabled = true;
        DayAnimator.SetBool("show", true);

        GameSetup setup = FindObjectOfType<GameSetup>();
        if (setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
        {

            WinLoseWindow winlosewindow = FindObjectOfType<WinLoseWindow>();
            winlosewindow.lastButton = BackButton.GetComponent<Button>();
        }
    }

    private void MonoLeague_OnHiddenEvent(SystemWindow sw)
    {
        sw.OnHiddenEvent -= MonoLeague_OnHiddenEvent;
        // A destroyed Unity object compares equal to null, so the quit only runs while this
        // component still exists.
        if (this!=null)
        OnPressQuit();
    }

    void ShowSMS(bool win)
    {
        if (win)
        {
            StoryModeData.Singleton.OnWon();
        }

        SMSGO.SetActive(true);
        if (win)
        {
            // A won league passes the first-placed team's MatchesWon to the star scoring; a lost
            // one passes 0.
            StarsMgr.ManagePointsPerLeagueWon(StoryModeData.Singleton.LastPlayedLevel, StoryModeData.Singleton.League.GetClassification()[0].MatchesWon);
        }
        else
        {
            StarsMgr.ManagePointsPerLeagueWon(StoryModeData.Singleton.LastPlayedLevel, 0f);
        }
        SMSGO.GetComponent<WinLoseWindow>().Show(win, (win) ? mgr.GetLocalizatedKey("YouWinLeague") : mgr.GetLocalizatedKey("YouLoseLeague"), 1.0f);
        DayAnimator.enabled = true;
        DayAnimator.SetBool("show", false);

    }

    private void PrepareMenu()
    {
        TeamClassification temp = First;
        TeamClassification lastRow = First;

        List<TeamDataLeague> Classification = MyLeague.GetClassification();

      

        for (int i = 0; i < Classification.Count; i++)
        {
            if (i > 0)
            {
                temp = Instantiate(First);
                temp.name = "TablePosition " + i;
                // First itself is row 0. Each clone is first parented like First so the copied
                // local scale matches, then zeroed under the previous row's NextNode to take that
                // spot. Finally it is parented back beside First; setting transform.parent keeps
                // the world position, so the row stays where NextNode put it.
                temp.transform.parent = (First.transform.parent);
                temp.transform.localScale = First.transform.localScale;
                temp.transform.parent = lastRow.NextNode;
                temp.transform.localPosition = Vector3.zero;
                temp.transform.localRotation = Quaternion.identity;
                temp.transform.transform.parent=(First.transform.parent);
            }
            // With a MyTeamName preference stored, the user's entry gets TeamIndex 0, which
            // OnPressNextMatch treats as the player's team.
            if (Classification[i].IsUser && PlayerPrefs.HasKey("MyTeamName"))
            {
                Classification[i].TeamIndex = 0;
            }
            temp.SetTeamData(Classification[i]);
            lastRow = temp;
        }
        // This places the end marker, the field last, after lastRow, the last table row.
        if(this.last!=null&&lastRow!=null)
        {
            this.last.transform.parent = (First.transform.parent);
            this.last.transform.localScale = First.transform.localScale;
            this.last.transform.parent = lastRow.NextNode;
            this.last.transform.localPosition = Vector3.zero;
            this.last.transform.localRotation = Quaternion.identity;
        }

        SetCurrentDay();
    }

    public void OnPressNextMatch()
    {
        MatchDataLeague newMatch = MyLeague.GetNextPlayerMatch();
        // When the player has no next match but the league still runs, the round is played out
        // with PlayJourney(0, 0) and the main menu loads instead.
        if (newMatch == null && !MyLeague.hasFinish)
        {
            MyLeague.PlayJourney(0, 0);
            FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
            return;
        }
        TeamDataJSON myTeam = StoryModeData.Singleton.MyTeam;

        List<TeamDataJSON> others = SetupFiles.TeamsDataBase.teams;

        // The player is home when the home team's TeamIndex is 0; the foe is then the visitor,
        // otherwise the home team, and is taken from the database at its TeamIndex.
        bool IsHomePlayerMatch = (MyLeague.teamsData[newMatch.HomeTeamIndex].TeamIndex == 0);
        int indexFoeTeam = (IsHomePlayerMatch) ? newMatch.VisitorTeamIndex : newMatch.HomeTeamIndex;

        GameSetup setup = FindObjectOfType<GameSetup>();
        setup.data.MatchInfo.HomeTeam = (IsHomePlayerMatch) ? myTeam : SetupFiles.TeamsDataBase.teams[MyLeague.teamsData[indexFoeTeam].TeamIndex];
        setup.data.MatchInfo.VisitorTeam = (IsHomePlayerMatch) ? SetupFiles.TeamsDataBase.teams[MyLeague.teamsData[indexFoeTeam].TeamIndex] : myTeam;
        // The opponent's map is used whichever side the player is on. Only the part before the
        // first '/' goes to PlayAudio, so a map "X/Y" gives "X".
        GameSetup.Map = (IsHomePlayerMatch) ? (setup.data.MatchInfo.VisitorTeam).Map : (setup.data.MatchInfo.HomeTeam).Map;

        string[] auxMaps = GameSetup.Map.Split('/');
        AssetBundleLoaderMgr.PlayAudio(null, auxMaps[0], null);
       
        setup.data.MatchInfo.PlayAtHome = IsHomePlayerMatch;
        setup.data.MatchInfo.gameMode = Field.GAME_MODE.NO_PRORROGUE_AND_NOT_PENALTIES;
        FindObjectOfType<LoadingScreen>().Load("Match", true);
    }

    public void OnPressQuit()
    {

        GameSetup.LevelType = LevelData.LEVEL_TYPE.NONE;
        FindObjectOfType<LoadingScreen>().Load("Map", true);


        // The Map load is requested first. A finished league then removes a life only when the
        // user did not finish first on the last unlocked level, and is always cleaned, stored back
        // and saved.
        if (MyLeague.HasFinish())
        {
            if (!MyLeague.GetClassification()[0].IsUser)
            {
                if (StoryModeData.Singleton.IsLastUnblockedLevel())
                {
                   Singletons.LogEvent("Lives", "Lost live", "League not won:" + StoryModeData.Singleton.LastPlayedLevel, 1);
                    LivesMgr.RemoveOneLive();
                }
            }
            StoryModeData.Singleton.LastPlayedLeagueLevel = -1;
            MyLeague.Clean();
            StoryModeData.Singleton.League = MyLeague;
            StoryModeData.Singleton.Save();
        }
    }
	// Update is called once per frame
	void Update () {
        // In the Editor only, releasing Space scores the league as won with 10, then leaves,
        // cleans and saves as for a finished league, finished or not.
        if (Application.isEditor && Input.GetKeyUp(KeyCode.Space))
        {
            StoryModeData.Singleton.OnWon();
            StarsMgr.ManagePointsPerLeagueWon(StoryModeData.Singleton.LastPlayedLevel, 10f);
            GameSetup.LevelType = LevelData.LEVEL_TYPE.NONE;
            FindObjectOfType<LoadingScreen>().Load("Map", true);

            
            
                StoryModeData.Singleton.LastPlayedLeagueLevel = -1;
                MyLeague.Clean();
                StoryModeData.Singleton.League = MyLeague;
                StoryModeData.Singleton.Save();
            
            
        }
    }
}
