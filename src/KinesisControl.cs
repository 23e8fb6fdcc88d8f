/*
 * Runs a single-player shooting drill. A try ends once the ball has left the player and every
 * tracked body has come to rest, and a goal placed at negative z ends the level as won. Awake
 * snapshots the shop inventory. ResetGame restores that snapshot, rebuilds the level from
 * LevelPrefab and hands the ball back to the player. Update watches the ball to detect the shot
 * and its stop, then calls OnGameOver. OnGameOver either ends the game or loads the Instructions
 * screen, whose handler OnFail counts down numtries and chains screen hide, fade out, ResetGame
 * and fade back in.
 */
using System.Collections.Generic;
using UnityEngine;

public class KinesisControl : BaseTrainingGame {

    public Team Team;
    public UserInventory inventory;
    public GameObject LevelPrefab;
    protected GameObject currentLevel;
    public List<ColliderCallbacks> Objects;
    /// <summary>
    /// Used with numImpactedCones to fill [[cones2]] in the instructions text; with 1 cone hit this
    /// gives 3 - 1 = 2.
    /// </summary>
    private int numConesToWin = 3;
    private int numImpactedCones;
    private int numImpactedConesInThisTurn;
    private Goal[] goals;

    public PowerUpUIMgr PowerUps;

    private bool gameOver;

    /// <summary>
    /// numtries counts the tries left and is lowered by OnFail and OnGameOver; Awake copies its
    /// inspector value into MaxTries so the two start equal.
    /// </summary>
    public int numtries = 3;
    public int MaxTries = 3;

    /// <summary>
    /// Bodies that AllIsStopped checks; ResetGame clears the list and adds only the ball's body.
    /// </summary>
    public List<Rigidbody> allBodies = new List<Rigidbody>();
    /// <summary>
    /// shooted becomes true once the free ball first moves after a reset, and YetStopped lets
    /// OnGameOver fire only once per try; ResetGame clears both.
    /// </summary>
    private bool YetStopped = false;
    private bool shooted = false;

    /// <summary>
    /// When true, ResetGame rebuilds the level and zeroes the cone count, and OnFail uses it to
    /// pick its message; ResetGame sets it back to true at its end.
    /// </summary>
    private bool nextReset = true;

    protected override void Awake() {
        base.Awake();
        PowerUps = FindObjectOfType<PowerUpUIMgr>();       
        // Each item is copied into a new ShopItem, so later changes to the live items do not alter
        // the snapshot that ResetInventory restores from.
        foreach (var item in inventory.InventoryData.shop.ShopItems) {
            CopyOfItems.Add(new ShopItem(item.Name,item.Type, item.Prize, item.Description, item.Source, item.Number, item.Unique));
        }
        MaxTries = numtries;
    }

    /// <summary>
    /// Filled once in Awake; field initializers run before Awake, so the list already exists when
    /// it is filled.
    /// </summary>
    List<ShopItem> CopyOfItems = new List<ShopItem>();

    private void ResetInventory() {

        // The live list gets fresh copies rather than the snapshot objects themselves, so the
        // snapshot can be restored again on every reset.
        inventory.InventoryData.shop.ShopItems.Clear();
        foreach (var item in CopyOfItems) {
            inventory.InventoryData.shop.ShopItems.Add(new ShopItem(item.Name, item.Type, item.Prize, item.Description, item.Source, item.Number, item.Unique));
        }
        PowerUps.save = false;
        PowerUps.inventory = inventory;
        // Passes false on the first reset, before any level has been built, and true afterwards,
        // because this runs before ResetGame instantiates the level.
        PowerUps.ResetMgr(currentLevel != null);
    }

    protected override void Start() {

        base.Start();
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        Team.Players.Add(player);
        player.MyTeam = Team;
        ResetGame();

        // Searched after ResetGame has instantiated the level, so goals in the freshly created
        // level can be found.
        goals = FindObjectsOfType<Goal>();

        foreach (var item in goals) {
            // Only goals at negative z count; OnDestroy uses the same test to remove exactly these
            // handlers.
            if (item.transform.position.z < 0) {
                item.OnGoalScored += Goal_OnGoalScored;
            }            
        }
    }

   
    void Goal_OnGoalScored(Goal goal) {
        // Detaches itself first, so a second event from the same goal cannot schedule OnWinGame
        // again.
        goal.OnGoalScored -= Goal_OnGoalScored;
        PlayOkSound();

        this.UIController.Show(false);
        // OnWinGame is invoked by name after one second, so renaming that method breaks this call
        // without a compile error.
        Invoke("OnWinGame", 1.0f);

    }

