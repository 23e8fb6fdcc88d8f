/*
 * Runs a sequence-memory drill. Four AI teammates, coloured red, blue, yellow and green, circle
 * the user's player at different radii, while a Simon panel shows a random colour sequence in
 * which each colour stands for one teammate. ResetGame draws the sequence into ToPassPlayer and
 * Sequence, places everyone and clears their states. OnStartGame raises the panel's Show flag, and
 * entering the Shown animator state enables the game's own state machine in its sequence-showing
 * state. OnOK removes the front entry per success and wins when the list empties, while OnFail
 * spends a try and chains Instructions, fade, ResetGame and fade back in.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PassMePleaseGame : BaseTrainingGame {

    public GameObject UI;

    public SimonDice simon;
    public Team TheTeam;

    public AudioSource SongSource;

    public HumanFieldPlayer playerRed;
    public HumanFieldPlayer playerBlue;
    public HumanFieldPlayer playerYellow;
    public HumanFieldPlayer playerGreen;

    public StateMachine<PassMePleaseGame> stateMachine;

    /// <summary>
    /// One circling state per teammate; Start sets each one's radius and starting angle, and
    /// ChangeDirection sets its travel direction.
    /// </summary>
    public PMPG_IA_Behaviour RedState = new PMPG_IA_Behaviour();
    public PMPG_IA_Behaviour BlueState = new PMPG_IA_Behaviour();
    public PMPG_IA_Behaviour YellowState = new PMPG_IA_Behaviour();
    public PMPG_IA_Behaviour GreenState = new PMPG_IA_Behaviour();

    /// <summary>
    /// Teammates in the order they were drawn; OnOK consumes the list from the front, so its first
    /// entry is the current target.
    /// </summary>
    public List<HumanFieldPlayer> ToPassPlayer = new List<HumanFieldPlayer>();

    /// <summary>
    /// Worked count with 3: the first two failures lower it to 2 and then 1 through the
    /// Instructions handler, and the third failure ends the game.
    /// </summary>
    public int numtries = 3;

    /// <summary>
    /// Length of the drawn sequence, and so the number of OnOK calls needed to win.
    /// </summary>
    public int numIterations = 5;

    public PMPG_IAInteractionState IAInteractionState = new PMPG_IAInteractionState();
    public PMPG_UserInteractionState UserInteractionState = new PMPG_UserInteractionState();
    public PMPG_ShowingSecuenceState ShowingSecuenceInteractionState = new PMPG_ShowingSecuenceState();

    /// <summary>
    /// Name of the current state, refreshed in Update while the state machine is enabled.
    /// </summary>
    public string currentState;


    public Animator SimonAnimator;
    public float simonSpeed = 10.0f;

    /// <summary>
    /// Colours parallel to ToPassPlayer, drawn in the same loop.
    /// </summary>
    public List<SimonPiece.COLORS> Sequence = new List<SimonPiece.COLORS>();

    protected override void Start() {

        base.Start();

        SimonAnimator = UI.GetComponent<Animator>();
        var bhc = SimonAnimator.GetBehaviour<BehaviourCallbacks>();
        // Entering the animator state hashed from "Shown" calls OnShown, which is what starts the
        // game's state machine.
        bhc.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Shown"), OnShown);


        stateMachine = new StateMachine<PassMePleaseGame>(this);
        simon.Speed = simonSpeed;
        // Stays disabled until OnShown, and Update does nothing while it is disabled.
        stateMachine.Enabled = false;

        // Slots 0 to 3 are loaded with the colours that match the states configured below.
        playerRed = LoadTeamPlayer(ref bundles, 0, false, true, true, Color.red) as HumanFieldPlayer;
        playerBlue = LoadTeamPlayer(ref bundles, 1, false, true, true, Color.blue) as HumanFieldPlayer;
        playerYellow = LoadTeamPlayer(ref bundles, 2, false, true, true, Color.yellow) as HumanFieldPlayer;
        playerGreen = LoadTeamPlayer(ref bundles, 3, false, true, true, Color.green) as HumanFieldPlayer;

        playerRed.transform.parent = transform;
        playerBlue.transform.parent = transform;
        playerYellow.transform.parent = transform;
        playerGreen.transform.parent = transform;

        // Radii 3, 4.5, 6 and 7.5 put each teammate on its own circle around the origin, and the
        // offsets below start them a quarter turn apart.
        GreenState.distance = 3;
        RedState.distance = 4.5f;
        BlueState.distance = 6;
        YellowState.distance = 7.5f;

        GreenState.offsetGrade = 0;
        RedState.offsetGrade = 90;
        BlueState.offsetGrade = 180;
        YellowState.offsetGrade = 270;



        playerGreen.transform.rotation = Quaternion.Euler(0, 270, 0);
        playerBlue.transform.rotation = Quaternion.Euler(0, 90, 0);
        playerYellow.transform.rotation = Quaternion.Euler(0, 180, 0);
        playerRed.transform.rotation = Quaternion.Euler(0, 0, 0);

        playerGreen.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        playerYellow.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        playerRed.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        playerBlue.SetControl(HumanPlayer.CONTROL_TYPE.IA);


        TheTeam.Players.Add(player);
        TheTeam.Players.Add(playerRed);
        TheTeam.Players.Add(playerBlue);
        TheTeam.Players.Add(playerYellow);
        TheTeam.Players.Add(playerGreen);
        player.MyTeam = TheTeam;
        playerRed.MyTeam = TheTeam;
        playerBlue.MyTeam = TheTeam;
        playerYellow.MyTeam = TheTeam;
        playerGreen.MyTeam = TheTeam;

        // para que la cámara se desplace quieta
        cameraMgr.targetBall = null;
        cameraMgr.anotherTarget = player.transform;

        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);

        if (UI) {
            // The UI object is moved under the Canvas of the scene's BaseScene and given an
            // identity local transform, so it sits at the canvas origin at its own scale.
            var canvas = FindObjectOfType<BaseScene>().GetComponentInChildren<Canvas>();
            GameObject ui = UI;
            ui.transform.parent = canvas.transform;
            ui.transform.localPosition = Vector3.zero;
            ui.transform.localRotation = Quaternion.identity;
            ui.transform.localScale = Vector3.one;
        }

        ResetGame();
    }

    public void OnShown(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        stateMachine.Enabled = true;
        stateMachine.SetState(ShowingSecuenceInteractionState);
    }

    private void ChooseRandomPlayers() {
        ToPassPlayer.Clear();
        Sequence.Clear();

        for (int i = 0; i < numIterations; ++i) {
            HumanFieldPlayer hp = null;
            // The range is split into quarters: below 0.25 gives red, below 0.5 blue, below 0.75
            // green, below 1 yellow; for example 0.6 picks green.
            var rnd = UnityEngine.Random.Range(0f, 1f);
            if (rnd < 0.25f) {
                hp = playerRed;
                Sequence.Add(SimonPiece.COLORS.RED);
            } else if (rnd < 0.5f) {
                hp = playerBlue;
                Sequence.Add(SimonPiece.COLORS.BLUE);
            } else if (rnd < 0.75f) {
                hp = playerGreen;
                Sequence.Add(SimonPiece.COLORS.GREEN);
            } else if (rnd < 1f) {
                hp = playerYellow;
                Sequence.Add(SimonPiece.COLORS.YELLOW);
            }

            ToPassPlayer.Add(hp);
        }
    }

    public void FinishGame() {
        // The Finished guard keeps a repeated call from finishing the game twice.
        if (!Finished) {
            Finished = true;
            OnFinishGame(true, localization.GetLocalizatedKey("AcomplishLevel"));
        }

    }

    private void ChangeDirection() {
        // Red gets a random sign and blue the opposite one; yellow follows red and green follows
        // blue, so the teammates split into two pairs circling opposite ways.
        RedState.sign = (UnityEngine.Random.Range(0, 1.0f) < 0.5 ? -1 : 1);
        BlueState.sign = (RedState.sign == -1 ? 1 : -1);
        GreenState.sign = BlueState.sign;
        YellowState.sign = RedState.sign;

        // Reschedules itself after 1 to 5 seconds, so once StartIteraction starts the loop it runs
        // until CancelInvoke in OnFail stops it.
        Invoke("ChangeDirection", UnityEngine.Random.Range(1.0f, 5));
    }

    /// <summary>
    /// Cleared by ResetGame, which Start calls, so OnFadeIsTransparent shows the panel again after
    /// every fade back in.
    /// </summary>
    bool firstTime = true;

    protected override void ResetGame() {

        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.USER_HIDE_UI);

        ChooseRandomPlayers();
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);

        firstTime = false;
        Ball.Reset();
        Ball.SetInStartPosition();

        // Angles restart at zero so that GetPos below places each teammate at its offset angle;
        // each GetPos call also advances the angle by one step.
        RedState.currentEuler = 0;
        BlueState.currentEuler = 0;
        YellowState.currentEuler = 0;
        GreenState.currentEuler = 0;

        // Each teammate's steering is given the other three teammates and the user's player.
        List<MovingEntity> redMembers = new List<MovingEntity>();
        redMembers.Add(playerBlue);
        redMembers.Add(playerYellow);
        redMembers.Add(playerGreen);
        redMembers.Add(player);
        playerRed.Steering.SetMembers(redMembers);
        List<MovingEntity> blueMembers = new List<MovingEntity>();
        blueMembers.Add(playerRed);
        blueMembers.Add(playerYellow);
        blueMembers.Add(playerGreen);
        blueMembers.Add(player);
        playerBlue.Steering.SetMembers(blueMembers);
        List<MovingEntity> yellowMembers = new List<MovingEntity>();
        yellowMembers.Add(playerRed);
        yellowMembers.Add(playerBlue);
        yellowMembers.Add(playerGreen);
        yellowMembers.Add(player);
        playerYellow.Steering.SetMembers(yellowMembers);
        List<MovingEntity> greenMembers = new List<MovingEntity>();
        greenMembers.Add(playerRed);
        greenMembers.Add(playerBlue);
        greenMembers.Add(playerYellow);
        greenMembers.Add(player);
        playerGreen.Steering.SetMembers(greenMembers);

        // Example: green, with offset 0 and distance 3, starts at (3, 0, 0).
        playerRed.transform.position = RedState.GetPos();
        playerBlue.transform.position = BlueState.GetPos();
        playerYellow.transform.position = YellowState.GetPos();
        playerGreen.transform.position = GreenState.GetPos();

        playerGreen.transform.rotation = Quaternion.Euler(0, 270, 0);
        playerBlue.transform.rotation = Quaternion.Euler(0, 90, 0);
        playerYellow.transform.rotation = Quaternion.Euler(0, 180, 0);
        playerRed.transform.rotation = Quaternion.Euler(0, 0, 0);

        playerGreen.SetTargetWhereYouLookAt();
        playerBlue.SetTargetWhereYouLookAt();
        playerYellow.SetTargetWhereYouLookAt();
        playerRed.SetTargetWhereYouLookAt();

        playerGreen.ResetAnimation();
        playerBlue.ResetAnimation();
        playerYellow.ResetAnimation();
        playerRed.ResetAnimation();

        player.ResetAnimation();

        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        player.transform.position = Vector3.zero;
        // The ball is set Ball.radius above the player's position and then handed to the player.
        Ball.transform.position = player.transform.position + Vector3.up * Ball.radius;
        Ball.SetOwner(player);


        // Clears every steering behaviour and state so that no circling or pass from the last
        // round continues.
        ResetStates();

        cameraMgr.SetAtTarget();

        base.ResetGame();
    }

    public override void OnStartGame() {

        // Arrow colours are changed only when an ArrowsMgr exists in the scene.
        var arrowmgr = FindObjectOfType<ArrowsMgr>();
        if (arrowmgr != null) {
            arrowmgr.ChangeAssociatedColor(playerRed, Color.red);
            arrowmgr.ChangeAssociatedColor(playerBlue, Color.blue);
            arrowmgr.ChangeAssociatedColor(playerYellow, Color.yellow);
            arrowmgr.ChangeAssociatedColor(playerGreen, Color.green);
        }
        // Setting Show leads to the Shown animator state and so to OnShown.
        SimonAnimator.SetBool("Show", true);
    }

    public void CallToStartGameBase() {
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
        this.UIController.Show(true);
        ActivateGamePad(true);
    }


    private void PlayCompositionNote() {

        SongSource.volume = 0.3f;

        // The note follows the current target, ToPassPlayer[0]; piece indices map red 0, yellow 1,
        // green 2, blue 3, an order that differs from the one used when drawing the sequence.
        if (ToPassPlayer[0] == playerRed) {
            SongSource.clip = simon.pieces[0].clip;
        } else if (ToPassPlayer[0] == playerYellow) {
            SongSource.clip = simon.pieces[1].clip;
        } else if (ToPassPlayer[0] == playerGreen) {
            SongSource.clip = simon.pieces[2].clip;
        } else if (ToPassPlayer[0] == playerBlue) {
            SongSource.clip = simon.pieces[3].clip;
        }

        SongSource.Play();
    }

    public void OnOK() {
        // The note is played before RemoveAt because PlayCompositionNote reads the entry that is
        // about to be removed.
        PlayCompositionNote();
        ToPassPlayer.RemoveAt(0);

        if (ToPassPlayer.Count == 0) {
            // With numIterations 5, the fifth call empties the list and the win follows one second
            // later, invoked by name.
            Invoke("FinishGameTmp", 1.0f);
        }
    }

    private void FinishGameTmp() {
        this.UIController.Show(false);
        FinishGame();
    }

    public void OnFail() {
        this.UIController.Show(false);
        ResetStates();
        // CancelInvoke stops every pending Invoke on this component, including the ChangeDirection
        // loop and any pending FinishGameTmp.
        CancelInvoke();
        if (numtries == 1) {
            numtries--;
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        } else {
            PlayFailSound();
            mgr.LoadScreen("Instructions");
            // The method group binds to the private OnFail(ScreenManager, UIScreen) overload, the
            // one that matches the event's handler shape.
            mgr.OnLoadScreen += OnFail;
        }

        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);

    }

    void ResetStates() {
        player.Steering.DisactivateAll();
        playerRed.Steering.DisactivateAll();
        playerBlue.Steering.DisactivateAll();
        playerYellow.Steering.DisactivateAll();
        playerGreen.Steering.DisactivateAll();

        player.BasePlayerStateMachine.SetState(null);

        playerRed.BasePlayerStateMachine.SetState(null);
        playerBlue.BasePlayerStateMachine.SetState(null);
        playerYellow.BasePlayerStateMachine.SetState(null);
        playerGreen.BasePlayerStateMachine.SetState(null);


        // Setting null removes the circling states that StartIteraction installed.
        playerRed.IA_ST_Machine.SetState(null);
        playerBlue.IA_ST_Machine.SetState(null);
        playerYellow.IA_ST_Machine.SetState(null);
        playerGreen.IA_ST_Machine.SetState(null);

        player.SetTargetWhereYouLookAt();
        playerRed.SetTargetWhereYouLookAt();
        playerBlue.SetTargetWhereYouLookAt();
        playerYellow.SetTargetWhereYouLookAt();
        playerGreen.SetTargetWhereYouLookAt();
    }

    private void OnFail(ScreenManager mgr, UIScreen screen) {
        // Only the Instructions screen is handled; the handler detaches itself after one such
        // load.
        if (screen is Instructions) {
            numtries--;

            string ins = string.Empty;
            // At zero the text stays empty and Screen_OnHidden is not attached, so no fade or
            // reset follows.
            if (numtries == 0) {

            } else {
                ins = localization.GetLocalizatedKey("FailWithTries");

                Dictionary<string, string> keys = new Dictionary<string, string>();
                keys.Add("[[tries]]", numtries.ToString());

                ins = StringExtensions.ReplaceVarsWithDict(ins, keys);

                // Hiding the screen triggers Screen_OnHidden and so the fade to black.
                screen.OnHidden += Screen_OnHidden;
            }

            (screen as Instructions).SetInstructions(ins);
            mgr.OnLoadScreen -= OnFail;
        }
    }

    /// <summary>
    /// Detaches Screen_OnHidden and ends the game as lost with the NotMoreTries message.
    /// </summary>
    private void FinishGame(UIScreen screen) {
        screen.OnHidden -= Screen_OnHidden;

        if (this != null) {
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }
    }

    private void Screen_OnHidden(UIScreen screen) {
        screen.OnHidden -= Screen_OnHidden;
        // this != null is Unity's destroyed-object check.
        if (this != null) {
            FadeMgr.FadeData fdata = new FadeMgr.FadeData(1, 1.0f, OnFadeIsBlack);
            fademgr.DoFade(fdata);
        }
    }
    public void OnFadeIsBlack(FadeMgr fmgr, FadeMgr.FadeData fadeData) {
        // Returns early if this component was destroyed while the fade ran.
        if (this == null) {
            return;
        }
        this.UIController.Show(false);

        // Base and IA states are cleared again while the fade is at its end point, before
        // AfterFade resets positions.
        playerRed.BasePlayerStateMachine.SetState(null);
        playerYellow.BasePlayerStateMachine.SetState(null);
        playerGreen.BasePlayerStateMachine.SetState(null);
        playerBlue.BasePlayerStateMachine.SetState(null);

        playerBlue.IA_ST_Machine.SetState(null);
        playerGreen.IA_ST_Machine.SetState(null);
        playerRed.IA_ST_Machine.SetState(null);
        playerYellow.IA_ST_Machine.SetState(null);

        // AfterFade is invoked by name after half a second.
        Invoke("AfterFade", .5f);
    }

    private void AfterFade() {
        FadeMgr.FadeData fdata = new FadeMgr.FadeData(0, 1.0f, OnFadeIsTransparent);
        fademgr.DoFade(fdata);
        // ResetGame draws a new sequence and places everyone while the fade back in runs.
        ResetGame();
    }

    public void StartIteraction() {
        // Starts the self-rescheduling direction changes.
        ChangeDirection();
        player.BasePlayerStateMachine.SetState(null);
        playerRed.BasePlayerStateMachine.SetState(null);
        playerYellow.BasePlayerStateMachine.SetState(null);
        playerGreen.BasePlayerStateMachine.SetState(null);
        playerBlue.BasePlayerStateMachine.SetState(null);

        // Each teammate gets its circling state, which moves it between waypoints and passes the
        // ball back when it holds it.
        playerBlue.IA_ST_Machine.SetState(BlueState);
        playerGreen.IA_ST_Machine.SetState(GreenState);
        playerRed.IA_ST_Machine.SetState(RedState);
        playerYellow.IA_ST_Machine.SetState(YellowState);
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
    }

    public void OnFadeIsTransparent(FadeMgr fmgr, FadeMgr.FadeData fadeData) {
        if (!firstTime) {
            // Raising Show again replays the panel, which re-enters Shown and restarts the state
            // machine in its sequence-showing state.
            SimonAnimator.SetBool("Show", true);
        }
    }

    public override void Update() {
        if (stateMachine != null && stateMachine.Enabled) {

            // base.Update is skipped while the sequence is being shown.
            if (stateMachine.GetCurrentState() != ShowingSecuenceInteractionState) {
                base.Update();
            }

            stateMachine.Update();
            currentState = stateMachine.GetCurrentState().ToString();
        }
    }
}
