/*
 * Match-flow states run by the Field's GameStateMachine. BeginMatchState moves on at its first
 * update: to PenaltyState for penalty-only games, otherwise to FirstPartState. FirstPartState and
 * its half and extra-time subclasses show the part label and switch goals back on, after inTime
 * seconds when that is nonzero. PenaltyState loops shot by shot through fades, Goals[1]'s goal
 * event, OnUpdate's stop checks and coroutines, and moves to finishMatchState when PenaltyResult
 * calls back. FinishMatchState stores performance, rewards and story progress, then in most paths
 * clears the state machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BeginMatchState : BaseState<Field>
{
    private bool fadeFinished;

    private Field field;

    public BeginMatchState()
    {

    }

    /// <summary>
    /// fadeFinished is set at once, so the first OnUpdate already leaves this state; penalty-only
    /// games get input later, from PenaltyState.StartPenalty.
    /// </summary>
    public override void OnBegin(Field field, BaseState<Field> fromState)
    {
        this.field = field;
        fadeFinished = true;
        field.PreparedForKickOff = true;

        if (field.setup.data.MatchInfo.gameMode != Field.GAME_MODE.ONLY_PENALTIES)
        {
            field.ActivateInput(true);
        }
    }

    public void OnFinishStartFade(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
       
    }

    public override void OnActivateStateMachine(Field field)
    {
        
    }

    public override void OnDisactivateStateMachine(Field field)
    {
        
    }

    public override void OnUpdate(Field field)
    {
        if (fadeFinished)
        {
            // Undoes the inverted orientation that PenaltyState.OnBegin turns on.
            UnityEngine.Object.FindObjectOfType<InputMgr>().invertOrientation = false;

            if (field.GameMode == Field.GAME_MODE.ONLY_PENALTIES &&  !field.GameStateMachine.IsState(field.penaltyState))
            {
                field.GameStateMachine.SetState(field.penaltyState);
                if (field.GameOn)
                {
                    field.SendTeamsSMS(new StartGameSms(field.transform, null));
                }
            }
            else
            {
                field.GameStateMachine.SetState(field.firstPartState);
            }
        }
    }

    public override void OnFixedUpdate(Field field)
    {
        
    }

    public override void OnFinish(Field field, BaseState<Field> toState)
    {
        
    }
}

public class FinishMatchState : BaseState<Field>
{
    private Field field;

    public bool loadMenu = false;

    public FinishMatchState()
    {

    }

    public override void OnBegin(Field field, BaseState<Field> fromState)
    {
        field.InputMgr.disabledAtStart = true;

        var setup = UnityEngine.Object.FindObjectOfType<GameSetup>();
        if (setup != null && setup.data.MatchInfo.gameMode != Field.GAME_MODE.ONLY_PENALTIES)
        {
            
            field.MatchSound.clip = field.EndMatch;
            field.MatchSound.Play();
        }

        field.Finished = true;
        this.field = field;
        field.GameOn = false;

        // Whichever team is not TC_USER ends up as the player team only when Teams[0] is not
        // TC_USER, so in a match with no user side Teams[1] is taken.
        var playerTeam = this.field.Teams[0].TeamControl == Team.TEAM_CONTROL.TC_USER ? this.field.Teams[0] : this.field.Teams[1];
        // Likewise, Teams[1] is taken here unless Teams[0] is TC_IA.
        var iATeam = this.field.Teams[0].TeamControl == Team.TEAM_CONTROL.TC_IA ? this.field.Teams[0] : this.field.Teams[1];

        //Give powerups reward - begin
        if (playerTeam != null)
        {
            // A NextIsSuperShoot flag still set at the end grants one KinesisBall_PowerUp item to
            // the user's shop inventory.
            if (playerTeam.NextIsSuperShoot)
            {
                var userInventory = UserInventory.Singleton.InventoryData;
                var kinesisData = new ShopItem(
                    "KinesisBall_PowerUp",
                    ShopItem.ITEM_TYPE.POWER_UP.ToString(),
                    1f, // Price
                    "KinesisBall_PowerUp",
                    "http://icons.example/resources/kinesis-ball-icon.png",
                    1,
                    false
                );

                userInventory.shop.AddItem(kinesisData);
            }
        }
        //Give powerups reward - end

        SavePerformance(playerTeam);

        if (GameSetup.GameMode == GameSetup.GAME_MODE.STORY_MODE)
        {
            // League games report Teams[0] goals against Teams[1] goals and, with no return in
            // this branch, then take the common ending below.
            loadMenu = GameSetup.LevelType == LevelData.LEVEL_TYPE.LEAGUE;

            if (GameSetup.LevelType == LevelData.LEVEL_TYPE.LEAGUE)
            {
                
                StoryModeData.Singleton.League.PlayJourney(this.field.Teams[0].GoalsScored, this.field.Teams[1].GoalsScored);

            }
            else
            {
             
                //Set New Stars
                if (setup.data.MatchInfo.gameMode == Field.GAME_MODE.ONLY_PENALTIES)
                {
                    
                    // Scores are mapped by side: with Teams[0] as TC_IA and the player on
                    // Teams[1], myScore is VisitorResult and iaScore is LocalResult.
                    int myScore = playerTeam == this.field.Teams[0] ? field.PenaltyResult.LocalResult : field.PenaltyResult.VisitorResult;
                    int iaScore = iATeam == this.field.Teams[0] ? field.PenaltyResult.LocalResult : field.PenaltyResult.VisitorResult;

                    StarsMgr.ManagePointsPerStarInPenalty(StoryModeData.Singleton.LastPlayedLevel, myScore, iaScore);
                }
                else
                {
                   
                    StarsMgr.ManagePointsPerStarInMatch(StoryModeData.Singleton.LastPlayedLevel, playerTeam.GoalsScored, iATeam.GoalsScored);
                }

                // Team's implicit bool conversion requires both teams to exist. Only strictly more
                // goals is a win, so a draw takes the else path, which removes a life only when
                // IsLastUnblockedLevel holds. In penalty-only games, OnFinishPenalties has already
                // given the shootout winner one extra goal before this state begins.
                if (playerTeam && iATeam)
                {
                   
                    //Manage Lives and Current Level
                    if (playerTeam.GoalsScored > iATeam.GoalsScored)
                    {
                        
                        StoryModeData.Singleton.OnWon();
                    }
                    else
                    {
                        if (StoryModeData.Singleton.IsLastUnblockedLevel())
                        {
                            Singletons.LogEvent("Lives", "Lost live", "Level not won:" + StoryModeData.Singleton.LastPlayedLevel, 1);

                            LivesMgr.RemoveOneLive();
                        }
                    }

                    //Show UI
                    var win = playerTeam.GoalsScored > iATeam.GoalsScored;

                    var localization = UnityEngine.Object.FindObjectOfType<LocalizationMgr>();


                    if (setup.data.MatchInfo.gameMode == Field.GAME_MODE.ONLY_PENALTIES)
                    {
                        // Penalty results are shown after a 2 s delay run by FinishPenalties;
                        // match results are shown at once.
                        field.StartCoroutine(FinishPenalties(win, field, localization));

                    }
                    else
                    {
                        this.field.OnFinishGame(win, win ? localization.GetLocalizatedKey("AcomplishMatch") : localization.GetLocalizatedKey("NotAcomplishMatch"));
                    }
                    

                    //Save Data

                    StoryModeData.Singleton.Save();

                    // This return skips the common ending below, so goals stay active and Finish
                    // never runs from this path.
                    return;
                }
            }
        }
        else if (GameSetup.GameMode == GameSetup.GAME_MODE.SINGLE_MATCH || GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
        {
            // Single and multiplayer matches only set loadMenu and then take the common ending.
            loadMenu = true;
        }

        field.fademgr.IgnoreNextFades = true; //Ignoring the fades

        StoryModeData.Singleton.Save();

        field.ActiveGoals(false);

        field.StartCoroutine(Finish(field, fromState));
    }

    IEnumerator FinishPenalties(bool win, Field field, LocalizationMgr localization)
    {
        yield return new WaitForSeconds(2);

        this.field.OnFinishGame(win, win ? localization.GetLocalizatedKey("AcomplishPenalties") : localization.GetLocalizatedKey("NotAcomplishPenalties"));
    }


    /// <summary>
    /// Networked games first send the local side's statistics (index 0 when playing at home) and
    /// wait for SIGNAL3. Then it waits out the end-match sound, adds 1.25 s after a shootout,
    /// clears the state machine and reports statistics.
    /// </summary>
    IEnumerator Finish(Field field, BaseState<Field> fromState)
    {
        if (field.netField != null)
        {
            var setup = UnityEngine.Object.FindObjectOfType<GameSetup>();
            var result = setup.data.MatchInfo.PlayAtHome ? this.field.Teams[0].teamStadistics : this.field.Teams[1].teamStadistics;

            field.netField.SendTeamStadistics(setup.data.MatchInfo.PlayAtHome ? 0 : 1, result);

            yield return field.StartCoroutine(field.netField.WaitS3(NetworkField.SIGNAL.SIGNAL3));
        }

        // OnBegin loads EndMatch only outside penalty-only games; otherwise this loop waits only
        // if that clip was already playing.
        while (field.MatchSound.clip == field.EndMatch && field.MatchSound.isPlaying)
            yield return new WaitForEndOfFrame();

        if (fromState == field.penaltyState)
            yield return new WaitForSeconds(1.25f);

        field.GameStateMachine.SetState(null);
        field.OnFinishStatidisticGame();
    }




    /// <summary>
    /// Saves each player's performance and passes the ids of those same players, with 0.25, to
    /// IncreaseNotPlayingPlayers; playerTeam must be non-null because its Players are read
    /// directly.
    /// </summary>
    private void SavePerformance(Team playerTeam)
    {
        var notPlayingPlayers = new List<int>();
        foreach(var player in playerTeam.Players)
        {

            StoryModeData.Singleton.SavePlayerPerformance(player.myId, player.Performance);
            notPlayingPlayers.Add(player.myId);
        }

        StoryModeData.Singleton.IncreaseNotPlayingPlayers(notPlayingPlayers, 0.25f);
    }

    public void OnFinishGameFade(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
        
    }

    public void OnFinishStartFade(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {

    }

    public override void OnActivateStateMachine(Field field)
    {
        
    }

    public override void OnDisactivateStateMachine(Field field)
    {
        
    }

    public override void OnUpdate(Field field)
    {
        
    }

    public override void OnFixedUpdate(Field field)
    {
       
    }

    public override void OnFinish(Field field, BaseState<Field> toState)
    {
        
    }
}

public class FirstPartState : BaseState<Field>
{
    protected Field field;

    /// <summary>
    /// Seconds before the part label, message and goals come back; FirstPartState leaves it 0 for
    /// an immediate start, and subclasses set 2 before calling base.OnBegin.
    /// </summary>
    protected float inTime;

    public bool firstTime = true;

	public FirstPartState()
    {
        
    }

    public override void OnBegin(Field field, BaseState<Field> fromState)
    {
        field.ActiveGoals(false);
        this.field = field;

        field.ChangeSide = true;

        if (inTime != 0f)
        {
            field.StartCoroutine(Wait());
            // PrepareToStart runs now, while Wait is still counting down inTime.
            field.PrepareToStart();
     
        }
        else
        {
            OverridedBegin();
            field.ActiveGoals(true);
        }

        // Subclasses call this first and add their own handler after it, so on a language change
        // the base text is set and then replaced by the subclass text.
        field.localization.OnLanguageChange += Localization_OnLanguageChange;
    }

    private void Localization_OnLanguageChange(LocalizationMgr mgr)
    {
        field.SetPartText(field.localization.GetLocalizatedKey("1º Time"));
    }

    void Begin()
    {
        if (field.GameOn)
        {
            field.SendTeamsSMS(new StartGameSms(field.transform, null));
        }

        
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(inTime);

        OverridedBegin();
        
        field.ActiveGoals(true);
    }

    public virtual void OverridedBegin()
    {
        field.SetPartText(field.localization.GetLocalizatedKey("1º Time"));
        ShowUI(field.localization.GetLocalizatedKey("First Time"));
    }

    protected void ShowUI(string sms)
    {
        // UIController may be missing; the message is shown either way.
        if(field.UIController != null)
        {
            field.UIController.Show(true);
        }

        field.ShowSMS(sms, true);
    }

    public override void OnActivateStateMachine(Field field)
    {
        
    }

    public override void OnDisactivateStateMachine(Field field)
    {
        
    }

    public override void OnUpdate(Field field)
    {

    }

    public override void OnFixedUpdate(Field field)
    {
        
    }

    public override void OnFinish(Field field, BaseState<Field> toState)
    {
        field.localization.OnLanguageChange -= Localization_OnLanguageChange;
    }
}

public class FirstProrrogeState : FirstPartState
{
    public FirstProrrogeState()
    {

    }

    public override void OnBegin(Field field, BaseState<Field> fromState)
    {
        // Set before base.OnBegin so the delayed path runs, starting Wait and PrepareToStart.
        inTime = 2f;

        base.OnBegin(field, fromState);

        field.localization.OnLanguageChange += Localization_OnLanguageChange;
    }

    private void Localization_OnLanguageChange(LocalizationMgr mgr)
    {
        field.SetPartText(field.localization.GetLocalizatedKey("1º Prorrogue"));
    }

    public override void OverridedBegin()
    {
        field.SetPartText(field.localization.GetLocalizatedKey("1º Prorrogue"));
        ShowUI(field.localization.GetLocalizatedKey("First  Prorrogue"));
    }

    public override void OnActivateStateMachine(Field field)
    {

    }

    public override void OnDisactivateStateMachine(Field field)
    {

    }

    public override void OnUpdate(Field field)
    {
      
    }

    public override void OnFixedUpdate(Field field)
    {

    }

    public override void OnFinish(Field field, BaseState<Field> toState)
    {
        field.localization.OnLanguageChange -= Localization_OnLanguageChange;
    }
}

public class PenaltyState : FirstPartState
{
    /// <summary>
    /// True once Goals[1] reports a goal for the current shot; NextPenaltyCoroutine records it and
    /// PrepareNextPenalty clears it.
    /// </summary>
    private bool scored;

    private Field field;

    private int numShootedPenalties;

    /// <summary>
    /// Kept so OnFinishPenalties can stop a pending next shot.
    /// </summary>
    private ManagedCoroutine nextPenaltyCoroutine;

    /// <summary>
    /// Set when the shootout ends; NextPenalty then does nothing.
    /// </summary>
    private bool finish;

    /// <summary>
    /// Stops OnUpdate from deciding one shot twice; set by DecidePenalty and cleared by
    /// StartPenalty.
    /// </summary>
    bool PenaltyFinished;

    /// <summary>
    /// Seconds the unowned ball has lain still; reset whenever it is not stopped.
    /// </summary>
    private float timer;

    /// <summary>
    /// penaltyHasStarted gates OnUpdate; ballCollide records a ball collision since the last
    /// OnBlack.
    /// </summary>
    public bool penaltyHasStarted;
    public bool ballCollide;

    private int conta;

    public PenaltyState()
    {

    }

    /// <summary>
    /// base.OnBegin is not called, so FirstPartState's part text, wait and language handler do not
    /// run here; the first shot is set up by the fade's OnBlack callback.
    /// </summary>
    public override void OnBegin(Field field, BaseState<Field> fromState)
    {
        field.ActivatePlayers(false);
        field.ActiveGoals(true);
        if (field.netField != null)
        {
            field.netField.ActiveNet(false);
            field.Ball.netBall.enabled = false;
        }

        penaltyHasStarted = false;
        this.field = field;
        this.field.IgnoreGoals = true;
        inTime = 2f;
        numShootedPenalties = 0;

        field.fademgr.DoFade(new FadeMgr.FadeData(1, 1, OnBlack));

        // The shooter index starts at 1, and NextPenalty wraps back to 1, never to 0.
        field.CurrentPenaltyPlayer = 1;

        field.PenaltyResult.onFinishPenalties = OnFinishPenalties;

        UnityEngine.Object.FindObjectOfType<InputMgr>().invertOrientation = true;

        field.PassButton.interactable = false;

        field.Ball.onCollideEvt += Ball_onCollideEvt;
    }

    private void Ball_onCollideEvt(FieldBall ball)
    {
        if(this == null)
        {
            return;
        }

        ballCollide = true;
    }

    /// <summary>
    /// Gives the winner one goal so FinishMatchState can compare GoalsScored, clears the callback
    /// so it runs once, stops any pending next shot, and switches to finishMatchState one frame
    /// later through ChangeState.
    /// </summary>
    public void OnFinishPenalties(PenaltyResultMgr penaltyResultMgr, bool winnerIsLocal)
    {
        if (winnerIsLocal)
            field.Teams[0].GoalsScored++;
        else
            field.Teams[1].GoalsScored++;

        penaltyResultMgr.onFinishPenalties = null;

        nextPenaltyCoroutine.Stop();

        field.StartCoroutine(ChangeState());

        finish = true;
    }

    IEnumerator ChangeState()
    {
        yield return null;
        field.GameStateMachine.SetState(field.finishMatchState);
    }


    private void PenaltyState_OnCollisionEnterEvt(ColliderCallbacks mono, Collision other)
    {
    }

    /// <summary>
    /// Does nothing before a shooter exists. Otherwise it removes this shot's handlers, records
    /// scored on the shooter's side of PenaltyResult and in that team's statistics, waits 1.5 s and
    /// moves to the next shot.
    /// </summary>
    protected IEnumerator NextPenaltyCoroutine()
    {
        if (field.LastPenaltyShooter != null)
        {
            field.Goals[1].OnGoalScored -= PenaltyState_OnGoalScored;
            field.Ball.GetComponent<ColliderCallbacks>().OnCollisionEnterEvt -= PenaltyState_OnCollisionEnterEvt;

            if (field.LastPenaltyShooter.MyTeam == field.Teams[0])
            {
                if (scored)
                    field.Teams[0].teamStadistics.goals++;

                field.PenaltyResult.SetLocalResult(scored);
            }
            else
            {
                if (scored)
                    field.Teams[1].teamStadistics.goals++;

                field.PenaltyResult.SetVisitorResult(scored);
            }
            yield return new WaitForSeconds(1.5f);

            NextPenalty();
            timer = 0;
        }
    }

    private void PenaltyState_OnGoalScored(Goal goal)
    {
        field.Goals[1].OnGoalScored -= PenaltyState_OnGoalScored;
        field.Ball.GetComponent<ColliderCallbacks>().OnCollisionEnterEvt -= PenaltyState_OnCollisionEnterEvt;

        penaltyHasStarted = false;
        scored = true;
        DecidePenalty();
    }

    /// <summary>
    /// In multiplayer only the peer whose goalkeeper NetPlayer is local sends CmdSetGoalInPenalty,
    /// and the others return; offline it starts the next shot directly.
    /// </summary>
    public void DecidePenalty()
    {
        PenaltyFinished = true;
        
        if (GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
        {
            if (
                field != null && 
                field.LastPenaltyGoalKeeper != null && 
                field.LastPenaltyGoalKeeper.NetPlayer != null && 
                !field.LastPenaltyGoalKeeper.NetPlayer.isLocalPlayer)


            {
                return;
            }

            field.netField.CmdSetGoalInPenalty();
        }
        else
        {

            BeginNextPenalty();
        }

    }

    public void BeginNextPenalty()
    {
        if (field.netField != null)
        {
            field.netField.ActiveNet(false);
            field.Ball.netBall.enabled = false;
        }

        nextPenaltyCoroutine = new ManagedCoroutine(NextPenaltyCoroutine());
        field.StartCoroutine(nextPenaltyCoroutine.Start());
    }

    private void NextPenalty()
    {
        if (finish)
            return;

        // Teams alternate every shot, and the shooter index advances every second shot. With 5
        // players, shots 1-2 use index 1 and shots 3-4 use index 2, and after index 4 it wraps to
        // 1. Each shot then fades back into OnBlack, which closes the loop.
        numShootedPenalties++;

        if (numShootedPenalties % 2 == 0)
        {
            field.CurrentPenaltyPlayer++;

            if (field.CurrentPenaltyPlayer >= field.Teams[0].Players.Count)
                field.CurrentPenaltyPlayer = 1;
        }

        field.CurrentPenaltyTeam++;

        if (field.CurrentPenaltyTeam > 1)
            field.CurrentPenaltyTeam = 0;

        field.fademgr.DoFade(new FadeMgr.FadeData(1, 1, OnBlack));
    }

    public void OnBlack(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
        ballCollide = false;

        // Networked games wait for SIGNAL1, prepare without the fade, and then after SIGNAL2 start
        // the OnStart fade themselves.
        if (field.netField != null)
        {
            field.StartCoroutine(WaitToNetPlayers());
        }
        else
        {
            PrepareNextPenalty();
        }
    }

    IEnumerator WaitToNetPlayers()
    {
        yield return field.netField.StartCoroutine(field.netField.WaitS4(NetworkField.SIGNAL.SIGNAL1));
        PrepareNextPenalty(true);
        // Cleared again after PrepareNextPenalty set it, so OnUpdate stays idle until
        // StartPenalty.
        penaltyHasStarted = false;
        yield return field.netField.StartCoroutine(field.netField.WaitS4(NetworkField.SIGNAL.SIGNAL2));
        field.fademgr.DoFade(new FadeMgr.FadeData(0, 1, OnStart));
    }

    public void PrepareNextPenalty(bool cancelFade = false)
    {
        penaltyHasStarted = true;

        for (var t = 0; t < 2; t++)
        {
            // Both teams are reset: keepers move to the origin, player state machines are cleared
            // and AI is disabled; the IAPlayer cast throws InvalidCastException for any player of
            // another type.
            field.Teams[t].TransportToTactic(null);

            foreach (var player in field.Teams[t].Players)
            {
                IAGoalKeeper goalKeeper = player as IAGoalKeeper;
                if (goalKeeper)
                    goalKeeper.transform.position = Vector3.zero;

                player.BasePlayerStateMachine.SetState(null);

                IAPlayer iABasePlayer = (IAPlayer)player;
                iABasePlayer.IA_ST_Machine.SetState(null);
                iABasePlayer.SetTargetWhereYouLookAt();
                iABasePlayer.Steering.DisactivateAll();
                iABasePlayer.IA_ST_Machine.Enabled = false;
            }
        }

        scored = false;
        field.PenaltyResult.Show(true);
        field.PreparePenalty();

        // Keeps the networked ball's position matched to the ball just placed.
        if (field.Ball.netBall != null)
        {
            field.Ball.netBall.position = field.Ball.transform.position;
        }

        if(!cancelFade)
        {
            field.fademgr.DoFade(new FadeMgr.FadeData(0, 1, OnStart));
        }

        field.UIController.Show(true);
        field.UINotControl.Show(false);
    }

    public void OnStart(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
        if (field.netField != null )
        {
            field.StartCoroutine(WaitToPlayersToStartPenalty());
        }
        else
        {
            StartPenalty();
        }
    }

    /// <summary>
    /// After SIGNAL1 the network and net ball are switched back on; after SIGNAL2 the shot starts.
    /// </summary>
    IEnumerator WaitToPlayersToStartPenalty()
    {
        yield return field.netField.StartCoroutine(field.netField.WaitS5(NetworkField.SIGNAL.SIGNAL1));

        field.netField.ActiveNet(true);
        field.Ball.netBall.enabled = true;

        yield return field.netField.StartCoroutine(field.netField.WaitS5(NetworkField.SIGNAL.SIGNAL2));
        StartPenalty();
    }

    /// <summary>
    /// Goal and collision handlers are attached for each shot here and removed when the goal fires
    /// or when NextPenaltyCoroutine runs.
    /// </summary>
    void StartPenalty()
    {
        PenaltyFinished = false;

        field.Goals[1].OnGoalScored += PenaltyState_OnGoalScored;
        field.Ball.GetComponent<ColliderCallbacks>().OnCollisionEnterEvt += PenaltyState_OnCollisionEnterEvt;

        if (field.setup.data.MatchInfo.gameMode == Field.GAME_MODE.ONLY_PENALTIES)
        {            
            field.ActivateInput(true);
        }
        penaltyHasStarted = true;
    }


    public override void OverridedBegin()
    {
        // Literal strings here, unlike the localized keys the other parts use.
        field.SetPartText("Penalties");
        ShowUI("Penalties");
    }

    public override void OnActivateStateMachine(Field field)
    {

    }

    public override void OnDisactivateStateMachine(Field field)
    {
        
    }

    public override void OnUpdate(Field field)
    {
        // Same rule as DecidePenalty: in multiplayer only the peer with the local goalkeeper
        // judges the shot.
        if (!penaltyHasStarted) return;
        if (GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH && field.LastPenaltyGoalKeeper != null && !field.LastPenaltyGoalKeeper.NetPlayer.isLocalPlayer)
        {
            return;
        }

        if (!PenaltyFinished)
        {
            if (!scored && field.LastPenaltyShooter != null)
            {
                // sideBall means a player other than the shooter holds the ball.
                var sideBall = field.Ball.owner != null && field.LastPenaltyShooter != null && field.Ball.owner != null && field.Ball.owner != field.LastPenaltyShooter;

                Vector3 localVelocityBall = field.Goals[1].transform.InverseTransformDirection(field.Ball.Body.velocity);
                Vector3 localPositionBall = field.Goals[1].transform.InverseTransformPoint(field.Ball.transform.position);

                // The ball counts as stopped when its squared speed is below 0.001 (about 0.032
                // units per second), it has no owner and it is at local z >= 0 of Goals[1].
                bool stopping = field.Ball.Body.velocity.sqrMagnitude < 0.001f && field.Ball.owner == null && localPositionBall.z >= 0;

                if (!stopping) timer = 0;

                if (stopping && field.Ball.owner == null)
                {
                    timer += Time.deltaTime;
                }

                // A shot with no goal ends when another player holds the ball, when the ball has
                // stayed stopped for more than 1 s, or when it moves toward local +z unowned after
                // a collision; scored stays false, so it is recorded as a miss.
                if (sideBall || timer > 1 || (ballCollide && localVelocityBall.z > 0 && field.Ball.owner == null))
                {
                    DecidePenalty();
                }
            }
        }
    }

    public override void OnFixedUpdate(Field field)
    {
        
    }

    public override void OnFinish(Field field, BaseState<Field> toState)
    {
        // Only the ball collision handler is removed here; OnFinishPenalties already cleared the
        // PenaltyResult callback.
        field.Ball.onCollideEvt -= Ball_onCollideEvt;
    }
}

public class SecondPartState : FirstPartState
{
    public SecondPartState()
    {
        
    }

    public override void OnBegin(Field field, BaseState<Field> fromState)
    {
        // Set before base.OnBegin so the 2 s delayed start applies.
        inTime = 2f;

        base.OnBegin(field, fromState);

        field.localization.OnLanguageChange += Localization_OnLanguageChange;
    }

    private void Localization_OnLanguageChange(LocalizationMgr mgr)
    {
        field.SetPartText(field.localization.GetLocalizatedKey("2º Time"));
    }

    public override void OverridedBegin()
    {
        // Ads are shown only in games without a network field.
        if (field.netField == null)
            UnityAdsTest.ShowAds();

        field.SetPartText(field.localization.GetLocalizatedKey("2º Time"));
        ShowUI(field.localization.GetLocalizatedKey("Second Time"));
    }

    public override void OnActivateStateMachine(Field field)
    {
        // The base handlers are empty, so these calls add nothing.
        base.OnActivateStateMachine(field);
    }

    public override void OnDisactivateStateMachine(Field field)
    {
        base.OnDisactivateStateMachine(field);
    }

    public override void OnUpdate(Field field)
    {
        
    }

    public override void OnFixedUpdate(Field field)
    {
      
    }

    public override void OnFinish(Field field, BaseState<Field> toState)
    {
        field.localization.OnLanguageChange -= Localization_OnLanguageChange;
    }
}

public class SecondProrrogeState : FirstPartState
{
    public SecondProrrogeState()
    {

    }

    public override void OnBegin(Field field, BaseState<Field> fromState)
    {
        // Set before base.OnBegin so the 2 s delayed start applies.
        inTime = 2f;

        base.OnBegin(field, fromState);

        field.localization.OnLanguageChange += Localization_OnLanguageChange;
    }

    private void Localization_OnLanguageChange(LocalizationMgr mgr)
    {
        field.SetPartText(field.localization.GetLocalizatedKey("2º Prorrogue"));
    }

    public override void OverridedBegin()
    {
        // As in SecondPartState, ads are shown only without a network field.
        if (field.netField == null)
            UnityAdsTest.ShowAds();

        field.SetPartText(field.localization.GetLocalizatedKey("2º Prorrogue"));
        ShowUI(field.localization.GetLocalizatedKey("Second  Prorrogue"));
    }

    public override void OnActivateStateMachine(Field field)
    {

    }

    public override void OnDisactivateStateMachine(Field field)
    {

    }

    public override void OnUpdate(Field field)
    {

    }

    public override void OnFixedUpdate(Field field)
    {

    }

    public override void OnFinish(Field field, BaseState<Field> toState)
    {
        field.localization.OnLanguageChange -= Localization_OnLanguageChange;
    }
}

/// <summary>
/// Every override is empty, so entering or leaving this state changes nothing.
/// </summary>
public class MatchTemplateState : BaseState<Field>
{
    public MatchTemplateState()
    {
        
    }

    public override void OnBegin(Field field, BaseState<Field> fromState)
    {
        
    }

    public override void OnActivateStateMachine(Field field)
    {
        
    }

    public override void OnDisactivateStateMachine(Field field)
    {
        
    }

    public override void OnUpdate(Field field)
    {
        
    }

    public override void OnFixedUpdate(Field field)
    {
       
    }

    public override void OnFinish(Field field, BaseState<Field> toState)
    {
        
    }
}