    private void OnWinGame() {
        Finished = true;

        // With MaxTries 3 and numtries 2 this gives 3 - (2 + 1) = 0.
        timeInTrainning = MaxTries - (numtries + 1);

        OnFinishGame(true, localization.GetLocalizatedKey("AcomplishLevel"));
       
    }

    public override bool PlayStarsSounds() {
        return false;
    }

    public override int EvaluateStars() {
        // Uses the same formula as OnWinGame so the value is set before base.EvaluateStars runs.
        timeInTrainning = MaxTries - (numtries + 1);

        return base.EvaluateStars();
    }

    private void OnFail(ScreenManager mgr, UIScreen screen) {
        // Only the Instructions screen is handled; other screen loads leave this handler
        // subscribed until Instructions arrives.
        if (screen is Instructions) {
            // Worked count with numtries 3: the first failed try lowers it to 2 here and the
            // second to 1. The third is caught by the numtries == 1 branch of OnGameOver instead.
            numtries--;

            string ins = string.Empty;
            // At zero the instructions text stays empty and no hidden handler is attached, so no
            // fade or reset is chained.
            if (numtries == 0) {
               
            } else {

                Dictionary<string, string> keys = new Dictionary<string, string>();
                if (nextReset) {
                    ins = localization.GetLocalizatedKey("FailWithTries");
                    keys.Add("[[tries]]", numtries.ToString());
                } else {
                    // This branch fills [[cones1]] with this turn's hits and [[cones2]] with the
                    // cones still needed.
                    ins = localization.GetLocalizatedKey("Skeet Shooting OK");

                    keys.Add("[[cones1]]", numImpactedConesInThisTurn.ToString());
                    keys.Add("[[cones2]]", (numConesToWin - numImpactedCones).ToString());
                }

                ins = StringExtensions.ReplaceVarsWithDict(ins, keys);

                // Hiding the screen starts the fade-and-reset chain in Screen_OnHidden.
                screen.OnHidden += Screen_OnHidden;
            }

            (screen as Instructions).SetInstructions(ins);
            // Unsubscribes so that one failed try is handled only once.
            mgr.OnLoadScreen -= OnFail;
        }
    }      

    public override void Update() {

        // Acts only while the player holds the ball, or while the ball is free and the player
        // touched it last.
        if ((Ball.Owner == null && Ball.LastOwner == player) || (Ball.LastOwner == Ball.Owner && Ball.Owner == player)) {

            if (Ball.Owner == null) {
                player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
            }

            if (Ball.Owner == null && !shooted) {
                // A squared speed above 0.01, that is a speed above 0.1, marks the shot.
                if (Ball.Body.velocity.sqrMagnitude > 0.01f) {
                    shooted = true;
                }
            }

            if (shooted && AllIsStopped() && !YetStopped) {
                YetStopped = true;
                OnGameOver();
            }
        }
    }

    private void Screen_OnHidden(UIScreen screen) {
        screen.OnHidden -= Screen_OnHidden;
        // this != null uses Unity's destroyed-object check, so no fade starts once this component
        // has been destroyed.
        if (this != null) {
            // Continues in OnFadeIsBlack, which waits half a second and calls AfterFade; AfterFade
            // fades with 0 and ends in OnFadeIsTransparent.
            FadeMgr.FadeData fdata = new FadeMgr.FadeData(1, 1.0f, OnFadeIsBlack);
            fademgr.DoFade(fdata);
        }
    }
    public void OnFadeIsBlack(FadeMgr fmgr, FadeMgr.FadeData fadeData) {
        Invoke("AfterFade", .5f);
    }
    private void AfterFade() {
        FadeMgr.FadeData fdata = new FadeMgr.FadeData(0, 1.0f, OnFadeIsTransparent);
        fademgr.DoFade(fdata);
        // ResetGame runs while the fade back in is under way; OnFadeIsTransparent then shows the
        // UI and gives control to the user.
        ResetGame();
    }

    private void FinishGame(UIScreen screen) {
        // Detaches Screen_OnHidden from the screen and ends the game as lost with the NotMoreTries
        // message.
        screen.OnHidden -= Screen_OnHidden;

        if (this != null) {
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }
    }

    public void OnFadeIsTransparent(FadeMgr fmgr, FadeMgr.FadeData fadeData) {
        this.UIController.Show(true);
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
    }

