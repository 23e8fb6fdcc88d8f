/*
 * Runs a timed training drill. Four computer-controlled opponents pass a ball among themselves
 * while the user's player tries to take it. Start loads and wires the opponents, and ResetGame
 * restores the shop inventory snapshot, steering neighbours and positions, then hands the ball to
 * a random opponent. Each frame, Update drives SSTB_IAInteractionState, which ends a round through
 * OnOK or OnFail based on the clock, the remaining power-ups and who holds the ball. A failed
 * round shows the Instructions screen with the tries left, fades to black, resets and fades back
 * in. A success or the last try ends the game through OnFinishGame. The file also holds an
 * IAPlayer state that guards a home spot and passes on a timer, and a round check for
 * StealTheBallGame in which a steal counts only while sliding.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;

public class SpeedStealTheBallGame :  BaseTrainingGame
{
    /// <summary>
    /// Ring behaviours for the four opponents. Start gives each a distance of 7.5 and an angle of
    /// 0, 90, 180 or 270 degrees, and StartIteraction installs them in the opponents' IA state
    /// machines.
    /// </summary>
    public SSTB_IA_Behaviour P1State = new SSTB_IA_Behaviour();
    public SSTB_IA_Behaviour P2State = new SSTB_IA_Behaviour();
    public SSTB_IA_Behaviour P3State = new SSTB_IA_Behaviour();
    public SSTB_IA_Behaviour P4State = new SSTB_IA_Behaviour();

    public Text Timer;
    /// <summary>
    /// Taken in Awake from the Timer's parent; it plays while the clock runs.
    /// </summary>
    AudioSource timer;
    /// <summary>
    /// Taken in Awake from the Timer text itself; it plays once fewer than 10 whole seconds remain.
    /// </summary>
    AudioSource HurryUp;

    /// <summary>
    /// Tries left. OnFail ends the game when it is 1, and otherwise the Instructions handler lowers
    /// it by one.
    /// </summary>
    public int numtries = 3;
    public Team TheTeam;
    public Team OpponentTeam;
    public IAFieldPlayer P1;
    public IAFieldPlayer P2;
    public IAFieldPlayer P3;
    public IAFieldPlayer P4;
    public GameObject UI;

    public SSTB_IAInteractionState State1 = new SSTB_IAInteractionState();
    public StateMachine<SpeedStealTheBallGame> stateMachine;
    public string currentState;

    /// <summary>
    /// Length of one round in seconds, compared against currentgameTime.
    /// </summary>
    public float InTime = 60;
    /// <summary>
    /// Set by the interaction state when a round ends; OnFail's message handler uses it to choose
    /// which failure text to show.
    /// </summary>
    public bool CorrectlyStealed = false;
    public float currentgameTime = 0;
    public bool GameOver = false;
    public Animator UIAnimator;
    public Color initialColor;
    /// <summary>
    /// ResetInventory passes !firstTime to the power-up manager. ResetGame clears this flag right
    /// after that call, so the first reset passes false and every later one passes true.
    /// </summary>
    bool firstTime = true;
    public PowerUpUIMgr PowerUps;
    public UserInventory inventory;
    /// <summary>
    /// Deep copy of the shop items taken in Awake. ResetInventory rebuilds the live list from it,
    /// so power-ups used in one round return for the next.
    /// </summary>
    List<ShopItem> CopyOfItems = new List<ShopItem>();

    protected override void Awake()
    {
        
        // The copy is taken before base.Awake, so it holds the inventory as it stood when this
        // component woke.
        foreach (ShopItem item in inventory.InventoryData.shop.ShopItems)
        {
            CopyOfItems.Add(new ShopItem(item.Name, item.Type, item.Prize, item.Description, item.Source, item.Number, item.Unique));
        }
        if (HurryUp == null && Timer != null)
        {
            HurryUp = Timer.GetComponent<AudioSource>();
        }
        if (timer==null && Timer!=null)
        {
            timer = Timer.transform.parent.GetComponent<AudioSource>();

        }
        base.Awake();
    }
    private void ResetInventory()
    {

        inventory.InventoryData.shop.ShopItems.Clear();

        foreach (ShopItem item in CopyOfItems)
        {
            inventory.InventoryData.shop.ShopItems.Add(new ShopItem(item.Name, item.Type, item.Prize, item.Description, item.Source, item.Number, item.Unique));
        }

        if (PowerUps == null)
        {
            PowerUps = FindObjectOfType<PowerUpUIMgr>();
        }
        // The power-up manager gets the restored inventory with save off, so resetting a round
        // does not write the inventory out.
        PowerUps.save = false;
        PowerUps.inventory = inventory;

        PowerUps.ResetMgr(!firstTime);
    }

    protected override void Start()
    {
        // base.Start runs first; the lines below read player, bundles and cameraMgr.
        base.Start();
        initialColor = Timer.color;
        stateMachine = new StateMachine<SpeedStealTheBallGame>(this);
        // The game state machine stays off until StartIteraction, so Update does no round checks
        // or timing while the intro plays.
        stateMachine.Enabled = false;
        // Opponents are loaded from team slots 0 to 3 and parented to this object.
        P1 = BaseTrainingGame.LoadTeamPlayer(ref bundles, 0, true, true, true, Color.blue) as IAFieldPlayer;
        P2 = BaseTrainingGame.LoadTeamPlayer(ref bundles, 1, true, true, true, Color.blue) as IAFieldPlayer;
        P3 = BaseTrainingGame.LoadTeamPlayer(ref bundles, 2, true, true, true, Color.blue) as IAFieldPlayer;
        P4 = BaseTrainingGame.LoadTeamPlayer(ref bundles, 3, true, true, true, Color.blue) as IAFieldPlayer;

        P1.transform.parent = this.transform;
        P2.transform.parent = this.transform;
        P3.transform.parent = this.transform;
        P4.transform.parent = this.transform;

        P4State.distance = 7.5f;
        P1State.distance = 7.5f;
        P2State.distance = 7.5f;
        P3State.distance = 7.5f;

        P4State.offsetGrade = 0;
        P1State.offsetGrade = 90;
        P2State.offsetGrade = 180;
        P3State.offsetGrade = 270;


        // Starting headings for each opponent. ResetGame sets the same values again each round.
        P4.transform.rotation = Quaternion.Euler(0, 270, 0);
        P2.transform.rotation = Quaternion.Euler(0, 90, 0);
        P3.transform.rotation = Quaternion.Euler(0, 180, 0);
        P1.transform.rotation = Quaternion.Euler(0, 0, 0);

        OpponentTeam.PlayersPerDistanceToBall.Add(P1);
        OpponentTeam.PlayersPerDistanceToBall.Add(P2);
        OpponentTeam.PlayersPerDistanceToBall.Add(P3);
        OpponentTeam.PlayersPerDistanceToBall.Add(P4);

        // All four opponents stay under IA control for the whole game.
        P4.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P3.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P1.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P2.SetControl(HumanPlayer.CONTROL_TYPE.IA);


        TheTeam.Players.Add(player);
       
        OpponentTeam.Players.Add(P1);
        OpponentTeam.Players.Add(P2);
        OpponentTeam.Players.Add(P3);
        OpponentTeam.Players.Add(P4);


        // Both teams point at each other and every player points at its own team. The power-up
        // check in Update and the pass logic rely on these links.
        TheTeam.OpponentTeam = OpponentTeam;
        OpponentTeam.OpponentTeam = TheTeam;
        player.MyTeam = TheTeam;
        P1.MyTeam = OpponentTeam;
        P2.MyTeam = OpponentTeam;
        P3.MyTeam = OpponentTeam;
        P4.MyTeam = OpponentTeam;



        cameraMgr.targetBall = null;
        cameraMgr.anotherTarget = player.transform;

        // The user's player is under IA control until CallToStartGameBase or StartIteraction hands
        // control to the user.
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);

        if (UI)
        {
            // The UI object is moved under the scene canvas, and its local transform is reset so
            // it sits at the canvas origin with unit scale.
            Canvas canvas = FindObjectOfType<BaseScene>().GetComponentInChildren<Canvas>();
            GameObject UIinst = UI;
            UIinst.transform.parent = canvas.transform;
            UIinst.transform.localPosition = Vector3.zero;
            UIinst.transform.localRotation = Quaternion.identity;
            UIinst.transform.localScale = Vector3.one;
        }
        ResetGame();
        // Assigned after ResetGame, which does not use it. StartIteraction and the Instructions
        // handler toggle its "Show" flag.
        UIAnimator = UI.GetComponent<Animator>();

    }
    
    void RandomOwner()
    {
        // Random.Range with ints excludes the upper bound, so any of the four opponents can be
        // picked.
        int randomChoice = UnityEngine.Random.Range(0, OpponentTeam.Players.Count);
        BasePlayer selectedPlayer = OpponentTeam.Players[randomChoice];
        // The ball is moved onto the chosen player before SetOwner so it starts at that player's
        // feet.
        Ball.transform.position = selectedPlayer.transform.position;
        Ball.SetOwner(selectedPlayer);

    }

    public void FinishGame()
    {
        OnFinishGame(true, localization.GetLocalizatedKey("AcomplishLevel"));
    }
    protected override void ResetGame()
    {

        // Restores the shop items from the snapshot and resets the power-up manager before the
        // round state is cleared.
        ResetInventory();
        GameOver = false;
        Timer.color = initialColor;

        currentgameTime = 0;
        CorrectlyStealed = false;


        // Each opponent's steering group holds the other three opponents plus the user's player,
        // never itself.
        List<MovingEntity> p1Members = new List<MovingEntity>();
        p1Members.Add(P2);
        p1Members.Add(P3);
        p1Members.Add(P4);
        p1Members.Add(player);
        P1.Steering.SetMembers(p1Members);

        List<MovingEntity> p2Members = new List<MovingEntity>();
        p2Members.Add(P1);
        p2Members.Add(P3);
        p2Members.Add(P4);
        p2Members.Add(player);
        P2.Steering.SetMembers(p2Members);



        List<MovingEntity> p3Members = new List<MovingEntity>();
        p3Members.Add(P1);
        p3Members.Add(P2);
        p3Members.Add(P4);
        p3Members.Add(player);
        P3.Steering.SetMembers(p3Members);

        List<MovingEntity> p4Members = new List<MovingEntity>();
        p4Members.Add(P1);
        p4Members.Add(P2);
        p4Members.Add(P3);
        p4Members.Add(player);
        P4.Steering.SetMembers(p4Members);

        P1.ResetAnimation();
        P2.ResetAnimation();
        P3.ResetAnimation();
        P4.ResetAnimation();
        player.ResetAnimation();
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        firstTime = false;
        // The ball is reset before players are placed and before RandomOwner assigns it a new
        // owner.
        Ball.Reset();
        P1.transform.position = P1State.GetPos();
        P2.transform.position = P2State.GetPos();
        P3.transform.position = P3State.GetPos();
        P4.transform.position = P4State.GetPos();
        P4.transform.rotation = Quaternion.Euler(0, 270, 0);
        P2.transform.rotation = Quaternion.Euler(0, 90, 0);
        P3.transform.rotation = Quaternion.Euler(0, 180, 0);
        P1.transform.rotation = Quaternion.Euler(0, 0, 0);
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        // The user's player starts at the ring centre facing 180 degrees, with the opponents on
        // the ring.
        player.transform.position = Vector3.zero;
        // Steering and player states are cleared before the ball owner is chosen, so no leftover
        // action runs against the new owner.
        ResetStates();
        RandomOwner();
        cameraMgr.SetAtTarget();

        base.ResetGame();

    }
    public override void OnStartGame()
    {

        // Opponent arrow markers are set to blue only if an ArrowsMgr exists in the scene.
        ArrowsMgr mgr = FindObjectOfType<ArrowsMgr>();
        if (mgr != null)
        {
            mgr.ChangeAssociatedColor(P1, Color.blue);
            mgr.ChangeAssociatedColor(P2, Color.blue);
            mgr.ChangeAssociatedColor(P3, Color.blue);
            mgr.ChangeAssociatedColor(P4, Color.blue);

        }


        StartIteraction();
        base.OnStartGame();
    }
    /// <summary>
    /// Hands the player to the user, shows the game UI and turns on the gamepad.
    /// OnFadeIsTransparent calls it when a retry starts.
    /// </summary>
    public void CallToStartGameBase()
    {
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
        this.UIController.Show(true);
        ActivateGamePad(true);
    }
    public void OnOK()
    {

        this.UIController.Show(false);
        // Finished guards against a second success call; FinishGame runs after a one-second delay.
        if (!Finished)
        {
            PlayOkSound();
            Finished = true;
            Invoke("FinishGame", 1);
        }
    }
    /// <summary>
    /// Called by the interaction state when a round is lost.
    /// </summary>
    public void OnFail()
    {
        // Both clock sounds are stopped before the outcome is handled.
        if (HurryUp && HurryUp.isPlaying)
        {
            HurryUp.Stop();
        }
        if (timer && timer.isPlaying)
        {
            timer.Stop();
        }
        this.UIController.Show(false);
        ResetStates();
        // With one try left, the game ends here as a loss.
        if (numtries == 1)
        {

            numtries--;
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }
        else
        {
            // With tries remaining, the Instructions screen is loaded, and the two-argument OnFail
            // overload runs when that screen loads to set the retry message.
            PlayFailSound();
            mgr.LoadScreen("Instructions");
            mgr.OnLoadScreen += OnFail;

        }

        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);

    }
    /// <summary>
    /// Clears steering behaviours and player states on all five players and points each player's
    /// target where it is looking. Only the opponents have their IA state cleared.
    /// </summary>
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
    /// Handles the Instructions screen loading after a failed round.
    /// </summary>
    void OnFail(ScreenManager mgr, UIScreen screen)
    {
        stateMachine.Enabled = false;
        UIAnimator.SetBool("Show", false);

        if (screen is Instructions)
        {
            // Example: with 3 tries, the first failure reaches here and numtries becomes 2, which
            // is then put into the [[tries]] slot of the message.
            numtries--;
            string message = string.Empty;
            if (numtries == 0)
            {
            }
            else
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();

                // Failure reasons: the clock ran out, the ball was taken without a speed boost, or
                // the power-ups ran out. The interaction state sets CorrectlyStealed true for the
                // last case, so that case lands in the final branch.
                if (!CorrectlyStealed && currentgameTime >= InTime)
                {
                    message = localization.GetLocalizatedKey("StealTheBallFailByTime");
                }
                else if (!CorrectlyStealed)
                {

                    message = localization.GetLocalizatedKey("SpeedStealTheBallFailByAction");
                }
                else
                {
                    message = localization.GetLocalizatedKey("SpeedStealTheBallFailByNotRemainingPowerUps");
                }
                dictionary.Add("[[tries]]", numtries.ToString());
                message = message.ReplaceVarsWithDict(dictionary);
                // When the Instructions screen is hidden, the fade and reset sequence starts.
                screen.OnHidden += Screen_OnHidden;


            }

            (screen as Instructions).SetInstructions(message);
            // The handler unsubscribes so later screen loads do not run this failure logic again.
            mgr.OnLoadScreen -= OnFail;
        }
    }

    void FinishGame(UIScreen screen)
    {
        screen.OnHidden -= Screen_OnHidden;
        // `this != null` uses Unity's destroyed-object check, so nothing runs on a game object
        // already torn down.
        if (this != null)
        {
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }

    }

    void Screen_OnHidden(UIScreen screen)
    {
        screen.OnHidden -= Screen_OnHidden;
        if (this != null)
        {
            // Fades to black and calls OnFadeIsBlack once the screen is covered.
            FadeMgr.FadeData fade = new FadeMgr.FadeData(1, 1, OnFadeIsBlack);

            fademgr.DoFade(fade);
        }
    }
    /// <summary>
    /// While the screen is black, the UI is hidden and opponent states are cleared. After half a
    /// second, AfterFade fades back and resets the round.
    /// </summary>
    public void OnFadeIsBlack(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {

        this.UIController.Show(false);
        P1.BasePlayerStateMachine.SetState(null);
        P3.BasePlayerStateMachine.SetState(null);
        P4.BasePlayerStateMachine.SetState(null);
        P2.BasePlayerStateMachine.SetState(null);
        P2.IA_ST_Machine.SetState(null);
        P4.IA_ST_Machine.SetState(null);
        P1.IA_ST_Machine.SetState(null);
        P3.IA_ST_Machine.SetState(null);
        this.Invoke("AfterFade", 0.5f);


    }
    void AfterFade()
    {
       
        FadeMgr.FadeData fade = new FadeMgr.FadeData(0, 1, OnFadeIsTransparent);

        fademgr.DoFade(fade);
        // The round is reset while the fade back runs. OnFadeIsTransparent then starts play.
        ResetGame();
    }
    /// <summary>
    /// Starts a round: it enables the game state machine on State1, shows the UI, puts each
    /// opponent in its ring behaviour and gives the user control.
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
     
        this.UIController.Show(true);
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
                // Auto-steal assist: it applies only while a power-up is active and someone owns
                // the ball.
                if (player.MyTeam.PowerUpMgr.ActivePowerUp != null && player.Ball.owner != this && player.Ball.owner != null)
                {
                    Vector3 localTargetPos = player.transform.InverseTransformPoint(player.Ball.transform.position);

                    // The ball's position in the player's local space is checked. A z between 0
                    // and 0.5 means the ball is just ahead within half a unit; x is not checked.
                    // For example, a local position of (0.3, 0, 0.2) triggers a slide of strength
                    // 10 toward where the ball will be 0.1 s later.
                    if (localTargetPos.z > 0 && localTargetPos.z < 0.5f)
                    {
                       
                        HumanFieldPlayer fieldPlayer = player as HumanFieldPlayer;

                        fieldPlayer.Slide(10, Ball.GetPlanarFuturePosition(0.1f));

                    }

                }
                stateMachine.Update();
                currentState = stateMachine.GetCurrentState().ToString();
                // The round clock advances only while the state machine is on and the round is not
                // over.
                currentgameTime += Time.deltaTime;
               

                if (Timer != null)
                {
                    // The ticking sound is not started while the game is paused (timeScale 0).
                    if(timer && !timer.isPlaying && !GameOver && Time.timeScale != 0)
                    {
                        timer.Play();
                    }
                    // Whole seconds left, truncated. Example: InTime 60 and currentgameTime 52.4
                    // give 7, which is under 10, so the hurry-up sound starts and the text colour
                    // eases toward red.
                    float value = (int)(InTime - currentgameTime);
                    if(value < 10)
                    {
                        if (HurryUp && !HurryUp.isPlaying && !GameOver && Time.timeScale != 0)
                        {
                            HurryUp.Play();
                        }
                        Timer.color = Color.Lerp(Timer.color, Color.red, Time.deltaTime);

                    }
                    else
                    {
                        Timer.color = Color.Lerp(Timer.color, initialColor, Time.deltaTime);
                    }
                    // Clamped so the display never shows a negative count once time runs past
                    // InTime.
                    Timer.text = Mathf.Max(0, value).ToString();
                }

            }
        }
    }

    /// <summary>
    /// Silences both clock sounds when the component is disabled.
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
public class SSTB_IAInteractionState : BaseState<SpeedStealTheBallGame>
{

    public override void OnBegin(SpeedStealTheBallGame Game, BaseState<SpeedStealTheBallGame> fromState)
    {

    }
    /// <summary>
    /// Checks for a round end once per frame. The first condition met ends the round, and GameOver
    /// stops further checks.
    /// </summary>
    public override void OnUpdate(SpeedStealTheBallGame Game)
    {
        if (!Game.GameOver)
        {if(Game.inventory.InventoryData.shop.ShopItems.Count == 0 && !Game.PowerUps.gameObject.activeSelf) {
                Game.CorrectlyStealed = true;
                Game.GameOver = true;
                // Keeps the clock one second below InTime so the message handler's time-out branch
                // is not taken.
                Game.currentgameTime = Game.InTime-1;
                Game.OnFail();
                return;
            }
            if (Game.currentgameTime >= Game.InTime)
            {
                Game.CorrectlyStealed = false;
                Game.GameOver = true;
                Game.OnFail();
                return;
            }
            if (Game.Ball.Owner == Game.player)
            {
                Game.GameOver = true;
                // Taking the ball counts only with a speed multiplier above 1. A player at 1.0
                // gets the ball but still fails.
                Game.CorrectlyStealed = (Game.player.SpeedMultiplicator>1f);
                if (Game.CorrectlyStealed)
                {
                    Game.OnOK();
                }
                else
                {
                    Game.OnFail();
                }
                return;
            }

  
        }
    }
    public override void OnFixedUpdate(SpeedStealTheBallGame Game)
    {


    }
    public override void OnFinish(SpeedStealTheBallGame Game, BaseState<SpeedStealTheBallGame> toState)
    {

    }

    public override void OnDisactivateStateMachine(SpeedStealTheBallGame Game)
    {


    }

    public override void OnActivateStateMachine(SpeedStealTheBallGame Game)
    {

    }
}
/// <summary>
/// IAPlayer state that returns to a home spot and faces the ball. While holding the ball, it passes
/// at random or after a random delay.
/// </summary>
public class STB_IA_Behaviour: BaseState<IAPlayer>
{

    /// <summary>
    /// Range, in seconds, for the random hold time before a forced pass.
    /// </summary>
    protected  float       MaxTime1 = 4.0f;
    protected float         MaxTime2 = 8.0f;
    public float distance = 7;
    public float offsetGrade = 0;
    public float CurrentMaxTime = 0;

    private IAPlayer Owner;

    public float timer = 0;

    private Vector3 homePosition;

    public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
    {

        this.Owner = Owner;
        Owner.Steering.ObstacleAvoidanceOn();
        Owner.Steering.ArriveOff();
        Owner.Steering.WallAvoidanceOff();
        Owner.Steering.PursuitOff();
        Owner.Steering.SeekOff();
        // Home is wherever the player stands when the state begins.
        homePosition = Owner.transform.position;
    }

    /// <summary>
    /// Point on a circle around the origin. The right vector is rotated by offsetGrade about Y and
    /// scaled by distance. Example: offsetGrade 90 and distance 7 give (0, 0, -7).
    /// </summary>
    public Vector3 GetPos()
    {
       
        Vector3 target = Quaternion.Euler(0, offsetGrade,0) * Vector3.right;
        target *= distance;
        return target;
    }

    public override void OnActivateStateMachine(IAPlayer Owner)
    {

    }

    public override void OnDisactivateStateMachine(IAPlayer Owner)
    {

    }

    public override void OnUpdate(IAPlayer Owner)
    {
        if (Owner.Ball.Owner == Owner)
        {
            // On any frame there is a roughly 2% chance of a random pass, but only when the
            // player's own state machine is idle.
            float Passvalue = UnityEngine.Random.Range(0f, 1f);
            if (Passvalue > 0.98f && Owner.BasePlayerStateMachine.IsState(null))
            {
              Owner.RandomPass();
            }

            if (CurrentMaxTime == 0)
            {
                // A new hold limit between 4 and 8 seconds is drawn once per possession. Zero
                // marks it as not yet drawn.
                CurrentMaxTime = UnityEngine.Random.Range(MaxTime1, MaxTime2);
            }

            timer += Time.deltaTime;

            if (timer > CurrentMaxTime && Owner.BasePlayerStateMachine.IsState(null))
            {
                // Clamping keeps the timer at the limit, so a pass blocked by a busy state is
                // retried on each later frame.
                timer = CurrentMaxTime;
                Owner.RandomPass();
            }

            Owner.Steering.ArriveOff();

            // A threatened holder passes to the best teammate, whatever the timer says.
            if (Owner.IsThreatened)
            {
                Owner.PassToBestPlayer(true);
            }

        }
        else
        {
            // Without the ball, the hold timer is cleared so the next possession draws a new
            // limit.
            CurrentMaxTime = 0;
            timer = 0;
            Owner.Steering.SetTarget(homePosition);
            if (Owner.Steering.AtTarget())
            {
                Owner.Steering.ArriveOff();
                // At home, the player stops arriving and turns toward the ball at five times the
                // frame time.
                Owner.LookAtBall(UnityEngine.Time.deltaTime* 5);
            }
            else
            {
                Owner.Steering.ArriveOn();
            }
        }
    }
    public override void OnFixedUpdate(IAPlayer Owner)
    {
    }

    public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
    {

    }
}
/// <summary>
/// Round check for StealTheBallGame. Time running out fails the round. Taking the ball succeeds
/// only while the player is in its sliding state.
/// </summary>
public class STB_IAInteractionState : BaseState<StealTheBallGame>
{
    public override void OnBegin(StealTheBallGame Game, BaseState<StealTheBallGame> fromState)
    {

    }
    public override void OnUpdate(StealTheBallGame Game)
    {
        if (!Game.GameOver)
        {
            if (Game.currentgameTime >= Game.InTime)
            {
                Game.CorrectlyStealed = false;
                Game.GameOver = true;
                Game.OnFail();
                return;
            }
            if (Game.Ball.Owner == Game.player)
            {
                Game.GameOver = true;
                Game.CorrectlyStealed = (Game.player.BasePlayerStateMachine.IsState(Game.player.SlidingState));
                if (Game.CorrectlyStealed)
                {
                    Game.OnOK();
                }
                else
                {
                    Game.OnFail();
                }
                return;
            }


        }
    }
    public override void OnFixedUpdate(StealTheBallGame Game)
    {


    }
    public override void OnFinish(StealTheBallGame Game, BaseState<StealTheBallGame> toState)
    {

    }

    public override void OnDisactivateStateMachine(StealTheBallGame Game)
    {


    }

    public override void OnActivateStateMachine(StealTheBallGame Game)
    {

    }
}
