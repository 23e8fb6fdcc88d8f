/*
 * Runs a steal-the-ball training round. The human player starts at the origin, and four AI
 * opponents, one of them given the ball, are placed by their behaviour objects. The player has
 * InTime seconds to win the ball. Start builds the teams once, and ResetGame lays out each round.
 * OnStartGame, and later OnFadeIsTransparent, call StartIteraction to give the AI their behaviours
 * and the player user control. Update counts the clock while the round's state machine runs. OnOK
 * ends in success, while OnFail spends a try and either ends the game or goes through the
 * Instructions screen and a fade back into a fresh round.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class StealTheBallGame : BaseTrainingGame
{
    public Text Timer;
    /// <summary>
    /// Looping ticking sound, taken from the Timer text's parent in Start and started by Update
    /// while the clock runs.
    /// </summary>
    AudioSource timer;
    /// <summary>
    /// Warning sound on the Timer text itself, played during the last ten seconds.
    /// </summary>
    AudioSource HurryUp;
    public Team TheTeam;
    public Team OpponentTeam;
    public IAFieldPlayer P1;
    public IAFieldPlayer P2;
    public IAFieldPlayer P3;
    public IAFieldPlayer P4;
    public GameObject UI;
    /// <summary>
    /// Per-opponent AI behaviours; Start sets their distance and offsetGrade, ResetGame asks each
    /// for its opponent's start position through GetPos, and StartIteraction installs them in the
    /// opponents' IA state machines.
    /// </summary>
    public STB_IA_Behaviour P1State = new STB_IA_Behaviour();
    public STB_IA_Behaviour P2State = new STB_IA_Behaviour();
    public STB_IA_Behaviour P3State = new STB_IA_Behaviour();
    public STB_IA_Behaviour P4State = new STB_IA_Behaviour();
    /// <summary>
    /// Tries left, counted down jointly by OnFail and the OnFail(ScreenManager, UIScreen) overload;
    /// a failure that arrives with exactly one try left ends the game as lost.
    /// </summary>
    public int numtries = 3;
    public StateMachine<StealTheBallGame> stateMachine;
    public string currentState;
    public STB_IAInteractionState State1 = new STB_IAInteractionState();
    /// <summary>
    /// Cleared by ResetGame; the screen-load OnFail reads it together with the clock to choose
    /// which failure message to show.
    /// </summary>
    public bool CorrectlyStealed;
    /// <summary>
    /// Seconds elapsed in the current round, advanced only in Update while the state machine runs
    /// and the game is neither finished nor over.
    /// </summary>
    public float currentgameTime;
    public float InTime = 60;
    bool firstTime = true;
    public bool GameOver = false;
    public Animator UIAnimator;
    public Color initialColor;
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    protected override void Start()
    {
        // Each audio source is looked up only if not already assigned: the hurry-up sound on the
        // Timer text, the ticking sound on its parent.
        if (HurryUp == null && Timer != null)
        {
            HurryUp = Timer.GetComponent<AudioSource>();
        }
        if (timer == null && Timer != null)
        {
            timer = Timer.transform.parent.GetComponent<AudioSource>();
        }
        base.Start();
        // Saved so ResetGame and the colour easing in Update can return the clock to its normal
        // colour.
        initialColor = Timer.color;
        stateMachine = new StateMachine<StealTheBallGame>(this);
        // Kept off until StartIteraction, so Update neither ticks the clock nor runs round states
        // during setup.
        stateMachine.Enabled = false;

        // Opponents come from bundle slots 0 to 3, all tinted blue; OnStartGame colours their
        // arrows blue to match.
        P1 = LoadTeamPlayer(ref bundles, 0, true, true, true, (Color32)Color.blue) as IAFieldPlayer;
        P2 = LoadTeamPlayer(ref bundles, 1, true, true, true, (Color32)Color.blue) as IAFieldPlayer;
        P3 = LoadTeamPlayer(ref bundles, 2, true, true, true, (Color32)Color.blue) as IAFieldPlayer;
        P4 = LoadTeamPlayer(ref bundles, 3, true, true, true, (Color32)Color.blue) as IAFieldPlayer;

        P1.transform.parent = transform;
        P2.transform.parent = transform;
        P3.transform.parent = transform;
        P4.transform.parent = transform;

        // All four share distance 7.5 and differ by a quarter turn in offsetGrade (P4 0, P1 90, P2
        // 180, P3 270); these are set before ResetGame calls GetPos.
        P4State.distance = 7.5f;
        P1State.distance = 7.5f;
        P2State.distance = 7.5f;
        P3State.distance = 7.5f;
        P4State.offsetGrade = 0;
        P1State.offsetGrade = 90;
        P2State.offsetGrade = 180f;
        P3State.offsetGrade = 270;

        P4.transform.rotation = Quaternion.Euler(0, 270, 0);
        P2.transform.rotation = Quaternion.Euler(0, 90f, 0);
        P3.transform.rotation = Quaternion.Euler(0, 180f, 0);
        P1.transform.rotation = Quaternion.Euler(0, 0, 0);

        // Opponents must be in OpponentTeam.Players before ResetGame runs, because RandomOwner
        // picks the ball holder from that list.
        OpponentTeam.PlayersPerDistanceToBall.Add(P1);
        OpponentTeam.PlayersPerDistanceToBall.Add(P2);
        OpponentTeam.PlayersPerDistanceToBall.Add(P3);
        OpponentTeam.PlayersPerDistanceToBall.Add(P4);

        P4.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P3.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P1.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P2.SetControl(HumanPlayer.CONTROL_TYPE.IA);

        TheTeam.Players.Add(player);
        OpponentTeam.Players.Add(P1);
        OpponentTeam.Players.Add(P2);
        OpponentTeam.Players.Add(P3);
        OpponentTeam.Players.Add(P4);

        TheTeam.OpponentTeam = OpponentTeam;
        OpponentTeam.OpponentTeam = TheTeam;
        player.MyTeam = TheTeam;
        P1.MyTeam = OpponentTeam;
        P2.MyTeam = OpponentTeam;
        P3.MyTeam = OpponentTeam;
        P4.MyTeam = OpponentTeam;

        // The camera follows the human player instead of the ball.
        cameraMgr.targetBall = null;
        cameraMgr.anotherTarget = player.transform;
        // The player stays AI-controlled until StartIteraction or CallToStartGameBase hands it to
        // the user.
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);

        if (UI)
        {
            // The UI object is moved under the Canvas of the scene's BaseScene, with its local
            // position, rotation and scale reset, so it keeps its authored layout relative to that
            // canvas.
            Canvas canvas = GameObject.FindObjectOfType<BaseScene>().GetComponentInChildren<Canvas>();
            GameObject UIinst = UI;
            UIinst.transform.parent = canvas.transform;
            UIinst.transform.localPosition = Vector3.zero;
            UIinst.transform.localRotation = Quaternion.identity;
            UIinst.transform.localScale = Vector3.one;
        }
        UIAnimator = UI.GetComponent<Animator>();

        ResetGame();
    }
    void RandomOwner()
    {
        // Unity's integer Random.Range excludes the upper bound, so with four opponents the index
        // is 0 to 3.
        int randomChoice = UnityEngine.Random.Range(0, OpponentTeam.Players.Count);
        BasePlayer selectedPlayer = OpponentTeam.Players[randomChoice];
        // The ball is moved onto the chosen opponent before SetOwner makes that opponent its
        // holder.
        Ball.transform.position = selectedPlayer.transform.position;
        Ball.SetOwner(selectedPlayer);
    }
    public void FinishGame()
    {
        // Called by name through Invoke from OnOK, one second after a success.
        OnFinishGame(true, localization.GetLocalizatedKey("AcomplishLevel"));
    }
    protected override void ResetGame()
    {
        GameOver = false;
        Timer.color = initialColor;
        currentgameTime = 0;
        CorrectlyStealed = false;
        // Each opponent's steering group holds the other three opponents and the human player,
        // never the opponent itself.
        P1.Steering.SetMembers(new List<MovingEntity>(new MovingEntity[] { P2, P3, P4, player }));
        P2.Steering.SetMembers(new List<MovingEntity>(new MovingEntity[] { P1, P3, P4, player }));
        P3.Steering.SetMembers(new List<MovingEntity>(new MovingEntity[] { P1, P2, P4, player }));
        P4.Steering.SetMembers(new List<MovingEntity>(new MovingEntity[] { P1, P2, P3, player }));
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        firstTime = false;
        // The ball is reset before anyone moves; RandomOwner at the end then places it on an
        // opponent at that opponent's new position.
        Ball.Reset();

        P1.transform.position = P1State.GetPos();
        P2.transform.position = P2State.GetPos();
        P3.transform.position = P3State.GetPos();
        P4.transform.position = P4State.GetPos();

        P4.transform.rotation = Quaternion.Euler(0, 270, 0);
        P2.transform.rotation = Quaternion.Euler(0, 90f, 0);
        P3.transform.rotation = Quaternion.Euler(0, 180f, 0);
        P1.transform.rotation = Quaternion.Euler(0, 0, 0);
        // The human player is placed at the origin, facing 180 degrees.
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        player.transform.position = Vector3.zero;

        P1.ResetAnimation();
        P2.ResetAnimation();
        P3.ResetAnimation();
        P4.ResetAnimation();
        player.ResetAnimation();
        // Clears steering and states left from the previous round before a new ball holder is
        // picked and the camera snaps to its target.
        ResetStates();
        RandomOwner();
        cameraMgr.SetAtTarget();
        base.ResetGame();
    }

    public override void OnStartGame()
    {
        // Arrows are recoloured only if an ArrowsMgr exists in the scene.
        ArrowsMgr arrowMgr = GameObject.FindObjectOfType<ArrowsMgr>();

        if (arrowMgr != null)
        {
            arrowMgr.ChangeAssociatedColor(P1, Color.blue);
            arrowMgr.ChangeAssociatedColor(P2, Color.blue);
            arrowMgr.ChangeAssociatedColor(P3, Color.blue);
            arrowMgr.ChangeAssociatedColor(P4, Color.blue);
        }
        StartIteraction();
        base.OnStartGame();
    }

    /// <summary>
    /// Gives the player to the user, shows the UI and enables the gamepad; reached at the end of
    /// the fade back after a failed try.
    /// </summary>
    public void CallToStartGameBase()
    {
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
        UIController.Show(true);
        ActivateGamePad(true);
    }

    /// <summary>
    /// Finished guards against a repeated OK: only the first one plays the sound and schedules
    /// FinishGame one second later.
    /// </summary>
    public void OnOK()
    {
        UIController.Show(false);
        if (!Finished)
        {
            Finished = true;
            PlayOkSound();
            Invoke("FinishGame", 1f);
        }
    }

    /// <summary>
    /// Stops both clock sounds and clears all states, then either ends the game on the last try or
    /// loads the Instructions screen. That screen's load event is caught by the OnFail overload
    /// below, which spends the try.
    /// </summary>
    public void OnFail()
    {
        if (HurryUp && HurryUp.isPlaying)
        {
            HurryUp.Stop();
        }
        if (timer && timer.isPlaying)
        {
            timer.Stop();
        }
        UIController.Show(false);
        ResetStates();
        // With numtries at 3, the first two failures go to Instructions (3 to 2, then 2 to 1 in
        // the overload), and the third ends the game here.
        if (numtries == 1)
        {
            numtries--;
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }
        else
        {
            PlayFailSound();
            mgr.LoadScreen("Instructions");
            // The overload unsubscribes itself once an Instructions screen has loaded.
            mgr.OnLoadScreen += OnFail;
        }
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
    }
    void ResetStates()
    {
        player.Steering.DisactivateAll();
        P1.Steering.DisactivateAll();
        P2.Steering.DisactivateAll();
        P3.Steering.DisactivateAll();
        P4.Steering.DisactivateAll();

        player.BasePlayerStateMachine.SetState(null);
        P1.BasePlayerStateMachine.SetState(null);
        P2.BasePlayerStateMachine.SetState(null);
        P3.BasePlayerStateMachine.SetState(null);
        P4.BasePlayerStateMachine.SetState(null);

        P1.IA_ST_Machine.SetState(null);
        P2.IA_ST_Machine.SetState(null);
        P3.IA_ST_Machine.SetState(null);
        P4.IA_ST_Machine.SetState(null);

        player.SetTargetWhereYouLookAt();
        P1.SetTargetWhereYouLookAt();
        P2.SetTargetWhereYouLookAt();
        P3.SetTargetWhereYouLookAt();
        P4.SetTargetWhereYouLookAt();
    }

    /// <summary>
    /// Runs on every screen load after a failure; screens other than Instructions are ignored and
    /// leave this handler subscribed.
    /// </summary>
    void OnFail(ScreenManager mgr, UIScreen screen)
    {
        stateMachine.Enabled = false;
        UIAnimator.SetBool("Show", false);
        if (screen is Instructions)
        {
            numtries--;
            string message = string.Empty;
            if (numtries == 0)
            {
            }
            else
            {
                Dictionary<string, string> replacements = new Dictionary<string, string>();
                // Running out of time means currentgameTime has reached InTime; any other
                // unsuccessful end uses the action message, and [[tries]] is replaced with the
                // tries left.
                if (!CorrectlyStealed && currentgameTime >= InTime)
                {
                    message = localization.GetLocalizatedKey("StealTheBallFailByTime");
                }
                else if (!CorrectlyStealed)
                {
                    message = localization.GetLocalizatedKey("StealTheBallFailByAction");
                }
                replacements.Add("[[tries]]", Convert.ToString(numtries));
                message = message.ReplaceVarsWithDict(replacements);
                // When the Instructions screen hides, Screen_OnHidden starts the fade that
                // rebuilds the round.
                screen.OnHidden += Screen_OnHidden;
            }
            (screen as Instructions).SetInstructions(message);
            mgr.OnLoadScreen -= OnFail;
        }
    }

    void FinishGame(UIScreen screen)
    {
        screen.OnHidden -= Screen_OnHidden;
        if (this != null)
        {
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }
    }
    void Screen_OnHidden(UIScreen screen)
    {
        // Unsubscribes at once so a single hide triggers a single fade; the this != null test uses
        // Unity's destroyed-object comparison to skip the fade once this component is gone.
        screen.OnHidden -= Screen_OnHidden;
        if (this != null)
        {
            // OnFadeIsBlack is passed as this fade's callback.
            FadeMgr.FadeData data = new FadeMgr.FadeData(1f, 1f, OnFadeIsBlack);
            fademgr.DoFade(data);
        }
    }
    /// <summary>
    /// While the screen is dark, the UI is hidden and the opponents' states are cleared; AfterFade
    /// follows half a second later.
    /// </summary>
    public void OnFadeIsBlack(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {

        UIController.Show(false);

        P1.BasePlayerStateMachine.SetState(null);
        P3.BasePlayerStateMachine.SetState(null);
        P4.BasePlayerStateMachine.SetState(null);
        P2.BasePlayerStateMachine.SetState(null);

        P2.IA_ST_Machine.SetState(null);
        P4.IA_ST_Machine.SetState(null);
        P1.IA_ST_Machine.SetState(null);
        P3.IA_ST_Machine.SetState(null);
        Invoke("AfterFade", 0.5f);
    }
    /// <summary>
    /// Starts the fade back with OnFadeIsTransparent as its callback, then lays out a new round
    /// with ResetGame.
    /// </summary>
    void AfterFade()
    {
        FadeMgr.FadeData data = new FadeMgr.FadeData(0f, 1f, OnFadeIsTransparent);
        fademgr.DoFade(data);
        ResetGame();
    }
    /// <summary>
    /// Enables the round state machine at State1, shows the clock UI, clears each player's base
    /// state, gives each opponent its behaviour and finally hands the player to the user.
    /// </summary>
    public void StartIteraction()
    {
        stateMachine.Enabled = true;
        stateMachine.SetState(State1);
        UIAnimator.SetBool("Show", true);
        player.BasePlayerStateMachine.SetState(null);
        P1.BasePlayerStateMachine.SetState(null);
        P3.BasePlayerStateMachine.SetState(null);
        P4.BasePlayerStateMachine.SetState(null);
        P2.BasePlayerStateMachine.SetState(null);

        P2.IA_ST_Machine.SetState(P2State);
        P4.IA_ST_Machine.SetState(P4State);
        P1.IA_ST_Machine.SetState(P1State);
        P3.IA_ST_Machine.SetState(P3State);
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
    }
    public void OnFadeIsTransparent(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
        UIController.Show(true);
        CallToStartGameBase();
        StartIteraction();
    }
    public override void Update()
    {
        base.Update();
        if (stateMachine != null && stateMachine.Enabled)
        {
            if (!Finished && !GameOver)
            {
                stateMachine.Update();
                currentState = stateMachine.GetCurrentState().ToString();
                currentgameTime += Time.deltaTime;

                if (Timer != null)
                {
                    // Sounds are not started while Time.timeScale is 0.
                    if (timer && !timer.isPlaying && !GameOver && Time.timeScale != 0)
                    {
                        timer.Play();
                    }
                    // The cast to int truncates: with InTime 60, at 50.3 s elapsed the 9.7 s left
                    // shows as 9, so the warning begins once just over 50 s have passed.
                    float current = (int)(InTime - currentgameTime);
                    if (current < 10)
                    {
                        if (HurryUp && !HurryUp.isPlaying && !GameOver && Time.timeScale != 0)
                        {
                            HurryUp.Play();
                        }
                        // Lerping by deltaTime moves the colour a frame-sized fraction of the way
                        // each frame, easing it towards red or back rather than switching.
                        Timer.color = Color.Lerp(Timer.color, Color.red, Time.deltaTime);
                    }
                    else
                    {
                        Timer.color = Color.Lerp(Timer.color, initialColor, Time.deltaTime);
                    }

                    // Clamped so the display never shows a negative number after time runs out.
                    Timer.text = Mathf.Max(0f, current).ToString();
                }
            }
        }
    }
    /// <summary>
    /// Stops both clock sounds whenever the component is disabled.
    /// </summary>
    void OnDisable()
    {
        if (HurryUp && HurryUp.isPlaying)
        {
            HurryUp.Stop();
        }
        if (timer && timer.isPlaying)
        {
            timer.Stop();
        }
    }
}
