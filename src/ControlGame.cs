/*
 * Runs a colour-matching training round in which five team members, each tied to a colour, must
 * each enter the spawn point lit in that colour before the countdown ends. Start loads the four
 * extra players and maps every player to a colour, then ResetGame places them on a circle and
 * subscribes OnTrigger to every spawn point. RandomizeSpawnPoints picks up to five spawn points
 * and gives each a distinct colour. OnTrigger removes a player from TheTeam on a match and calls
 * OnOK once the team is empty, while a wrong colour, or the timer in Update, calls OnFail. OnFail
 * either ends the game or shows the Instructions screen, and hiding that screen starts a fade
 * chain (Screen_OnHidden, OnFadeIsBlack, AfterFade, OnFadeIsTransparent) that re-randomizes,
 * resets and restarts the round.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ControlGame : BaseTrainingGame
{

    public Text Timer;
    /// <summary>
    /// Audio sources found in Start: HurryUp sits on the Timer text itself and timer on its parent.
    /// Both are stopped on failure and on disable.
    /// </summary>
    AudioSource timer, HurryUp;
    public GameObject UI;
    public Team TheTeam;
    InputMgr inputMgr;
    public HumanFieldPlayer P1, P2, P3, P4;

    public StateMachine<ControlGame> stateMachine;

    public string currentState;

    public float currentgameTime;
    public bool GameOver;
    public Animator UIAnimator;
    public Color initialColor;

    public bool enableBall;

    /// <summary>
    /// Set by OnPreCorrectColor from the player who just scored. OverrideableUpdate hands it user
    /// control on the next press of button 1, then clears it.
    /// </summary>
    public BasePlayer nextPlayer;

    public List<Portal> portals = new List<Portal>();
    /// <summary>
    /// Filled from portals in Start and keyed by colour. SetColor on a spawn point reads its
    /// particle prefab from here, so every colour RandomizeSpawnPoints hands out needs an entry,
    /// and two portals with the same colour make Dictionary.Add throw.
    /// </summary>
    public Dictionary<SpawnItem.COLORS, Portal> portalsDict = new Dictionary<SpawnItem.COLORS, Portal>();

    /// <summary>
    /// Fixed colour of each of the five players. OnTrigger compares it with the spawn point's
    /// colour, and a player missing from this map would make that lookup throw.
    /// </summary>
    public Dictionary<BasePlayer, SpawnItem.COLORS> playerColors = new Dictionary<BasePlayer, SpawnItem.COLORS>();

    protected override void Start()
    {

        // Audio sources are looked up only when not already assigned, and only if a Timer text
        // exists.
        if (HurryUp == null && Timer != null)
        {
            HurryUp = Timer.GetComponent<AudioSource>();
        }

        if (timer == null && Timer != null)
        {
            timer = Timer.transform.parent.GetComponent<AudioSource>();
        }

        base.Start();

        // With the ball disabled, the player's Ball reference is cleared too.
        Ball.gameObject.SetActive(enableBall);

        if (!enableBall)
            player.Ball = null;
        
        initialColor = Timer.color;



        inputMgr = FindObjectOfType<InputMgr>();
        // Every SpawnItem under this object is a candidate, and both Register and
        // RandomizeSpawnPoints work from this list.
        spawnPoints = new List<SpawnItem>(GetComponentsInChildren<SpawnItem>());

        foreach (var item in portals) {
            portalsDict.Add(item.color, item);
        }

        stateMachine = new StateMachine<ControlGame>(this);
        // Kept off until StartIteraction, so Update runs no timing or round logic before play
        // begins.
        stateMachine.Enabled = false;

        P1 = LoadTeamPlayer(ref bundles, 0, false, true, true, Color.blue) as HumanFieldPlayer;
        P2 = LoadTeamPlayer(ref bundles, 1, false, true, true, Color.yellow) as HumanFieldPlayer;
        P3 = LoadTeamPlayer(ref bundles, 2, false, true, true, Color.green) as HumanFieldPlayer;
        P4 = LoadTeamPlayer(ref bundles, 3, false, true, true, Color.red) as HumanFieldPlayer;

        P1.transform.parent = transform;
        P2.transform.parent = transform;
        P3.transform.parent = transform;
        P4.transform.parent = transform;

        playerColors.Add(player, SpawnItem.COLORS.ORANGE);
        playerColors.Add(P1, SpawnItem.COLORS.BLUE);
        playerColors.Add(P2, SpawnItem.COLORS.YELLOW);
        playerColors.Add(P3, SpawnItem.COLORS.GREEN);
        playerColors.Add(P4, SpawnItem.COLORS.RED);

        // These rotations are overwritten by ResetGame, which Start calls at its end.
        P4.transform.rotation = Quaternion.Euler(0, 270, 0);
        P2.transform.rotation = Quaternion.Euler(0, 90, 0);
        P3.transform.rotation = Quaternion.Euler(0, 180, 0);
        P1.transform.rotation = Quaternion.Euler(0, 0, 0);

        P4.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P3.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P1.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P2.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        player.MyTeam = TheTeam;
        P1.MyTeam = TheTeam;
        P2.MyTeam = TheTeam;
        P3.MyTeam = TheTeam;
        P4.MyTeam = TheTeam;

        // The camera follows the user's player rather than the ball.
        cameraMgr.targetBall = null;
        cameraMgr.anotherTarget = player.transform;

        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);


        // UI is moved under the scene canvas with its local transform reset, so it lays out inside
        // that canvas.
        if (UI)
        {
            Canvas c = FindObjectOfType<BaseScene>().GetComponentInChildren<Canvas>();
            GameObject t = UI;
            t.transform.parent = c.transform;
            t.transform.localPosition = Vector3.zero;
            t.transform.localRotation = Quaternion.identity;
            t.transform.localScale = Vector3.one;
        }

        UIAnimator = UI.GetComponent<Animator>();
        ResetGame();
    }

    /// <summary>
    /// Gives a point on a horizontal circle of radius 7.5 around the origin by turning
    /// Vector3.right offsetGrade degrees about Y, so 0 gives (7.5, 0, 0) and 90 gives (0, 0, -7.5).
    /// </summary>
    public Vector3 GetPos(float offsetGrade)
    {
        return Quaternion.Euler(0, offsetGrade, 0) * Vector3.right * 7.5f;
    }

    public override void OnStartGame()
    {
        // Arrow colours match the tints passed to LoadTeamPlayer in Start.
        var ins = FindObjectOfType<ArrowsMgr>();

        if (ins != null)
        {
            ins.ChangeAssociatedColor(P1, Color.blue);
            ins.ChangeAssociatedColor(P2, Color.yellow);
            ins.ChangeAssociatedColor(P3, Color.green);
            ins.ChangeAssociatedColor(P4, Color.red);
        }

        RandomizeSpawnPoints();
        StartIteraction();
        base.OnStartGame();
    }
    public void CallToStartGameBase()
    {
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
        UIController.Show(true);
        ActivateGamePad(true);
    }

    /// <summary>
    /// Reached when the last team member hits its colour. Finished keeps FinishGame from being
    /// scheduled twice, and FinishGame runs after a one second delay.
    /// </summary>
    public virtual void OnOK()
    {
        UIController.Show(false);
        if (!Finished)
        {
            Finished = true;
            Invoke("FinishGame", 1f);

        }
    }

    /// <summary>
    /// Handles a wrong colour or an expired timer, with tries counted down across rounds. Starting
    /// at 3, the first failure goes through the Instructions screen and drops numtries to 2, the
    /// second drops it to 1, and the third finds 1, drops it to 0 and ends the game with the
    /// no-more-tries message.
    /// </summary>
    public virtual void OnFail()
    {
        if (HurryUp && HurryUp.isPlaying)
        {
            HurryUp.Stop();
        }

        if (timer && timer.isPlaying)
        {
            timer.Stop();
        }
        // Only members still in TheTeam are switched here; players already removed on a match were
        // switched in OnPreCorrectColor.
        foreach (var item in TheTeam.Players)
        {
            HumanFieldPlayer person = item as HumanFieldPlayer;
            person.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        }
        GameOver = true;
        ResetStates();
        UIController.Show(false);
        if (numtries == 1)
        {
            numtries--;

            UIAnimator.SetBool("Show", false);
            stateMachine.Enabled = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }
        else
        {
            PlayFailSound();
            mgr.LoadScreen("Instructions");
            // The screen overload of OnFail removes itself from this event once the Instructions
            // screen arrives.
            mgr.OnLoadScreen += OnFail;
        }

        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
    }

    /// <summary>
    /// Stops steering, clears every player's state machines and resets look targets, so no movement
    /// or AI state carries into the next round.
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

    public List<SpawnItem> spawnPoints = new List<SpawnItem>();
    public List<SpawnItem> currentSpawnPoints = new List<SpawnItem>();
    public int numtries = 3;

    void ResetSpawnItems()
    {
        foreach (var item in spawnPoints)
        {
            item.Reset();
        }
    }

    /// <summary>
    /// Clears all spawn points, then keeps a random five by removing random entries from a copy of
    /// spawnPoints, and gives each kept point a distinct colour from the shuffled list. With 8
    /// points, three removals leave 5. With fewer than five points nothing is removed and only the
    /// first Count shuffled colours are used, so some colours get no spawn point.
    /// </summary>
    void RandomizeSpawnPoints()
    {
        ResetSpawnItems();
        List<SpawnItem.COLORS> colorsList = new List<SpawnItem.COLORS>();
        colorsList.Add(SpawnItem.COLORS.BLUE);
        colorsList.Add(SpawnItem.COLORS.RED);
        colorsList.Add(SpawnItem.COLORS.GREEN);
        colorsList.Add(SpawnItem.COLORS.YELLOW);
        colorsList.Add(SpawnItem.COLORS.ORANGE);

        currentSpawnPoints = new List<SpawnItem>(spawnPoints);//copia cada elemento con referencia
        while (currentSpawnPoints.Count > 5)
        {
            var indexDelete =UnityEngine.Random.Range(0, currentSpawnPoints.Count);
            currentSpawnPoints.RemoveAt(indexDelete);
        }

        colorsList.Shuffle();
        for (int i = 0; i < currentSpawnPoints.Count; i++)
        {
            currentSpawnPoints[i].SetColor(colorsList[i], this);
        }
    }

    protected override void OnDestroy()
    {
        UnRegister();
        base.OnDestroy();
    }

    /// <summary>
    /// Called by ResetGame at the start of every round.
    /// </summary>
    void Register()
    {
        foreach (var item in spawnPoints)
        {
            if (item != null)
            {
                item.callbacks.OnEnterEvt += OnTrigger;
            }
        }
    }

    /// <summary>
    /// Called on destroy, on a wrong colour and when time runs out.
    /// </summary>
    void UnRegister()
    {
        foreach (var item in spawnPoints)
        {
            if (item != null)
            {
                item.callbacks.OnEnterEvt -= OnTrigger;
            }

        }
    }


    /// <summary>
    /// Freezes a player that reached its colour: it is handed to AI, the player from
    /// GetNewChangePlayer is stored as nextPlayer, velocity and run animation are zeroed, and the
    /// component is disabled so it stops updating.
    /// </summary>
    protected virtual void OnPreCorrectColor(BasePlayer player, SpawnItem spawn)
    {
        HumanFieldPlayer person = player as HumanFieldPlayer;
        person.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        nextPlayer = person.GetNewChangePlayer();

        player.Body.velocity = Vector3.zero;
        player.Animator.SetFloat("Speed", 0);
        player.SetTargetWhereYouLookAt();
        player.enabled = false;
    }

    /// <summary>
    /// Empty hook called after a match has been scored, for subclasses.
    /// </summary>
    protected virtual void OnPostCorrectColor(BasePlayer player, SpawnItem spawn)
    {

    }

    void OnTrigger(TriggerCallbacks mono, Collider other)
    {

        var spawn = mono.GetComponent<SpawnItem>();
        // Colliders not on the Player layer give no player, so they are ignored, as is everything
        // once GameOver is set.
        var player = other.gameObject.layer == LayerMask.NameToLayer("Player") ? other.GetComponent<BasePlayer>() : null;

        if (spawn != null && player != null && !GameOver)
        {
            var spawnColor = spawn.color;
            var playersColor = playerColors[player];

            // A match unsubscribes only this spawn point so it cannot fire again, makes the body
            // kinematic, removes the player from TheTeam and fades the point out. Once all five
            // players have been removed, OnOK runs.
            if (playersColor == spawnColor)
            {
                mono.OnEnterEvt -= OnTrigger;
                OnPreCorrectColor(player, spawn);
                player.Body.isKinematic = true;

                TheTeam.Players.Remove(player);
                TheTeam.Players.TrimExcess();
                spawn.SwitchOff();

                PlayOkSound();
                OnPostCorrectColor(player, spawn);

                if (TheTeam.Players.Count == 0)
                {
                    OnOK();
                }
            }
            else
            {
                // A wrong colour drops every subscription before OnFail, so no further entry
                // counts in this round.
                UnRegister();
                OnFail();
            }


        }

    }




    public void FinishGame()
    {

        OnFinishGame(true, localization.GetLocalizatedKey("AcomplishLevel"));
    }





    /// <summary>
    /// Returns one player to AI control, at rest and facing its look target. The cast expects a
    /// HumanFieldPlayer.
    /// </summary>
    void ResetPlayer(BasePlayer player)
    {
        HumanFieldPlayer person = player as HumanFieldPlayer;
        person.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        player.Body.velocity = Vector3.zero;
        player.Animator.SetFloat("Speed", 0);
        player.SetTargetWhereYouLookAt();
    }

    /// <summary>
    /// Rebuilds the round: all five players go back into TheTeam with physics on and animations
    /// reset, P1 to P4 are placed on the GetPos circle facing the centre, and the user's player
    /// stands at the origin. Each player's steering gets the other members, states are cleared and
    /// spawn triggers registered.
    /// </summary>
    protected override void ResetGame()
    {
        nextPlayer = null;
        ResetPlayer(P1);
        ResetPlayer(P2);
        ResetPlayer(P3);
        ResetPlayer(P4);
        ResetPlayer(player);

        TheTeam.Players.Clear();
        TheTeam.Players.Add(player);
        TheTeam.Players.Add(P1);
        TheTeam.Players.Add(P2);
        TheTeam.Players.Add(P3);
        TheTeam.Players.Add(P4);


        player.Body.isKinematic = false;
        P1.Body.isKinematic = false;
        P2.Body.isKinematic = false;
        P3.Body.isKinematic = false;
        P4.Body.isKinematic = false;

        P1.ResetAnimation();
        P2.ResetAnimation();
        P3.ResetAnimation();
        P4.ResetAnimation();
        player.ResetAnimation();
        TheTeam.PlayersPerDistanceToBall = new List<BasePlayer>(TheTeam.Players.ToArray());
        foreach (var item in TheTeam.Players)
        {
            item.enabled = true;
        }
        currentgameTime = 0;
        GameOver = false;
        // Each of P1 to P4 gets the four other players as steering members, with itself left out.
        List<MovingEntity> membersToP1 = new List<MovingEntity>();
        membersToP1.Add(P2);
        membersToP1.Add(P3);
        membersToP1.Add(P4);
        membersToP1.Add(player);
        P1.Steering.SetMembers(membersToP1);

        List<MovingEntity> membersToP2 = new List<MovingEntity>();
        membersToP2.Add(P1);
        membersToP2.Add(P3);
        membersToP2.Add(P4);
        membersToP2.Add(player);
        P2.Steering.SetMembers(membersToP2);

        List<MovingEntity> membersToP3 = new List<MovingEntity>();
        membersToP3.Add(P1);
        membersToP3.Add(P2);
        membersToP3.Add(P4);
        membersToP3.Add(player);
        P3.Steering.SetMembers(membersToP3);

        List<MovingEntity> membersToP4 = new List<MovingEntity>();
        membersToP4.Add(P1);
        membersToP4.Add(P2);
        membersToP4.Add(P3);
        membersToP4.Add(player);
        P4.Steering.SetMembers(membersToP4);

        cameraMgr.anotherTarget = player.transform;
        firstTime = false;
        Ball.Reset();

        P1.transform.position = GetPos(0);
        P2.transform.position = GetPos(90);
        P3.transform.position = GetPos(180);
        P4.transform.position = GetPos(270);

        P1.transform.rotation = Quaternion.Euler(0, 270, 0);
        P2.transform.rotation = Quaternion.Euler(0, 0, 0);
        P3.transform.rotation = Quaternion.Euler(0, 90, 0);
        P4.transform.rotation = Quaternion.Euler(0, 180, 0);
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        player.transform.position = Vector3.zero;

        ResetStates();

        Register();

        cameraMgr.SetAtTarget();
        base.ResetGame();

    }

    /// <summary>
    /// The only state the game machine uses; StartIteraction enters it each round.
    /// </summary>
    public C_IAInteractionState State1 = new C_IAInteractionState();
    /// <summary>
    /// Opens a round: shows the UI, enables the game machine so Update starts counting, clears
    /// player states and gives the user control, leaving P1 to P4 under AI.
    /// </summary>
    public virtual void StartIteraction()
    {

        UIAnimator.SetBool("Show", true);
        stateMachine.Enabled = true;
        stateMachine.SetState(State1);
        player.BasePlayerStateMachine.SetState(null);
        P1.BasePlayerStateMachine.SetState(null);
        P2.BasePlayerStateMachine.SetState(null);
        P3.BasePlayerStateMachine.SetState(null);
        P4.BasePlayerStateMachine.SetState(null);

        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
    }

    public float InTime = 60f;

    bool firstTime = true;

    /// <summary>
    /// Last step of the retry fade chain, run once the screen has faded back in.
    /// </summary>
    public void OnFadeIsTransparent(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
        UIController.Show(true);
        CallToStartGameBase();
        StartIteraction();
    }

    /// <summary>
    /// After a match, button 1 hands control to nextPlayer. Subclasses can replace this per-frame
    /// step.
    /// </summary>
    protected virtual void OverrideableUpdate()
    {
        if(nextPlayer!=null && inputMgr.GetButtonState(1))
        {
            (nextPlayer as HumanFieldPlayer).SetControl(HumanPlayer.CONTROL_TYPE.USER);
            nextPlayer = null;
        }
    }

    public override void Update()
    {
        base.Update();
        // All round logic runs only while the game machine is on and the round has neither failed
        // nor finished.
        if (stateMachine != null && stateMachine.Enabled && !GameOver && !Finished)
        {
            OverrideableUpdate();
            // The camera is moved to the first AI-controlled member it is not already on, and the
            // rest of that frame, timer included, is skipped.
            foreach (var item in TheTeam.Players)
            {
                var Person = item as HumanFieldPlayer;
                if (Person.control == HumanPlayer.CONTROL_TYPE.IA)
                    if (cameraMgr.anotherTarget != Person.transform)
                    {
                        cameraMgr.anotherTarget = Person.transform;
                        return;
                    }
            }
            stateMachine.Update();
            currentState = stateMachine.GetCurrentState().ToString();
            currentgameTime += Time.deltaTime;

            if (Timer != null)
            {
                if (timer && !timer.isPlaying && !GameOver && Time.timeScale != 0)
                {
                    timer.Play();
                }

                // Whole seconds left, truncated. With InTime 60 and 50.4 s elapsed this is 9,
                // which is under 10, so the hurry-up sound starts and the text eases towards red.
                // The displayed value is clamped at 0.
                var subtracTime = (int)(InTime - currentgameTime);
                if (subtracTime < 10)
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

                var texTime = Mathf.Max(0, subtracTime);
                Timer.text = texTime.ToString();
            }

            // Running out of time is handled the same way as a wrong colour.
            if (currentgameTime >= InTime && !GameOver)
            {
                GameOver = true;
                UnRegister();
                OnFail();
            }
        }
    }


    /// <summary>
    /// Chooses the failure text by whether the time ran out, and fills [[tries]] with numtries,
    /// which the caller has already decremented.
    /// </summary>
    protected virtual string FailConditions(string ins, ref Dictionary<string, string> dict)
    {
        if (currentgameTime >= InTime)
        {
            ins = localization.GetLocalizatedKey("ControlGameFailByTime");
        }
        else
        {
            ins = localization.GetLocalizatedKey("ControlGameFailByColor");
        }


        dict.Add("[[tries]]", numtries.ToString());
        return ins;
    }

    /// <summary>
    /// Runs once per failure when the Instructions screen loads. It decrements numtries, fills the
    /// text with the tries left and waits for the screen to hide before the fade chain starts. At
    /// numtries 0 the text stays empty and no hide handler is added.
    /// </summary>
    void OnFail(ScreenManager mgr, UIScreen screen)
    {
        UIAnimator.SetBool("Show", false);
        stateMachine.Enabled = false;

        if (screen is Instructions)
        {
            numtries--;
            var ins = string.Empty;
            if (numtries == 0)
            {
            }
            else
            {
                var dict = new Dictionary<string, string>();
                ins = FailConditions(ins, ref dict);

                ins = ins.ReplaceVarsWithDict(dict);
                screen.OnHidden += Screen_OnHidden;
            }

            (screen as Instructions).SetInstructions(ins);
            mgr.OnLoadScreen -= OnFail;
        }
    }



    /// <summary>
    /// Ends the game as failed with the no-more-tries message after detaching from the screen. The
    /// this != null check uses Unity's overloaded equality, so nothing is finished once this
    /// component has been destroyed.
    /// </summary>
    void FinishGame(UIScreen screen)
    {
        screen.OnHidden -= Screen_OnHidden;
        if (this != null)
        {
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }

    }

    /// <summary>
    /// Fades to black, and OnFadeIsBlack then prepares the next round.
    /// </summary>
    private void Screen_OnHidden(UIScreen screen)
    {
        screen.OnHidden -= Screen_OnHidden;

        if (this != null)
        {
            FadeMgr.FadeData Almagetido = new FadeMgr.FadeData(1f, 1f, OnFadeIsBlack);
            fademgr.DoFade(Almagetido);
        }

    }

    /// <summary>
    /// While the screen is black, P1 to P4's states are cleared and spawn colours re-randomized,
    /// then AfterFade runs half a second later.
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

        RandomizeSpawnPoints();
        Invoke("AfterFade", 0.5f);
    }

    /// <summary>
    /// Starts the fade back in and resets the round, and OnFadeIsTransparent then restarts play.
    /// </summary>
    void AfterFade()
    {
       
        FadeMgr.FadeData showNasty = new FadeMgr.FadeData(0f, 1f, OnFadeIsTransparent);
        fademgr.DoFade(showNasty);
        ResetGame();
    }
}

/// <summary>
/// Every hook is empty, so entering or updating this state changes nothing; the round logic lives
/// in ControlGame.Update.
/// </summary>
public class C_IAInteractionState : BaseState<ControlGame>
{
    public override void OnBegin(ControlGame Game, BaseState<ControlGame> fromState)
    {


    }

    public override void OnUpdate(ControlGame Game)
    {


    }

    public override void OnFixedUpdate(ControlGame Game)
    {

    }

    public override void OnFinish(ControlGame Game, BaseState<ControlGame> toState)
    {

    }

    public override void OnDisactivateStateMachine(ControlGame Game)
    {

    }

    public override void OnActivateStateMachine(ControlGame Game)
    {

    }
}