    protected override void OnDestroy() {

        // goals is still null if Start never ran, and each goal may already be destroyed, hence
        // both guards.
        if (goals!=null) {
            foreach (var item in goals) {
                if (item != null) {
                    if (item.transform.position.z < 0) {
                        item.OnGoalScored -= Goal_OnGoalScored;
                    }
                }
            }
        }

        if (Ball != null) {
            // Removes the floor handler that ResetGame attaches, for the case where the ball never
            // reached the floor.
            var mono = Ball.GetComponentInChildren<ColliderCallbacks>();
            if (mono != null) {
                mono.OnCollisionEnterEvt -= Callbacks_OnCollisionEnterEvt;
            }
        }

        base.OnDestroy();
    }

    protected override void ResetGame() {

        ResetInventory();
        allBodies.Clear();
        // Zeroing velocity keeps AllIsStopped and the shot test in Update from seeing motion left
        // over from the last try.
        Ball.Body.velocity = Vector3.zero;
        shooted = false;
        YetStopped = false;

        var mono = Ball.GetComponentInChildren<ColliderCallbacks>();
        // Attached on every reset; Callbacks_OnCollisionEnterEvt detaches it when the ball touches
        // an object tagged FieldFloor.
        mono.OnCollisionEnterEvt += Callbacks_OnCollisionEnterEvt;

        bool EnableTutorial = (currentLevel == null);

        // This turn's hits always restart at zero, while the running total restarts only when the
        // level is rebuilt.
        numImpactedConesInThisTurn = 0;

        if (nextReset) {
            numImpactedCones = 0;

            if (currentLevel != null) {

                foreach (var item in Objects) {
                    // Handlers are removed from the old colliders before the level they belong to
                    // is destroyed.
                    item.OnCollisionEnterEvt -= OnCollideWithBarrier;
                }
                // DestroyImmediate removes the old level at once, so GetComponentsInChildren below
                // no longer finds its colliders; Destroy would leave them in place until the end
                // of the frame.
                DestroyImmediate(currentLevel);
            }

            currentLevel = Instantiate(LevelPrefab);
            currentLevel.transform.parent = transform;
            currentLevel.transform.position = Vector3.zero;
            currentLevel.transform.rotation = Quaternion.identity;
            currentLevel.transform.localScale = Vector3.one;

            // Collected from this object's whole hierarchy, which now includes the new level as a
            // child.
            Objects = new List<ColliderCallbacks>(GetComponentsInChildren<ColliderCallbacks>());

            foreach (var item in Objects) {
                // OnCollideWithBarrier detaches itself on the first contact with the Ball, so each
                // barrier reacts once per level.
                item.OnCollisionEnterEvt += OnCollideWithBarrier;                
            }
        }

        player.transform.rotation = Quaternion.Euler(0, 180, 0);

        Ball.transform.position = player.transform.position + Vector3.up * Ball.radius;
        Ball.SetOwner(player);
        allBodies.Add(Ball.Body);

        player.transform.position = Vector3.zero;

        player.SetTargetWhereYouLookAt();
        player.ResetAnimation();

        gameOver = false;

        // Any power-up still running in the scene is finished, so none carries over into the new
        // try.
        var pus = FindObjectsOfType<PowerUpMgr>();
        foreach (var item in pus) {
            if (item.ActivePowerUp != null) {
                item.ActivePowerUp.Finish();
            }
        }

        nextReset = true;
        cameraMgr.SetAtTarget();
      
        // base.ResetGame runs last, after the ball, the player and the level are in place.
        base.ResetGame();
    }

    void Callbacks_OnCollisionEnterEvt(ColliderCallbacks mono, Collision other) {
        if (other.gameObject.tag == "FieldFloor") {
            mono.OnCollisionEnterEvt -= Callbacks_OnCollisionEnterEvt;
        }
    }

    void OnCollideWithBarrier(ColliderCallbacks mono, Collision other) {
        if (other.gameObject.tag == "Ball") {
            mono.OnCollisionEnterEvt -= OnCollideWithBarrier;
        }
    }

    /// <summary>
    /// Uses the same 0.01 squared-speed threshold as the shot test, and returns true for an empty
    /// list.
    /// </summary>
    private bool AllIsStopped() {
        foreach (var b in allBodies) {
            if (b.velocity.sqrMagnitude > 0.01f) {
                return false;
            }
        }
        return true;
    }

    public override void OnStartGame() {
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);

        base.OnStartGame();
    }

    private void OnGameOver() {
        this.UIController.Show(false);

        // On the last try the count drops to zero and the game ends as lost directly, without the
        // Instructions screen.
        if (numtries == 1) {
            numtries--;
            Finished = false;            
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        } else {
            PlayFailSound();
            // The Instructions screen then reaches OnFail, which sets its text and chains the
            // reset.
            mgr.LoadScreen("Instructions");
            mgr.OnLoadScreen += OnFail;
        }

        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
    }
}
