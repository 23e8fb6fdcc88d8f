/*
 * Presents end-of-match results: a localized win, lose or draw caption, both teams' goals, and
 * four comparison indicators for possession, shots, passes and used power-ups. Show fills
 * everything at once and hooks the animator's BehaviourCallbacks events. After waitingTime
 * seconds, it plays the result clip and sets the animator bool show. Hide clears that bool. Every
 * text is looked up through the LocalizationMgr found in Awake.
 */
using UnityEngine.UI;
using UnityEngine;

public class MatchResultsWindow : SystemWindow {

    public LocalizationMgr mgr;
    protected override void Awake()
    {
        base.Awake();
        mgr = FindObjectOfType<LocalizationMgr>();
        animator = GetComponent<Animator>();
    }

    public Indicator Indicator1;
    public Indicator Indicator2;
    public Indicator Indicator3;
    public Indicator Indicator4;

    public Text LeftTeamResults;
    public Text RightTeamResults;

    public Text ExplainText;
    public void SetData(TeamResults team1, TeamResults team2)
    {
        LeftTeamResults.text = team1.goals.ToString();
        RightTeamResults.text = team2.goals.ToString();


        float totalPosession = team1.possesionTime + team2.possesionTime;
        


        float LeftPosecionPercentage = (totalPosession == 0)? 0: team1.possesionTime / totalPosession * 100;
        float RightPosecionPercentage = (totalPosession == 0)? 0 : team2.possesionTime / totalPosession * 100;
        // Percentages are truncated, not rounded, to one decimal: 62.37 becomes (int)623.7 = 623,
        // then 62.3. A total of zero gives 0 for both sides.
        LeftPosecionPercentage = (int)(LeftPosecionPercentage * 10) / 10f;
        RightPosecionPercentage = (int)(RightPosecionPercentage * 10) / 10f;
        
        // The last argument is the left team's share from 0 to 1. With no possession time at all,
        // it defaults to 0.5, an even split.
        Indicator1.SetData(LeftPosecionPercentage.ToString() + "%", RightPosecionPercentage.ToString() + "%", mgr.GetLocalizatedKey("PossesionTime"), (totalPosession == 0)? 0.5f : team1.possesionTime / totalPosession);

        float totalShoots = team1.Shoots + team2.Shoots;
        // Example: 3 shots against 1 gives a total of 4 and a left share of 0.75. Passes and
        // power-ups below follow the same pattern, including the 0.5 default when both counts are
        // zero.
        float leftShoots = (totalShoots == 0) ? totalShoots : (float)team1.Shoots / totalShoots;
        float rightShoots = (totalShoots == 0) ? totalShoots : (float)team2.Shoots / totalShoots;
        Indicator2.SetData(team1.Shoots.ToString(), team2.Shoots.ToString(), mgr.GetLocalizatedKey("Shoots"), (totalShoots == 0) ? 0.5f : leftShoots);

        float totalPasses = team1.Passes + team2.Passes;
        float leftPasses = (totalPasses == 0) ? totalPasses : (float)team1.Passes / totalPasses;
        float rightPasses = (totalPasses == 0) ? totalPasses : (float)team2.Passes / totalPasses;
        Indicator3.SetData(team1.Passes.ToString(), team2.Passes.ToString(), mgr.GetLocalizatedKey("Passes"), (totalPasses==0)? 0.5f:leftPasses);
        

        float totalPowUps = team1.UsedPowerUps + team2.UsedPowerUps;
        float leftPowUps = (totalPowUps == 0) ? totalPowUps : (float)team1.UsedPowerUps / totalPowUps;
        float rightPowUps = (totalPowUps == 0) ? totalPowUps : (float)team2.UsedPowerUps / totalPowUps;
        Indicator4.SetData(team1.UsedPowerUps.ToString(), team2.UsedPowerUps.ToString(), mgr.GetLocalizatedKey("UsedPowerUps"),(totalPowUps==0)? 0.5f: leftPowUps);
    }

    public AudioSource WinLoseAudio;
    public AudioClip Won;
    public AudioClip Lost;

    public void Show(TeamResults.WONSTATE win, TeamResults team1, TeamResults team2, float waitingTime = 1)
    {

        if (win == TeamResults.WONSTATE.WON)
        {
            ExplainText.text = mgr.GetLocalizatedKey("YouWin");
        }
        else if (win == TeamResults.WONSTATE.LOSE)
        {
            ExplainText.text = mgr.GetLocalizatedKey("YouLose");
        }
        else
        {
            ExplainText.text = mgr.GetLocalizatedKey("YouDraw");
        }

        // The callbacks are registered again on every Show, keyed by hashes of the names OnHidden,
        // OnEnter, OnIddle and OnExit.
        bh = animator.GetBehaviour<BehaviourCallbacks>();
        if (bh != null)
        {
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnHidden"), OnHidden);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnEnter"), OnEnter);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnIddle"), OnIddle);
            bh.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnExit"), OnStartToHide);
        }

        SetData(team1, team2);

        if (WinLoseAudio != null)
        {
            // A draw also selects the Lost clip, because only WON picks Won.
            WinLoseAudio.clip = (win == TeamResults.WONSTATE.WON) ? Won : Lost;
        }

        // Invoke calls the parameterless Show overload by name after waitingTime seconds (1 by
        // default), so the texts are already filled in when the window animates in.
        Invoke("Show", waitingTime);
    }
    protected override void OnShown()
    {
        base.OnEnter();
    }

    void Show()
    {
        if (WinLoseAudio != null)
            WinLoseAudio.Play();
        animator.SetBool("show", true);
    }
    public void Hide()
    {
        animator.SetBool("show", false);
    }
    
}
