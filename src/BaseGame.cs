/*
 * Runs the shared lifecycle of a match. Awake finds the input, setup and network-field objects.
 * Start sets up the on-screen buttons and gamepad from the activation flags, loads
 * language-specific goal clips and hooks the UI and localization events. OnSpecialShoot starts
 * WaitToFinishBulletTime as a ManagedCoroutine that slows Time.timeScale until the shot ends and
 * then brings it back to normal; pause and resume messages pause and resume that coroutine.
 * OnFinishGame freezes input and players and shows a win/lose window whose hide event loads the
 * map, while story mode logs events and, if destroyed before Finished is set, removes a life.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Linq;
using System;



public class BaseGame : SceneMailer
{
	/// <summary>
	/// These flags are read once in Start: a false ButtonN flag destroys the ButtonExtension whose
	/// id is N, and a false GamePadActivated removes the GamePad controller and its d-pad buttons.
	/// </summary>
	public bool GamePadActivated = true;
	public bool Button0Activated = true;
	public bool Button1Activated = true;
	public bool Button2Activated = true;
    public NetworkField netField;
	public bool IgnoreInitializations = false;
    /// <summary>
    /// When set, the UI is not shown again after the next super shoot; WaitToFinishBulletTime
    /// clears it at the end of each bullet time.
    /// </summary>
    public bool IgnoreShowInterfaceInNextSuperShoot = false;
    public AudioClip PassAudio;
    public AudioClip AttackAudio;
    public AudioClip ShootAudio;
    public bool GameOn = false;
	public int numGoalsAudio = 2;
	/// <summary>
	/// Combined in LoadAudios with an index and a language code, e.g. index 1 in English gives
	/// "Sounds/Pato/Goal 1_en".
	/// </summary>
	protected string GoalAudioPath = "Sounds/Pato/Goal";
	public string AttackAudioPath = "Sounds/entrada";
	public string ShootAudioPath = "Sounds/Pato/Disparo";
	public string PassAudioPath = "Sounds/Pato/Pase";
	public List<AudioClip> GoalAudio = new List<AudioClip> ();
	[HideInInspector]
	public LocalizationMgr localization;
	[HideInInspector]
	public UIController UIController = null;
	[HideInInspector]
	public FieldBall Ball = null;
	[HideInInspector]
	public CameraMgr cameraMgr = null;
	/// <summary>
	/// Stays null except while a bullet time runs, so pause and resume only reach a running
	/// slow-down.
	/// </summary>
	public ManagedCoroutine BulletTimeCoroutine = null;
    public FadeMgr fademgr;
    /// <summary>
    /// Set by the ball collision or trigger callbacks; it ends the slow-down loop of
    /// WaitToFinishBulletTime.
    /// </summary>
    public bool StopSpecialShoot = false;
    public bool Finished;
	protected PowerUpUIMgr UIMgr;
	public List<AssetBundle> bundles = new List<AssetBundle>();
    /// <summary>
    /// Filled in Start, including inactive children, so ActivateButton needs Start to have run
    /// first.
    /// </summary>
    ButtonExtension[] extensions = null;
    [HideInInspector]
    public InputMgr InputMgr;
    [HideInInspector]
    public GameSetup setup;
    public virtual Boolean PlayStarsSounds()
    {
        return true;
    }
    public virtual int EvaluateStars()
    {
        return 0;
    }
    /// <summary>
    /// Every extension whose id matches is enabled together with its Button, every child Image and
    /// its GameObject; disabling destroys the first match and returns at once.
    /// </summary>
    void ActivateButton(int index,bool yes)
	{
        foreach (ButtonExtension t in extensions)
        {
            if (t.id == index)
            {
                if (!yes)
                {
                    Destroy(t.gameObject);
                    return;
                }
                else
                {
                    t.GetComponent<Button>().enabled = yes;
                    Image[] imgs = t.GetComponentsInChildren<Image>();
                    foreach(Image i in imgs)
                    {
                        i.enabled = yes;
                    }
                    t.gameObject.SetActive(yes);
                    t.enabled = yes;
                }
            }
        }
    }
    public void ActivateInput(bool yes)
    {
        if (InputMgr != null)
        {
            InputMgr.isEnabled = yes;
        }
    }
    /// <summary>
    /// A false value does nothing; gamepads that are already set up stay set up.
    /// </summary>
    protected void ActivateGamePad(bool yes)
    {
        if (yes)
        {
            // Force it to set up gamepad Input devices
            if (InputMgr!=null)
            InputMgr.SetupGamePads();
        }
    }
    /// <summary>
    /// Runs before Start, so InputMgr is found before Start dereferences it. The three signals are
    /// reset only when the network field is found here, not when one is assigned in the inspector.
    /// </summary>
    protected virtual void Awake()
    {
        InputMgr = FindObjectOfType<InputMgr>();
        setup = FindObjectOfType<GameSetup>();

        //A: get the network field
        if (netField == null)
		{
            netField = FindObjectOfType<NetworkField>();
            if (netField)
            {
                netField.ResetSignal1();
                netField.ResetSignal2();
                netField.ResetSignal3();
            }
		}

    }
	/// <summary>
	/// A language change reloads the goal clips so their names carry the new language code.
	/// </summary>
	void Localization_OnLanguageChange(LocalizationMgr mgr)
	{
		LoadAudios();
	}
    void ActivateButtons()
    {
        ActivateButton(0, Button0Activated);
        ActivateButton(1, Button1Activated);
        ActivateButton(2, Button2Activated);
    }
    protected override void Start()
	{
        if (GameSetup.GameMode == GameSetup.GAME_MODE.STORY_MODE)
        {
            Singletons.LogEvent("Levels", "Last Unblocked Level Before Play", (StoryModeData.Singleton.LastUnblockedLevel + 1).ToString(), 1);
            Singletons.LogEvent("Levels", "Current Level", (StoryModeData.Singleton.LastPlayedLevel + 1).ToString(), 1);
        }

        // Input is then switched off below and is not switched back on anywhere in this class.
        this.InputMgr.disabledAtStart = false;

        // Must come before ActivateButtons, which iterates this array.
        extensions = GetComponentsInChildren<ButtonExtension>(true);

        ActivateInput(false);
        
        if (!IgnoreInitializations)
        {
			if (!GamePadActivated)
            {
				this.UIController.RemoveController("GamePad");

				ExampleDpadRendering rendering = FindObjectOfType<ExampleDpadRendering>();
				if(rendering != null)
				{
					rendering.RemoveItem("Button_A");
					rendering.RemoveItem("Button_B");
					rendering.RemoveItem("Button_C");
					rendering.enabled = false;
				}
			}
            ActivateButtons();
            //Hide the panel in case it has no buttons.
            if (!Button0Activated && !Button1Activated && !Button2Activated)
            {
                this.UIController.RemoveController("ButtonsPanel");
            }
        }
        // Gamepads are set up whatever GamePadActivated says; the flag only removes their
        // on-screen controls.
        this.InputMgr.SetupGamePads();
        this.UIController.Show(false);
        UIMgr = GetComponentInChildren<PowerUpUIMgr>(true);
        // The power-up UI follows the flag of button 2.
        if (UIMgr!=null)
        UIMgr.gameObject.SetActive(Button2Activated);

        localization = FindObjectOfType<LocalizationMgr>();

        cameraMgr = GetComponentInChildren<CameraMgr>(true);
        fademgr = GetComponentInChildren<FadeMgr>(true);

        if (Ball == null)
			Ball = FindObjectOfType<FieldBall> ();

        // LoadAudios reads localization, so the lookup above must come before this call.
        localization.OnLanguageChange += Localization_OnLanguageChange;
		LoadAudios ();

		AttackAudio = Resources.Load(AttackAudioPath) as AudioClip;
		ShootAudio = Resources.Load (ShootAudioPath) as AudioClip;
		PassAudio = Resources.Load (PassAudioPath) as AudioClip;
        // This handler removes itself on the first show, so the pause button is removed only once.
        this.UIController.OnShown += UIController_OnShown;
		base.Start ();
    }
	/// <summary>
	/// The list is cleared first so it holds exactly numGoalsAudio entries; a clip that is not
	/// found is stored as null.
	/// </summary>
	void LoadAudios()
	{
		GoalAudio.Clear ();

		string language = localization.systemLanguage.ToString ();

		// Takes the first two characters of the language name, lower-cased; e.g. a value named
		// English gives "en".
		language = language.Substring (0, 2).ToLower ();
		for (int i = 0; i < numGoalsAudio; ++i) 
		{
			string path = GoalAudioPath + " " + i + "_" + language;

            GoalAudio.Add (Resources.Load (path) as AudioClip);
		}
	}
	public override void OnReceiveSMS (MessageBox mail,object sms)
	{
		// The base class handles the message first; the cloth is adjusted afterwards.
		base.OnReceiveSMS (mail, sms);
		if (sms is CameraMgrSMS) 
		{
			//Found in current version, an islaand cloth wont allow collisions on certain positions.
			//so we need to adjust the cloth sphere affector after new camera controller has been build because of 
			//sphere posisiton and radius!
			MyCloth[] ms = FindObjectsOfType<MyCloth>();
			foreach(MyCloth sp in ms)
				sp.SphereAffector = Ball.Collider as SphereCollider;
		}
	}

	/// <summary>
	/// The pause or resume step runs before the base class sees the message.
	/// </summary>
	public override void OnReceiveEnuSMS (MessageBox mail, ENUMSMS_TYPE type)
	{
		switch (type) 
		{
		case ENUMSMS_TYPE.PAUSE_GAME:
			OnPauseGame ();
			break;
		case ENUMSMS_TYPE.RESUME_GAME:
			OnResumeGame ();
			break;
		}
		base.OnReceiveEnuSMS (mail, type);
	}

	void UIController_OnShown (UIController controller)
	{
        controller.OnShown -= UIController_OnShown;

		RemovePauseButton ();
	}

	/// <summary>
	/// Removes only the first animator named PauseButton; the break is needed because changing a
	/// List during foreach makes the next iteration throw.
	/// </summary>
	void RemovePauseButton()
	{
		foreach(Animator anim in UIController.UIAnimators)
		{
			if(anim.name == "PauseButton") 
			{
				UIController.UIAnimators.Remove(anim);
				break;
			}
		}
	}

	protected virtual void OnPauseGame ()
	{
		if (BulletTimeCoroutine != null) 
		{
			BulletTimeCoroutine.Pause ();		
		}
	}
	protected virtual void OnResumeGame ()
	{
		if (BulletTimeCoroutine != null) 
		{
			BulletTimeCoroutine.Resume ();
		}
	}
	/// <summary>
	/// Raises the shoot event.
	/// </summary>
	public void OnSpecialShoot(BasePlayer player)
	{
		ReplayRecord rr = player.GetComponent<ReplayRecord>();
		if(rr != null)
		{
			rr.ApplySuperShoot();
		}
        // Cleared before subscribing, or a true left over from the previous shot would end the new
        // slow-down after its first frame.
        StopSpecialShoot = false;
		// Both handlers remove themselves on their first contact with anything other than the
		// floor, and WaitToFinishBulletTime removes them again when it ends.
		Ball.GetComponent<ColliderCallbacks>().OnCollisionEnterEvt += OnBallCollide;
        Ball.triggerCallbacks.OnEnterEvt += OnBallInTrigger;
        // Only the user's team puts the ball in super-shoot mode; any other team only gets the
        // trail.
        if (player.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER)
            Ball.SetMode (FieldBall.MODE.SUPER_SHOOT);
        else
            Ball.ActivateTrail();
        if (player.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER && !player.isANetNPJ)
        {
            //Disable interface
            UIController.Show(false);
        }
        // Kept in a field so that pause and resume messages can reach the running coroutine.
        BulletTimeCoroutine =  new ManagedCoroutine(WaitToFinishBulletTime(player));
        StartCoroutine (BulletTimeCoroutine.Start ());
	}
    /// <summary>
    /// Floor contacts are ignored so that a bounce does not end the slow-down; the stop is also
    /// sent through the network field when there is one.
    /// </summary>
    private void OnBallInTrigger(TriggerCallbacks mono, Collider other)
    {
        //Same as when we collide, to avoid unwanted results.
        if (other.gameObject.tag != "FieldFloor")
        {
            StopSpecialShoot = true;
            if (netField)
            {
                netField.CmdSendStopSpecialShoot(true);
            }
            Ball.triggerCallbacks.OnEnterEvt -= OnBallInTrigger;
        }

    }
    private void OnBallCollide(ColliderCallbacks mono, Collision other)
    {
        //Only do something if we are not going to collide with the floor to avoid unexpected results	
        if (other.gameObject.tag != "FieldFloor")
        {
            StopSpecialShoot = true;
            Ball.GetComponent<ColliderCallbacks>().OnCollisionEnterEvt -= OnBallCollide;
            if (netField)
            {
                netField.CmdSendStopSpecialShoot(true);
            }
        }
    }
	/// <summary>
	/// Pitch follows the time scale, so at a time scale of 0.25 sounds play at pitch 0.25; sources
	/// tagged Music or IgnorePitch keep their pitch.
	/// </summary>
	void AdjustAudioSourcesToTimeScale()
	{
		AudioSource[] audios = FindObjectsOfType<AudioSource>();
		foreach (AudioSource audio in audios) {
			if (audio.tag != "Music" && audio.tag != "IgnorePitch") {
				audio.pitch = Time.timeScale;
			}
		}
	}
    /// <summary>
    /// Phase one multiplies the time scale by 0.97 each frame with a floor of 0.25, so starting
    /// from 1.0 it reaches the floor after about 46 frames. Phase two multiplies by 1.4 with a
    /// ceiling of 1.0, e.g. 0.25, 0.35, 0.49, 0.686, 0.96, 1.0, which takes five frames. After that
    /// it restores the UI and callbacks and sends the exit messages.
    /// </summary>
    protected IEnumerator WaitToFinishBulletTime(BasePlayer player)
    {
        
        SceneMail.SendSMS (new EnumSMS (transform, ENUMSMS_TYPE.BULLET_TIME_ENTER));
        SceneMail.SendSMS(new EnumSMS(transform, player.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER? ENUMSMS_TYPE.SUPER_SHOOT_MY_TEAM_ENTER : ENUMSMS_TYPE.SUPER_SHOOT_OPPS_TEAM_ENTER));
		cameraMgr.BulletTimeActivated = true;
		bool LaunchedBall = false;
        float value = Time.timeScale;
        Vector3 lastBallPosition = Ball.transform.position;
        float lastBallAdvance = 0f;
        // The first frame skips the speed test because lastBallAdvance still holds 0.
        bool first = true;
        bool exit = false;
        float t = 0;
        do
        {
            value *= 0.97f;
            value = Mathf.Max(0.25f, value);
            Time.timeScale = value;
			AdjustAudioSourcesToTimeScale();
            // Recorded before the yield, so the check after the yield knows whether the ball was
            // loose in the previous frame.
            LaunchedBall = Ball.Owner == null;
            if (!first)
            {
                if (Ball.Owner == null)
                {
                    // Exits once the loose ball is under 8, is still slowing down and at least 1
                    // second has passed. Time.deltaTime is scaled, so this second is game time.
                    if (Ball.Speed < 8f && lastBallAdvance>Ball.Speed && t>1f)
                    {
                        exit = true;
                    }
                    lastBallAdvance = Ball.Speed; 
                }
            }
            first = false;
            t += Time.deltaTime;
			lastBallPosition = Ball.transform.position;
            yield return new WaitForEndOfFrame();
            // Also exits when someone other than the shooter holds the ball, or when the ball was
            // loose and has since been caught.
            if (exit || ((Ball.Owner!=player || LaunchedBall) && Ball.Owner!=null)) {
                break;
            }
        } while ((!this.StopSpecialShoot));
        do
        {
            value *= 1.4f;
            value = Mathf.Min(1.0f, value);
            Time.timeScale = value;
            AdjustAudioSourcesToTimeScale();
            yield return new WaitForEndOfFrame();
        } while (value != 1.0f);
        Time.timeScale = 1.0f;
        AdjustAudioSourcesToTimeScale();
		cameraMgr.BulletTimeActivated = false;
        Ball.SetMode (FieldBall.MODE.NORMAL);
        ReplayRecord rr = player.GetComponent<ReplayRecord>();
        if(rr != null)
        {
            rr.RemoveSuperShoot();
        }
        if (IgnoreShowInterfaceInNextSuperShoot)
        {
            //Do not SHOW INTERFACE BECAUSE this came from a tutorial. It does not have to be used maybe with tutorial 3 with some modifications
            //because in tutorial 3 you normally have the ball after your super shoot full charged
        }
        else
       if (!player.isANetNPJ && !((player!=null && player.MyTeam!=null && player.MyTeam.Field!=null) && player.MyTeam.Field.GameStateMachine.IsState(player.MyTeam.Field.penaltyState)))
            {
                UIController.Show(true);
            }
        IgnoreShowInterfaceInNextSuperShoot = false;
        // Unsubscribed again in case no non-floor contact happened during the shot; removing a
        // handler that is not attached has no effect.
        Ball.GetComponent<ColliderCallbacks>().OnCollisionEnterEvt -= OnBallCollide;
        Ball.triggerCallbacks.OnEnterEvt -= OnBallInTrigger;
        if (player.MyTeam!=null && Game.Game_Mode == Game.Game_Modes.RECORD)
        {
            //Force the update of sum and percents due to the new recorded goal
            player.MyTeam.ShowInfo(true, false);
        }
        // The coroutine stops itself and clears the field so later pause and resume messages no
        // longer touch it.
        BulletTimeCoroutine.Stop();
        BulletTimeCoroutine = null;
        SceneMail.SendSMS (new EnumSMS (transform, ENUMSMS_TYPE.BULLET_TIME_EXIT));
		SceneMail.SendSMS (new EnumSMS (transform,player.MyTeam.TeamControl==Team.TEAM_CONTROL.TC_USER? ENUMSMS_TYPE.SUPER_SHOOT_MY_TEAM_EXIT : ENUMSMS_TYPE.SUPER_SHOOT_OPPS_TEAM_EXIT));
    }
    
    protected virtual void OnFinishBulletTime()
    {
    }
    /// <summary>
    /// Leaving a story-mode level before Finished is set logs the event and costs a life.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (GameSetup.GameMode == GameSetup.GAME_MODE.STORY_MODE && !Finished)
        {
            Singletons.LogEvent("Lives", "Lost live", "Not Completed Level:" + StoryModeData.Singleton.LastPlayedLevel, 1);
            LivesMgr.RemoveOneLive();
        }
    }
    bool youwin;
    protected bool shown;
	/// <summary>
	/// Submit and cancel are remapped to the shoot and pass inputs, and this component, the UI and
	/// the input are switched off before the result window is shown. Every player is then switched
	/// to AI with its state machine and steering turned off.
	/// </summary>
	public virtual void OnFinishGame(bool acomplish, string sms)
	{
        StandaloneInputModule input = FindObjectOfType<StandaloneInputModule>();
        if (input != null)
        {
            input.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            input.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];
        }
        enabled = false;
		UIController.Show(false);
		InputMgr.isEnabled = false;
		youwin = acomplish;
		ScreenManager sm = FindObjectOfType<ScreenManager>();
		Canvas c = sm.GetComponentInChildren<Canvas>();
		GameObject go = Instantiate(Resources.Load("Menu/WinLoseWindow")) as GameObject;
		// Setting parent keeps the world position, so the line below then zeroes the local x and
		// z.
		go.transform.parent = c.transform;
		
		
		go.transform.localPosition = new Vector3(0, go.transform.localPosition.y, 0);
		
		// Reset before the window is shown, so a hide that happens before the show event does not
		// load the map.
		shown = false;
		WinLoseWindow wl = go.GetComponent<WinLoseWindow> ();
		wl.OnShowEvent += WinLose_OnShowEvent;
		wl.OnStartToHideEvent += WinLose_OnHiddenEvent;
		wl.Show (acomplish, sms, 0f);



		BasePlayer[] players = FindObjectsOfType<BasePlayer> ();

		foreach (BasePlayer player in players) 
		{
			IAPlayer ia = player as IAPlayer;
			ia.SetControl (HumanPlayer.CONTROL_TYPE.IA);
			ia.SetTargetWhereYouLookAt ();
			ia.IA_ST_Machine.Enabled = false;
			player.Steering.DisactivateAll( );
		}
	}
	void WinLose_OnShowEvent (SystemWindow sw)
	{
		shown = true;
	}
	/// <summary>
	/// Only after the window has been fully shown does hiding it record a win and load the "Map"
	/// scene.
	/// </summary>
	void WinLose_OnHiddenEvent(SystemWindow sw)
	{
		if (shown) 
		{
			if(youwin)
                StoryModeData.Singleton.OnWon ();

			LoadingScreen ld = FindObjectOfType<LoadingScreen>();
			ld.Load("Map",true);
		}
	}
}
