/*
 * Runs a training minigame in which four AI players circle the human player in two coloured pairs,
 * red P1 and P3 and green P2 and P4, while a Simon device shows a two-colour order. ResetGame sets
 * up the round and OnStartGame raises the Simon panel; the animator's Shown callback then enables
 * the private state machine, the sequence plays, and the user takes control while the AIs move. A
 * freezer power-up reports each frozen player: the user must freeze one player of the next pair,
 * then its partner, and clearing both pairs wins. A wrong freeze costs a try and restarts the
 * round through the instructions screen and a fade.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreezeThePatnersGame  :  BaseTrainingGame 
{
  
    public AudioSource noteSound;
    public GameObject UI;
    public SimonDice simon;
    public Team TheTeam;
    public Team TheRivalTeam;
    public IAFieldPlayer P1;
    public IAFieldPlayer P2;
    public IAFieldPlayer P3;
    public IAFieldPlayer P4;
    /// <summary>
    /// Private game-flow machine; Update ticks it only after OnShown has enabled it.
    /// </summary>
    public StateMachine<FreezeThePatnersGame> stateMachine;
    /// <summary>
    /// Name of the current state, refreshed on each enabled Update for inspection.
    /// </summary>
    public string currentState;
    public Animator SimonAnimator;

    public PowerUpUIMgr PowerUps;
    public UserInventory inventory;

	/// <summary>
	/// Circling behaviours for each AI, configured in Start and installed in StartIteraction.
	/// </summary>
	public PMPG_IA_Behaviour P1Behaviour = new PMPG_IA_Behaviour(); 
	public PMPG_IA_Behaviour P2Behaviour = new PMPG_IA_Behaviour(); 
	public PMPG_IA_Behaviour P3Behaviour = new PMPG_IA_Behaviour(); 
	public PMPG_IA_Behaviour P4Behaviour = new PMPG_IA_Behaviour(); 
    /// <summary>
    /// Tries left. OnFail ends the game when a fail happens at 1; otherwise the instructions
    /// handler lowers it. Starting from 3, the first two fails leave 2 and then 1, and the third
    /// fail loses.
    /// </summary>
    public int numtries = 3;

    public FTPG_IAInteractionState IAInteractionState = new FTPG_IAInteractionState();
    public FTPG_UserInteractionState UserInteractionState = new FTPG_UserInteractionState();
    public FTPG_ShowingSecuenceState ShowingSecuenceInteractionState = new FTPG_ShowingSecuenceState();
    
    public float simonSpeed = 5f;
    /// <summary>
    /// Colour order shown by the Simon device. PatnersSequence holds the matching pairs in the same
    /// order, and its first entry is the pair the user must freeze next.
    /// </summary>
    public List<SimonPiece.COLORS> Sequence = new List<SimonPiece.COLORS>();
    public List<Patners> PatnersSequence = new List<Patners>();
    
    /// <summary>
    /// True until the first ResetGame has reset the inventory, so the first PowerUps.ResetMgr call
    /// gets false; it also guards OnFadeIsTransparent.
    /// </summary>
    private bool firstTime = true;
   
    /// <summary>
    /// Maps each Simon colour to its pair of AI players, built once in Start.
    /// </summary>
    public Dictionary<SimonPiece.COLORS, Patners> Teams = new Dictionary<SimonPiece.COLORS, Patners>();

    public Freezer_PowerUp freezerPower;
    /// <summary>
    /// Live and frozen-look materials for each AI, swapped on freeze and on reset; the frozen
    /// materials are created here and destroyed in OnDestroy.
    /// </summary>
    private Dictionary<BasePlayer, MaterialData> materialsDict = new Dictionary<BasePlayer, MaterialData>();
    /// <summary>
    /// AI frozen correctly first in the current pair; the next freeze must hit its partner.
    /// </summary>
    public BasePlayer lastFrozenPlayer = null;
    /// <summary>
    /// Rigidbody constraints taken from P1 in Start and restored on every AI in ResetGame to undo
    /// FreezeAll.
    /// </summary>
    private RigidbodyConstraints constraints;

    /// <summary>
    /// Snapshot of the shop items taken in Awake and used to rebuild the shop on each reset.
    /// </summary>
    private List<ShopItem> CopyOfItems = new List<ShopItem>();

    public FreezeThePatnersGame()
    {

    }

    protected override void Awake()
    {
        base.Awake();
        foreach (ShopItem item in inventory.InventoryData.shop.ShopItems)
        {
            // Builds new ShopItem objects so that later changes to the live shop items leave the
            // snapshot untouched.
            CopyOfItems.Add(new ShopItem(item.Name, item.Type, item.Prize, item.Description, item.Source, item.Number, item.Unique));
        }
    }

    /// <summary>
    /// Restores the shop from the snapshot, again through fresh copies, and hands the inventory to
    /// the power-up UI without saving. ResetMgr gets false on the call from Start's ResetGame and
    /// true afterwards.
    /// </summary>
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
        PowerUps.save = false;
        PowerUps.inventory = inventory;
        PowerUps.ResetMgr(!firstTime);
    }

    protected override void Start()
    {
	    base.Start ();
        // Simon panel's animator; entering its Shown state calls OnShown, which starts the game
        // flow.
        SimonAnimator = UI.GetComponent<Animator>();
        BehaviourCallbacks _b = SimonAnimator.GetBehaviour<BehaviourCallbacks>();
        _b.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("Shown"), OnShown);
        stateMachine = new StateMachine<FreezeThePatnersGame>(this);
        simon.Speed = simonSpeed;
        // Stays off until OnShown, so Update does not tick it before the sequence panel is shown.
        stateMachine.Enabled = false;
	  
        // Loads the four AI players in alternating red and green, matching the red and green pairs
        // built below.
        P1 = BaseTrainingGame.LoadTeamPlayer(ref bundles, 0, true, true, true, Color.red) as IAFieldPlayer;
		P2 = BaseTrainingGame.LoadTeamPlayer(ref bundles, 1, true, true, true, Color.green) as IAFieldPlayer;
        P3 = BaseTrainingGame.LoadTeamPlayer(ref bundles, 2, true, true, true, Color.red) as IAFieldPlayer;
        P4 = BaseTrainingGame.LoadTeamPlayer(ref bundles, 3, true, true, true, Color.green) as IAFieldPlayer;


        P1.transform.parent = this.transform;
        P2.transform.parent = this.transform;
        P3.transform.parent = this.transform;
        P4.transform.parent = this.transform;

        // One snapshot stands for all four players; ResetGame applies it to each of them.
        constraints = P1.Body.constraints;//suponemos que todos son iguales

        // Each AI gets its own distance and angle offset: P4 3 at 0, P1 4.5 at 90, P2 6 at 180, P3
        // 7.5 at 270. ResetGame places each AI at its behaviour's GetPos().
        P4Behaviour.distance = 3f;
        P1Behaviour.distance = 4.5f;
        P2Behaviour.distance = 6f;
        P3Behaviour.distance = 7.5f;

        P4Behaviour.offsetGrade = 0;
        P1Behaviour.offsetGrade = 90f;
        P2Behaviour.offsetGrade = 180f;
        P3Behaviour.offsetGrade = 270f;

        P4.transform.rotation = Quaternion.Euler(0f, 270f, 0f);
        P2.transform.rotation = Quaternion.Euler(0, 90f, 0);
        P3.transform.rotation = Quaternion.Euler(0, 180f, 0);
        P1.transform.rotation = Quaternion.Euler(0, 0f, 0);

        P4.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P3.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P1.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        P2.SetControl(HumanPlayer.CONTROL_TYPE.IA);

        TheTeam.Players.Add(player);

        TheRivalTeam.Players.Add(P1);
        TheRivalTeam.Players.Add(P2);
        TheRivalTeam.Players.Add(P3);
        TheRivalTeam.Players.Add(P4);

        player.MyTeam = TheTeam;
        player.MyTeam.OpponentTeam = TheRivalTeam;

        P1.MyTeam = TheRivalTeam;
        P2.MyTeam = TheRivalTeam;
        P3.MyTeam = TheRivalTeam;
        P4.MyTeam = TheRivalTeam;

        // P1 to P4 share TheRivalTeam, so these four lines all set the same OpponentTeam.
        P1.MyTeam.OpponentTeam = TheTeam;
        P2.MyTeam.OpponentTeam = TheTeam;
        P3.MyTeam.OpponentTeam = TheTeam;
        P4.MyTeam.OpponentTeam = TheTeam;

        CreateMaterialData(P1);
        CreateMaterialData(P2);
        CreateMaterialData(P3);
        CreateMaterialData(P4);


        // The red pair is P1 and P3 and the green pair is P2 and P4; freezing one member and then
        // its partner completes a pair.
        Patners P11 = new Patners();
        P11.AssignedColor = SimonPiece.COLORS.RED;
        P11.patners.Add(P1);
        P11.patners.Add(P3);
        Teams.Add(SimonPiece.COLORS.RED, P11);


        Patners P22 = new Patners();
        P22.AssignedColor = SimonPiece.COLORS.GREEN;
        P22.patners.Add(P2);
        P22.patners.Add(P4);
        Teams.Add(SimonPiece.COLORS.GREEN, P22);


        cameraMgr.targetBall = null;
		cameraMgr.anotherTarget = player.transform;

		// The human player stays AI-controlled until the sequence has been shown.
		player.SetControl(HumanPlayer.CONTROL_TYPE.IA);

        if (UI)
        {
            // Moves the Simon UI under the scene canvas and resets its local transform so that it
            // fits the canvas.
            Canvas _c = FindObjectOfType<BaseScene>().GetComponentInChildren<Canvas>();
            GameObject GO = UI;
            GO.transform.parent = _c.transform;
            GO.transform.localPosition = Vector3.zero;
            GO.transform.localRotation = Quaternion.identity;
            GO.transform.localScale = Vector3.one;
        }
        
        ResetGame();
    }

    /// <summary>
    /// Pairs the renderer's current material with a new material from the named shader that carries
    /// the same main texture, so an AI can switch between live and frozen looks.
    /// </summary>
    private void CreateMaterialData(BasePlayer player)
    {
        MaterialData _m = new MaterialData();
        _m.renderer = player.GetComponentInChildren< SkinnedMeshRenderer >();
        Material live = _m.renderer.material;
        Material dead = new Material(Shader.Find("Dorvaria/BlackAndWhite"));
        dead.mainTexture = live.mainTexture;
        _m.LiveMaterial = live;
        _m.DeathMaterial = dead;
        materialsDict.Add(player, _m);
    }

    /// <summary>
    /// Returns the pair that contains the player, or null when no pair does.
    /// </summary>
    private Patners GetplayerPatners(BasePlayer player)
    {
        foreach (SimonPiece.COLORS c in Teams.Keys)
        {
            if (Teams[c].IsInTeam(player))
            {
                return Teams[c];
            }
        }
        return null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribes only if Update found the power-up and subscribed to it.
        if (freezerPower != null)
        {
            freezerPower.OnFreezePlayer -= FreezerPower_OnFreezePlayer;
            freezerPower.OnMiddleEffect -= FreezerPower_OnMiddleEffect;
        }

        // Destroys only the frozen-look materials that CreateMaterialData created.
        foreach (BasePlayer P in materialsDict.Keys)
        {
            Destroy(materialsDict[P].DeathMaterial);
        }
    }

    /// <summary>
    /// Freezes an AI visually: stops its AI state and steering, swaps in the frozen-look material,
    /// disables the player and its animator, and locks its body. ResetGame reverses each of these
    /// steps.
    /// </summary>
    private void FreezerPower_OnMiddleEffect(Freezer_PowerUp freezerPowerUp, BasePlayer player)
    {
        IAFieldPlayer P = player as IAFieldPlayer;
        P.IA_ST_Machine.SetState(null);
        P.Steering.ArriveOff();
        materialsDict[player].SetDeath();
        player.enabled = false;
        player.Animator.enabled = false;
        player.Body.constraints = RigidbodyConstraints.FreezeAll;
    }

    /// <summary>
    /// Judges each freeze by the current game state. During user interaction the frozen player must
    /// belong to PatnersSequence[0]: a hit plays that colour's note, remembers the player and moves
    /// to the IA state, and a miss fails. In the IA state the frozen player must be the partner of
    /// lastFrozenPlayer: a hit counts through OnOK, and the game then returns to user interaction
    /// whether the freeze hit or missed.
    /// </summary>
    private void FreezerPower_OnFreezePlayer(Freezer_PowerUp freezerPowerUp, BasePlayer player)
    {
        if (stateMachine.IsState(UserInteractionState))//congelo al inicio
        {
            Patners ps = PatnersSequence[0];
            bool isCorrect = ps.IsInTeam(player);
            if (!isCorrect)
            {
                lastFrozenPlayer = null;
                OnFail();
            }
            else
            {
                SimonPiece SP = null;

                // Finds the Simon piece of the pair's colour so that the note played matches the
                // sequence.
                foreach (SimonPiece S in simon.pieces)
                {
                    if (S.associatedColor == ps.AssignedColor)
                    {
                        SP = S;
                        break;
                    }
                }
                noteSound.clip = SP.clip;
                noteSound.Play();
               

                lastFrozenPlayer = player;
                stateMachine.SetState(IAInteractionState);
            }
           

        }
        else//congelo al final, después de la interacción del usuario.
        {
            Patners reference = PatnersSequence[0];
            BasePlayer patner = reference.GetPatner(lastFrozenPlayer);
            if (patner == player)
            {
                PlayOkSound();
                OnOK();
            }
            else
            {
                OnFail();
            }
            lastFrozenPlayer = null;
            stateMachine.SetState(UserInteractionState);
        }
        // A frozen player leaves the rival team until ResetGame refills it.
        TheRivalTeam.Players.Remove(player);
    }

    /// <summary>
    /// Animator callback when the Simon panel reaches Shown: turns on the game flow and plays the
    /// sequence.
    /// </summary>
    public void OnShown( BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    { 
        stateMachine.Enabled = true;
        stateMachine.SetState(ShowingSecuenceInteractionState);
    }

    /// <summary>
    /// Builds a two-step order that uses both pairs: a roll below 0.5 gives red then green, and a
    /// higher roll gives green then red. For example, a roll of 0.3 gives RED, GREEN, so the red
    /// pair is frozen first.
    /// </summary>
    private void ChooseRandomPlayers()
    {
        Sequence.Clear();
        PatnersSequence.Clear();
        float random = Random.Range(0f, 1f);
        if (random < 0.5f)
        {
            Sequence.Add(SimonPiece.COLORS.RED);
            PatnersSequence.Add(Teams[SimonPiece.COLORS.RED]);
            Sequence.Add(SimonPiece.COLORS.GREEN);
            PatnersSequence.Add(Teams[SimonPiece.COLORS.GREEN]);
        }
        else if (random < 1f)
        {
            Sequence.Add(SimonPiece.COLORS.GREEN);
            PatnersSequence.Add(Teams[SimonPiece.COLORS.GREEN]);
            Sequence.Add(SimonPiece.COLORS.RED);
            PatnersSequence.Add(Teams[SimonPiece.COLORS.RED]);
        }
    }

   

    /// <summary>
    /// Finished guards OnFinishGame so that a win is reported once; OnOK calls this by name after a
    /// delay.
    /// </summary>
    public void FinishGame()
    {
            if (!Finished)
            {
                Finished = true;
                OnFinishGame(true, localization.GetLocalizatedKey("AcomplishLevel"));
            }
    }

    /// <summary>
    /// Gives the red pair one rotation sign and the green pair the opposite one: if P1 gets -1,
    /// then P2 and P4 get 1 and P3 gets -1. Reschedules itself every 1 to 5 seconds until
    /// CancelInvoke in OnFail stops it.
    /// </summary>
    private void ChangeDirection()
    {
        P1Behaviour.sign = Random.Range(0f, 1f) < 0.5 ? -1 : 1;
        P2Behaviour.sign = P1Behaviour.sign == -1? 1: -1;
        P4Behaviour.sign = P2Behaviour.sign;
        P3Behaviour.sign = P1Behaviour.sign;
        Invoke("ChangeDirection", Random.Range(1f, 5f));
    }

    /// <summary>
    /// Returns the round to its starting layout. It hides the UI, restores the inventory and picks
    /// a new order, then resets the rival team, behaviour angles, animations, steering neighbours,
    /// physics, positions, materials and power-ups, and calls the base reset last.
    /// </summary>
    protected override void ResetGame()
    {
        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.USER_HIDE_UI);
        ResetInventory();
        ChooseRandomPlayers();

        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
        firstTime = false;

        TheRivalTeam.Players.Clear();
        TheRivalTeam.Players.Add(P1);
        TheRivalTeam.Players.Add(P2);
        TheRivalTeam.Players.Add(P3);
        TheRivalTeam.Players.Add(P4);
        P1Behaviour.currentEuler = 0f;
        P2Behaviour.currentEuler = 0f;
        P3Behaviour.currentEuler = 0f;
        P4Behaviour.currentEuler = 0f;
        P1.ResetAnimation();
        P2.ResetAnimation();
        P3.ResetAnimation();
        P4.ResetAnimation();
        player.ResetAnimation();


        // Each AI steers around the other three AIs and the human player.
        List<MovingEntity> Obstacles1 = new List<MovingEntity>();
        Obstacles1.Add(P2);
        Obstacles1.Add(P3);
        Obstacles1.Add(P4);
        Obstacles1.Add(player);
        P1.Steering.SetMembers(Obstacles1);

        List<MovingEntity> Obstacles2 = new List<MovingEntity>();
        Obstacles2.Add(P1);
        Obstacles2.Add(P3);
        Obstacles2.Add(P4);
        Obstacles2.Add(player);
        P2.Steering.SetMembers(Obstacles2);

        List<MovingEntity> Obstacles3 = new List<MovingEntity>();
        Obstacles3.Add(P1);
        Obstacles3.Add(P2);
        Obstacles3.Add(P4);
        Obstacles3.Add(player);
        P3.Steering.SetMembers(Obstacles3);

        List<MovingEntity> Obstacles4 = new List<MovingEntity>();
        Obstacles4.Add(P1);
        Obstacles4.Add(P2);
        Obstacles4.Add(P3);
        Obstacles4.Add(player);
        P4.Steering.SetMembers(Obstacles4);

        // Undoes the FreezeAll and the disabled components set in FreezerPower_OnMiddleEffect.
        P1.Body.constraints = constraints;
        P2.Body.constraints = constraints;
        P3.Body.constraints = constraints;
        P4.Body.constraints = constraints;



        P1.enabled = true;
        P2.enabled = true;
        P3.enabled = true;
        P4.enabled = true;

        P1.Animator.enabled = true;
        P2.Animator.enabled = true;
        P3.Animator.enabled = true;
        P4.Animator.enabled = true;

        P1.transform.position = P1Behaviour.GetPos();
        P2.transform.position = P2Behaviour.GetPos();
        P3.transform.position = P3Behaviour.GetPos();
        P4.transform.position = P4Behaviour.GetPos();
        P4.transform.rotation = Quaternion.Euler(0f, 270f, 0f);
        P2.transform.rotation = Quaternion.Euler(0, 90f, 0);
        P3.transform.rotation = Quaternion.Euler(0, 180f, 0);
        P1.transform.rotation = Quaternion.Euler(0, 0f, 0);


        player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        player.transform.position = Vector3.zero;
        // Places the ball at the player's feet, raised by its radius so it rests on the ground,
        // and gives it to the player.
        Ball.transform.position = player.transform.position + Vector3.up * Ball.radius;
        Ball.SetOwner(player);

        ResetStates();

        materialsDict[P1].SetLive();
        materialsDict[P2].SetLive();
        materialsDict[P3].SetLive();
        materialsDict[P4].SetLive();

        // Ends any power-up still running from the last round.
        PowerUpMgr[] powers = FindObjectsOfType<PowerUpMgr>();
        foreach (PowerUpMgr pMgr in powers)
        {
            if (pMgr.ActivePowerUp != null)
            {
                pMgr.ActivePowerUp.Finish();
			}
        }

        cameraMgr.SetAtTarget();
        base.ResetGame();
    }
    
    /// <summary>
    /// Colours each AI's arrow by its pair and raises the Simon panel; the animator's Shown
    /// callback then starts the sequence.
    /// </summary>
    public override void OnStartGame()
    {
        ArrowsMgr arrowsMgr = FindObjectOfType<ArrowsMgr>();
        if (arrowsMgr != null)
        {
            arrowsMgr.ChangeAssociatedColor(P1, Color.red);
            arrowsMgr.ChangeAssociatedColor(P2, Color.green);
            arrowsMgr.ChangeAssociatedColor(P3, Color.red);
            arrowsMgr.ChangeAssociatedColor(P4, Color.green);
        }
        SimonAnimator.SetBool("Show", true);
    }

    /// <summary>
    /// Called when the sequence ends: hands control to the user and shows the UI and the game pad.
    /// </summary>
    public void CallToStartGameBase()
    {
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
        UIController.Show(true);
        ActivateGamePad(true);
    }

    /// <summary>
    /// Drops the pair just completed; when none remain, hides the UI and finishes after 1.5
    /// seconds.
    /// </summary>
    public void OnOK()
    {
        PatnersSequence.RemoveAt(0);
        if (PatnersSequence.Count == 0)
        {
            UIController.Show(false);
            Invoke("FinishGame", 1.5f);
        }
    }

    /// <summary>
    /// Stops the round and every pending Invoke, including the ChangeDirection loop and a pending
    /// win. With one try left it ends the game; otherwise it opens the instructions screen, whose
    /// load event reaches the OnFail overload below.
    /// </summary>
    public void OnFail()
    {
        UIController.Show(false);
        ResetStates();
        CancelInvoke();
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
            // The method group binds to the (ScreenManager, UIScreen) overload through the event's
            // delegate type.
            mgr.OnLoadScreen += OnFail;
        }
       
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
       
    }

    /// <summary>
    /// Halts steering and clears both state machines on every player, then aims each player at
    /// where it currently looks.
    /// </summary>
    private void ResetStates()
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
    /// Runs on each screen load until it sees the instructions screen. It uses up a try, writes the
    /// remaining count into the [[tries]] placeholder and, while tries remain, waits for the screen
    /// to hide before restarting the round; it then unsubscribes itself. For example, numtries 3
    /// becomes 2, and [[tries]] is replaced by 2.
    /// </summary>
    private void OnFail(ScreenManager mgr, UIScreen screen)
    {
        if (screen is Instructions)
        {
            numtries--;
            string txt = string.Empty;
            if (numtries == 0)
            {
            }
            else
            {
                txt = localization.GetLocalizatedKey("FailWithTries");
                Dictionary<string, string> _dic = new Dictionary<string, string>();
                _dic.Add("[[tries]]", numtries.ToString());
                txt = txt.ReplaceVarsWithDict(_dic);
                screen.OnHidden += Screen_OnHidden;
            }
          
            (screen as Instructions).SetInstructions(txt);
            mgr.OnLoadScreen -= OnFail;
        }
    }

    /// <summary>
    /// Unsubscribes from the screen and, if this component has not been destroyed, reports a lost
    /// game.
    /// </summary>
    private void FinishGame(UIScreen screen)
    {
        screen.OnHidden -= Screen_OnHidden;
        // Unity's overloaded equality makes this false once the component is destroyed.
        if (this != null)
        {
            Finished = false;
            OnFinishGame(false, localization.GetLocalizatedKey("NotMoreTries"));
        }
    }

    /// <summary>
    /// Detaches itself, then fades to black; OnFadeIsBlack continues the restart.
    /// </summary>
    private void Screen_OnHidden(UIScreen screen)
    {
        screen.OnHidden -= Screen_OnHidden;
        if (this != null)
        {
            FadeMgr.FadeData _fade = new FadeMgr.FadeData(1f, 1f, OnFadeIsBlack);
            fademgr.DoFade(_fade);
        }
    }

    /// <summary>
    /// With the screen black, hides the UI and clears the AI states, then waits half a second
    /// before AfterFade.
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
    /// Fades back in and resets the round; OnFadeIsTransparent then raises the Simon panel to
    /// replay the sequence.
    /// </summary>
    private void AfterFade()
    {
       
        FadeMgr.FadeData _fade = new FadeMgr.FadeData(0f, 1f, OnFadeIsTransparent);
        fademgr.DoFade(_fade);
       
       
        ResetGame();
    }

    /// <summary>
    /// Starts the AI movement phase: begins the direction loop, clears the base states, installs
    /// each AI's circling behaviour and gives the user control.
    /// </summary>
    public void StartIteraction()
    {
        ChangeDirection();
        player.BasePlayerStateMachine.SetState(null);
        P1.BasePlayerStateMachine.SetState(null);
        P3.BasePlayerStateMachine.SetState(null);
        P4.BasePlayerStateMachine.SetState(null);
        P2.BasePlayerStateMachine.SetState(null);
        P2.IA_ST_Machine.SetState(P2Behaviour);
        P4.IA_ST_Machine.SetState(P4Behaviour);
        P1.IA_ST_Machine.SetState(P1Behaviour);
        P3.IA_ST_Machine.SetState(P3Behaviour);
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
    }

    /// <summary>
    /// On rounds after the first reset, shows the UI and raises the Simon panel, which leads back
    /// to OnShown.
    /// </summary>
    public void OnFadeIsTransparent(FadeMgr fmgr, FadeMgr.FadeData fadeData)
    {
        if (!firstTime)
        {
            UIController.Show(true);
            SimonAnimator.SetBool("Show", true);
        }
    }

    /// <summary>
    /// Searches for the freezer power-up, including inactive children, until it finds one, then
    /// subscribes once. It then ticks the game-flow machine while that machine is enabled.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (freezerPower == null)
        {
            freezerPower = GetComponentInChildren<Freezer_PowerUp>(true);
            if (freezerPower != null)
            {
                freezerPower.OnFreezePlayer += FreezerPower_OnFreezePlayer;
                freezerPower.OnMiddleEffect += FreezerPower_OnMiddleEffect;
            }
        }
        if (stateMachine != null && stateMachine.Enabled)
        {
            stateMachine.Update();
            currentState = stateMachine.GetCurrentState().ToString();
        }
    }
}
