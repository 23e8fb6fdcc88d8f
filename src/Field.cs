/*
 * Runs a soccer match: at start it builds a grid of field regions and two grids of support spots,
 * assigns user or AI control to the two teams, hooks goal events and drives a state machine
 * through halves, extra time, penalties and the final results screen. Match time is scaled so that
 * MatchTimeInMinuts of real play covers 90 game minutes, and UpdateTime moves between periods at
 * fixed game-minute limits. A goal starts a chain of coroutines, fades and Invoke callbacks:
 * message, celebration, replay, fade to dark, kick-off setup, fade back in. The scored flag,
 * abortCelebration, GameOn, LastTeamWhoScored and the cached camera field-of-view values are
 * shared along that chain. When netField is set, several steps wait on network signals before they
 * continue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Field : BaseGame {
	/// <summary>
	/// Chooses what follows a draw after 90 minutes: extra time and then penalties, penalties only,
	/// a straight finish, or a match of penalties alone.
	/// </summary>
	public enum GAME_MODE
	{
		NO_PRORROGE_BUT_PENALTIES = 0, 
		PRORROGUE_AND_PENALTIES,
		NO_PRORROGUE_AND_NOT_PENALTIES,
		ONLY_PENALTIES,
		COUNT,
	}

	public GAME_MODE GameMode = GAME_MODE.PRORROGUE_AND_PENALTIES;
	/// <summary>
	/// Real minutes the whole match lasts; GetMachTime and SetMatchTime map it onto 90 game
	/// minutes.
	/// </summary>
	public float MatchTimeInMinuts = 5.0f;
	public int NumAttempsToShot = 5;
	public int PointsIfYouCanShootToGoal = 2;
	public int PointsIfYouCanPassToSpot = 1;
	public int PointsPerDistanceToControllingPlayer = 1;
	public int PointsPerDistanceToNotControllingPlayer = 1;
	public int MaxStepsPerFrameOfSupportingSpot = 10;
	public float SpotStepTime = 0.4f;
	public float SpotMinimalDistanceOfControllingPlayer = 5.0f;
	public float SpotMaximalDistanceOfControllingPlayer = 15.0f;
	public float SpotMinimalDistanceOfNotControllingPlayer = 5.0f;
	public float SpotMaximalDistanceOfNotControllingPlayer = 15.0f;
	public List<Transform> Regions = new  List<Transform>();
	/// <summary>
	/// One list per half of the field, indexed by h in CreateSpots; each team is given the list at
	/// the index opposite its own.
	/// </summary>
	public List<SupportSpot>[] Spots = new List< SupportSpot >[2];
	public Team[] Teams = new Team[2];
	public Goal[] Goals = new Goal[2];
	public Transform[] Walls = new Transform[4];
	public float SpotScaleX = 0.8f;
	public float SpotScaleZ = 0.8f;
	public int NumSpotsX = 10;
	public int NumSpotsZ = 10;
	public int NumRegionX = 10;
	public int NumRegionZ = 5;
	public float YRegionOffet = 1.0f;
	public float YSpotOffset = 0.1f;
	public AudioSource GoalAudioSource;
	public UIController Replay;
	public Animator PauseButton;
    public Button PassButton;
	public ReplayPlayer rp;
	public PowerUpUIMgr PowerUpUIMgr;
	public PenaltyResultMgr PenaltyResult;
	public UIController UINotControl;
	/// <summary>
	/// The keeper and shooter placed by the last PreparePenalty, which moves them back to the
	/// origin and turns off their colliders on the next call.
	/// </summary>
	public BasePlayer LastPenaltyGoalKeeper;
	public BasePlayer LastPenaltyShooter;

	public bool IgnoreGoals=false;

	public BeginMatchState beginMatchState = new BeginMatchState();
	public FirstPartState firstPartState = new FirstPartState();
	public SecondPartState secondPartState = new SecondPartState();

	public FirstProrrogeState firstProrrogeState = new FirstProrrogeState();
	public SecondProrrogeState secondProrrogeState = new SecondProrrogeState();

	public PenaltyState penaltyState = new PenaltyState();

	public FinishMatchState finishMatchState = new FinishMatchState();

	/// <summary>
	/// Index into Teams for the side taking the next penalty; CurrentPenaltyPlayer indexes that
	/// team's Players list to pick the shooter.
	/// </summary>
	public int CurrentPenaltyTeam = 0;
	public int CurrentPenaltyPlayer = 0;
	public Transform penaltyPoint;

	public UIController MessagesController;
	public UIController UIFXController;

	public AudioClip StartMatch;
	public AudioClip EndMatch;
	public AudioSource MatchSound;
	public AudioClip FinishPartS;

	BallLimitsMgr limits;

	public Transform FieldBottomRight;
	public Transform FieldTopLeft;
	public Transform KickOffPoint;
	public bool GoalKeeperHasTheBall=false;
	/// <summary>
	/// Distance within which IsNearFromWall treats a position as touching a field boundary.
	/// </summary>
	protected float nearToWallDist = 0.9f;
	[HideInInspector]
	public Vector2 FieldDimensions;
	public StateMachine<Field> GameStateMachine;
	Team LastTeamWhoScored=null;

	public Text Results;
	public Text time;
	public Text Part;
	public float ElapsedTime=0;
	public bool PreparedForKickOff=false;
	public bool ChangeSide=false;
	public float DistanceBetweenGoals;
	/// <summary>
	/// Cycles 0 to 4, one step per physics tick.
	/// </summary>
	public int IAIndexForUpdate;

	/// <summary>
	/// Camera values cached in Awake so FadeReplayIn can undo the narrower view set during a
	/// celebration.
	/// </summary>
	float maxFov,minFov,fovFactor;
	/// <summary>
	/// Set by the first FieldOnGoal of a play so later goal events are ignored until PrepareKickOff
	/// or PreparePenalty clears it.
	/// </summary>
	public bool scored=false;

	/// <summary>
	/// Seconds HideText waits after the message is fully shown; ShowSMS sets 0.1 with sound and 1.0
	/// without.
	/// </summary>
	public float timeToHide = 0.1f;

	/// <summary>
	/// Set by ControlCoroutine when the player skips; each wait loop in Celebrate checks it and
	/// leaves at once.
	/// </summary>
	bool abortCelebration=false;
	/// <summary>
	/// MaxFov saved before the replay narrows it, restored in ShowItems.
	/// </summary>
	float lastMaxFov;

	void FixedUpdate()
	{
		// After 4 the counter wraps to 0 on the next tick, so it reads 0,1,2,3,4,0 and so on.
		IAIndexForUpdate++;
		if ( IAIndexForUpdate == 5 )
		{
			IAIndexForUpdate = 0;
		}
	}
	/// <summary>
	/// In multiplayer the camera stays off until both teams have exactly four players, then network
	/// sync is set up but left inactive until PrepareKickOff(false) turns it on.
	/// </summary>
	IEnumerator WaitToPlayers(){
		cameraMgr.enabled = false;
		while ((Teams[0].Players.Count != 4) || (Teams[1].Players.Count != 4)) {
			yield return null;
		}
		cameraMgr.enabled = true;
		if (netField != null) {
			netField.InitField ();
			netField.ActiveNet (false);
		}
		for (int i = 0; i < 2; i++) {
			// Info is hidden for a team whose first player reports IsANetNPJ.
			if (Teams [i].Players [0].IsANetNPJ ()) {
				Teams [i].ShowInfo (false, true);
			}
		}
		PrepareKickOff (false);
	}
	/// <summary>
	/// The camera values must be read here, before any celebration halves FovFactor or changes the
	/// limits.
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();
		fovFactor = cameraMgr.FovFactor;
		maxFov = cameraMgr.MaxFov;
		minFov = cameraMgr.MinFov;
		IAIndexForUpdate = 0;
	}

	public bool IsInputEnabled()
	{
		if ( InputMgr != null && InputMgr.isEnabled )
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns to "MainMenu" when toMenu is true, otherwise loads "Map" with the second argument
	/// set to true.
	/// </summary>
	public void LoadMain(bool toMenu)
	{
		if ( toMenu )
		{
			FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
		}
		else
		{
			FindObjectOfType<LoadingScreen>().Load("Map", true);
		}
	}

	/// <summary>
	/// Ends play and opens the results window: UI submit and cancel are remapped to the shoot and
	/// pass inputs, this component and input are disabled, and every player is frozen under
	/// disabled AI.
	/// </summary>
	public void OnFinishStatidisticGame()
	{
		StandaloneInputModule inputModule = FindObjectOfType<StandaloneInputModule>();
		if ( inputModule != null )
		{
			inputModule.submitButton = MyInputScript.InputMap.InputMapping[ (int)MyInputScript.ACTION.B_SHOOT ];
			inputModule.cancelButton = MyInputScript.InputMap.InputMapping[ (int)MyInputScript.ACTION.B_PASS ];
		}
		enabled = false;
		UIController.Show (false);
		InputMgr.isEnabled = false;
		ScreenManager m = FindObjectOfType<ScreenManager>();
		Canvas childCanvas = m.GetComponentInChildren<Canvas> ();
		GameObject go = Resources.Load ("Menu/ResultsMatch") as GameObject;
		go = Instantiate (go);
		go.transform.parent = childCanvas.transform;
		go.transform.localPosition = new Vector3 (0f, 0f, 0f);
		// Cleared here and set by Stadistics_OnShowEvent, so the scene change in
		// Stadistics_OnStartToHideEvent only happens once the window has been fully shown.
		shown = false;

		MatchResultsWindow MP = go.GetComponent<MatchResultsWindow> ();
		MP.OnShowEvent += Stadistics_OnShowEvent;
		MP.OnStartToHideEvent += Stadistics_OnStartToHideEvent;
		// The result is from the user's side: with PlayAtHome the user is Teams[0], otherwise
		// Teams[1]. For example, 1-2 with PlayAtHome false gives WON, and any equal score gives
		// DRAW.
		TeamResults.WONSTATE state = TeamResults.WONSTATE.LOSE;
		GameSetup gameSetup = FindObjectOfType<GameSetup> ();
		if ( Teams[0].GoalsScored == Teams[1].GoalsScored )
		{
			state = TeamResults.WONSTATE.DRAW;
		}
		else if ( ( gameSetup.data.MatchInfo.PlayAtHome && Teams[0].GoalsScored > Teams[1].GoalsScored ) || (!gameSetup.data.MatchInfo.PlayAtHome && Teams[0].GoalsScored < Teams[1].GoalsScored ) )
		{
			state = TeamResults.WONSTATE.WON;
		}
		MP.Show ( state, Teams[0].teamStadistics, Teams[1].teamStadistics, 1.0f );

		BasePlayer[] players = FindObjectsOfType<BasePlayer> ();

		foreach( BasePlayer p in players )
		{
			IAPlayer ia = p as IAPlayer;
			ia.SetControl( HumanPlayer.CONTROL_TYPE.IA );
			ia.SetTargetWhereYouLookAt();
			ia.IA_ST_Machine.Enabled = false;
			p.Steering.DisactivateAll();
		}
	}

	void Stadistics_OnStartToHideEvent (SystemWindow sw)
	{
		if( shown )
			LoadMain(finishMatchState.loadMenu);
	}

	void Stadistics_OnShowEvent (SystemWindow sw)
	{
		shown = true;
	}

	public void ActiveGoals(bool yes)
	{
		for( int i=0;i < Teams.Length; i++ )
		{
			Teams[i].MyGoal.enabled = yes;
		}
	}

	/// <summary>
	/// Checks the x distance to both side lines and the z distance to both end lines. With the
	/// corners at x 30 and -30, a position at x 29.5 is 0.5 away and counts as near.
	/// </summary>
	public bool IsNearFromWall( Vector3 position )
	{
		if ( Mathf.Abs(FieldTopLeft.transform.position.x - position.x) < nearToWallDist ||
		    ( Mathf.Abs(FieldBottomRight.transform.position.x - position.x) < nearToWallDist ) ||
		    ( Mathf.Abs(FieldTopLeft.transform.position.z - position.z) < nearToWallDist ) ||
		    ( Mathf.Abs(FieldBottomRight.transform.position.z - position.z) < nearToWallDist ) )
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Restores the sleep timeout set during play and removes the handlers that Start and ShowSMS's
	/// callers registered, so destroyed objects are not called back.
	/// </summary>
	protected override void OnDestroy()
	{
		Screen.sleepTimeout = Singletons.ScreenSleepTime;
		base.OnDestroy ();
		if ( GameStateMachine != null )
		{
			GameStateMachine.onChangeState -= GameStateMachine_onChangeState;
		}
		for( int i=0;i < 2; i++ )
		{
			if ( Goals[i] != null )
			{
				Goals[i].OnGoalScored -= OnGoal;
			}
		}
		LoadingScreen loadingScreen = FindObjectOfType<LoadingScreen>();
		if ( loadingScreen != null )
			loadingScreen.OnFinish -= Field_OnFinish;
	}
	/// <summary>
	/// Runs only when the setup has no home team yet; it then fills the setup from the "Teams" JSON
	/// resource, takes its first two teams and copies this component's mode and match length.
	/// </summary>
	void LoadDefaultParameters()
	{
		GameSetup gameSetup = FindObjectOfType<GameSetup> ();
		if ( gameSetup.data.MatchInfo.HomeTeam == null )
		{
			UnityEngine.Object obj = Resources.Load("Teams");
			if ( obj != null )
			{
				TeamsDataJSON teamsData = JsonUtility.FromJson<TeamsDataJSON>( (obj as TextAsset).text );
				gameSetup.data.MatchInfo.gameMode = GameMode;
				gameSetup.data.GameQuality = 2;
				gameSetup.data.ShadersQuality = 1;
				gameSetup.data.Resolution = 1.0f;
				gameSetup.data.MatchInfo.GameTime = MatchTimeInMinuts;
				gameSetup.data.glassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.NONE;
				gameSetup.data.MatchInfo.HomeTeam = teamsData.teams[0];
				gameSetup.data.MatchInfo.VisitorTeam = teamsData.teams[1];
				gameSetup.data.StereoscopicDistance = 0.1f;
			}
		}
	}
	/// <summary>
	/// Unsubscribes itself, so the handler runs at most once per subscription.
	/// </summary>
	void Field_OnFinish(LoadingScreen screen)
	{
		screen.OnFinish-=Field_OnFinish;
	}
	/// <summary>
	/// Puts the text on the message label and shows it; OnShown then starts HideText, so the
	/// message hides timeToHide seconds after it appears. Goal messages pass playSound false and
	/// stay up for 1 second.
	/// </summary>
	public void ShowSMS( string sms,bool playSound = true)
	{
		MessagesController.GetComponent<Text> ().text = sms;
		MessagesController.OnShown += MessagesController_OnShown;
		MessagesController.Show (true);

		if ( playSound )
		{
			MatchSound.clip = StartMatch;
			MatchSound.Play();
		}
		if ( playSound )
		{
			timeToHide = 0.1f;  
		}
		else
		{
			timeToHide = 1.0f;
		}
	}
	protected void MessagesController_OnShown (UIController controller)
	{
		StartCoroutine(HideText());
	}
	IEnumerator HideText()
	{
		yield return new WaitForSeconds( timeToHide );
		MessagesController.Show(false);
	}
	/// <summary>
	/// Goals count only while the game runs or during penalties. In a networked match, the peer
	/// whose team defends the scored goal and whose first player is local reports it to netField
	/// with the distance; everyone else waits for that report.
	/// </summary>
	void OnGoal( Goal goal )
	{
		if ( !GameOn && !GameStateMachine.IsState( penaltyState ) )
		{
			return;
		}
		if ( netField != null )
		{
			for( int i=0; i < Teams.Length; i++ )
			{
				if ( Teams[i].MyGoal == goal && Teams[i].Players[0].NetPlayer.isLocalPlayer )
				{
					netField.OnGoal( i, CalculateMeters(goal) );
					break;
				}
			}
		}
		else
			FieldOnGoal (goal);
	}
	/// <summary>
	/// Returns the scorer's ground distance from the goal, cut to two decimals: 12.3456 becomes
	/// 1234.56, then 1234, then 12.34. It returns 0 when the ball is still owned within 3 units of
	/// the goal, and when IgnoreGoals is set.
	/// </summary>
	float CalculateMeters( Goal goal )
	{
		bool firstTeamScored=false;
		Team lWhoScored=null;
		if ( !IgnoreGoals )
		{
			// A team scores when the goal hit belongs to its opponent; any goal that is not
			// Teams[0]'s target counts for Teams[1].
			firstTeamScored = Teams[0].OpponentTeam.MyGoal == goal;
			if ( firstTeamScored )
			{
				lWhoScored=Teams[0];
			}
			else
			{
				lWhoScored=Teams[1];
			}
			BasePlayer player = Ball.owner!=null?Ball.owner:Ball.LastOwner;
			Vector3 meters = lWhoScored.OpponentTeam.MyGoal.transform.InverseTransformPoint( player.transform.position );
			meters.y = 0;
			return Ball.owner != null && meters.magnitude<3.0f?0:(int)(meters.magnitude * 100.0f) / 100.0f;
		}
		return 0;
	}
	/// <summary>
	/// Handles a confirmed goal: updates score and statistics, plays a random goal sound, shows the
	/// goal message and starts the celebration. meter is -1 when called locally and holds the
	/// distance sent over the network otherwise.
	/// </summary>
	public void FieldOnGoal ( Goal goal, float meter = -1f )
	{
		// -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on from here until
		// PrepareKickOff or OnDestroy restore the normal timeout.
		Screen.sleepTimeout = -1;
		if ( scored )
		{
			return;
		}
		scored = true;
		BasePlayer.LastSoundName = null;
		AudioListener listener = FindObjectOfType<AudioListener> ();
		GoalAudioSource.volume = 0.2f;
		GoalAudioSource.clip = GoalAudio[ UnityEngine.Random.Range (0, GoalAudio.Count) ];
		GoalAudioSource.Play();
		ChangeSide = false;
		bool firstTeamScored = false;
		bool checkIfHumanPlayerHasMadeAGoal = false;
		if ( GameStateMachine.IsState( penaltyState ) )
		{
			PenaltyResult.Show ( false );
		}
		if ( !IgnoreGoals )
		{
			firstTeamScored = Teams[0].OpponentTeam.MyGoal == goal;
			if ( firstTeamScored )
			{
				Teams[0].teamStadistics.goals++;
				Teams[0].GoalsScored++;
				LastTeamWhoScored=Teams[0];
			}
			else
			{
				Teams[1].teamStadistics.goals++;
				Teams[1].GoalsScored++;
				LastTeamWhoScored=Teams[1];
			}
			checkIfHumanPlayerHasMadeAGoal = LastTeamWhoScored.TeamControl == Team.TEAM_CONTROL.TC_USER;
			if ( Results != null )
			{
				Results.text = Teams[0].GoalsScored + "-" + Teams[1].GoalsScored;
			}
		}

		// The scorer is the current ball owner, or the last owner when the ball was loose.
		BasePlayer playerWhoScore = Ball.owner!=null?Ball.owner:Ball.LastOwner;
		// The distance and record text appear only for a user-controlled scoring team whose scorer
		// did not put the ball in his own team's target; own goals and AI goals show just "Goal".
		if ( !IgnoreGoals && 
			 LastTeamWhoScored.TeamControl == Team.TEAM_CONTROL.TC_USER &&
			 (LastTeamWhoScored.OpponentTeam.MyGoal != playerWhoScore.MyTeam.MyGoal) )
		{
			Vector3 meters = LastTeamWhoScored.OpponentTeam.MyGoal.transform.InverseTransformPoint( playerWhoScore.transform.position );
			meters.y = 0;
			// Uses the same rule as CalculateMeters unless a network distance was passed in.
			float m = (meter == -1f)?(Ball.owner != null && meters.magnitude<3.0f)?0:(int)(meters.magnitude * 100.0f) / 100.0f:meter;
			Dictionary<string,string> dict = new Dictionary<string,string>();
			dict.Add("[meters]",m.ToString());
			// A goal longer than the stored longestGoal replaces it and adds the new-record line.
			bool newlongestgoal = m>StoryModeData.Singleton.longestGoal;
			string finalText="<size=140>" + localization.GetLocalizatedKey("Goal") + "</size>\n<size=80><color=#FFFFFFFF>" + localization.GetLocalizatedKey("Meters").ReplaceVarsWithDict(dict) + "</color></size>";
			if (newlongestgoal)
			{
				StoryModeData.Singleton.longestGoal=m;
				finalText+="\n<size=85><color=#00FFFFFF>" + localization.GetLocalizatedKey("NEWRECORD") + "</color></size>";
			}
			ShowSMS(finalText,false);
		}
		else
		{
			ShowSMS("<size=140>" + localization.GetLocalizatedKey("Goal") + " </size> ",false);
		}
		if ( !IgnoreGoals )
		{
			// The second argument is true when the scorer put the ball into his own team's goal.
			PrepareCelebration( playerWhoScore, playerWhoScore.MyTeam.MyGoal == goal );
		}
	}
	/// <summary>
	/// Both teams are sent home and running power-ups end without aborting their system; then the
	/// celebration and its skip watcher start as separate coroutines that share abortCelebration.
	/// </summary>
	void PrepareCelebration(BasePlayer playerWhoScore,bool ownGoal)
	{
		playerWhoScore.MyTeam.SetTacticAndGotoHome ();
		playerWhoScore.MyTeam.OpponentTeam.SetTacticAndGotoHome ();
		FinishPowerUps(false);
		abortCelebration=false;
		IEnumerator co=Celebrate(playerWhoScore, ownGoal);
		ManagedCoroutine c=new ManagedCoroutine(co);
		StartCoroutine(c.Start());
		IEnumerator co2=ControlCoroutine();
		ManagedCoroutine c2=new ManagedCoroutine(co2);
		StartCoroutine(c2.Start());

	}

	public void FinishPowerUps(bool abortSystem=true)
	{
		foreach( Team t in Teams )
		{
			t.PowerUpMgr.FinishCurrentPowerUps( abortSystem );
		}
	}

	/// <summary>
	/// Waits for the goal message to appear, then polls input each frame until a skip sets
	/// abortCelebration and hides the message.
	/// </summary>
	IEnumerator ControlCoroutine()
	{
		while (!MessagesController.IsShown())
		{
			yield return null;
		}
		while ( !abortCelebration )
		{
			// Any click, shoot or pass input skips the celebration, except a mouse click that
			// lands on a UI element such as the pause button.
			if ( (Input.GetMouseButton(0) || Input.GetAxis(MyInputScript.InputMap.InputMapping[ (int)MyInputScript.ACTION.B_SHOOT ]) != 0.0f || Input.GetAxis(MyInputScript.InputMap.InputMapping[ (int)MyInputScript.ACTION.B_PASS ]) != 0.0f ) )
			{
				bool isMouse = Input.GetMouseButton(0);
				if ( ( isMouse && !IsPointerOverUIObject() ) || !isMouse )
				{
					abortCelebration=true;
					MessagesController.Show(false);
				}
			}
			yield return null;
		}
	}
	/// <summary>
	/// Stops play, schedules the recording to stop after 1 second, waits for the goal message to
	/// finish showing, zooms the camera onto the scorer, waits for the message to hide, and then
	/// has the players celebrate before the replay starts.
	/// </summary>
	IEnumerator Celebrate(BasePlayer playerWhoScore,bool owngoal)
	{
		PreparedForKickOff=false;
		GameOn = false;
		IgnoreShowInterfaceInNextSuperShoot=true;
		InputMgr.ignoreSMS = true;
		Invoke ("StopRecording",1.0f);
		if (PauseButton != null)
		{
			PauseButton.SetBool("Selected",false);
		}

		UIController.Show (false);
		while(!MessagesController.IsShown() && !abortCelebration)
		{
			yield return null;
		}
		while( MessagesController.Showing && !abortCelebration ) {
			yield return null;
		}
		if(playerWhoScore)
		{
			cameraMgr.lookDirect=true;
			cameraMgr.targetBall=null;
			cameraMgr.anotherTarget=playerWhoScore.CameraNode.transform;
		}
		ShowInfo(false, true);
		// Halving FovFactor and tightening the limits gives the close view; FadeReplayIn puts back
		// the values cached in Awake.
		cameraMgr.FovFactor*=0.5f;
		cameraMgr.MaxFov=25;
		cameraMgr.MinFov=7;
		while(!MessagesController.IsHidden() && !abortCelebration)
		{
			yield return null;
		}
		if(!abortCelebration)
		{
		// The scorer celebrates unless it was an own goal, and the opposing players celebrate only
		// on an own goal.
		playerWhoScore.Celebrate(!owngoal);
		foreach (BasePlayer  p in playerWhoScore.MyTeam.OpponentTeam.Players)
		{
			p.Celebrate(owngoal);
		}
		}
		// Holds the replay back until the scorer leaves CelebrationState, or until the player
		// skips.
		while(playerWhoScore.BasePlayerStateMachine.IsState(playerWhoScore.CelebrationState) && !abortCelebration)
		{
			yield return null;
		}
		SetReplay();
	}

	void SetReplay()
	{
		StartReplay ();
	}
	void StopRecording()
	{
		Game.Game_Mode = Game.Game_Modes.WaitingToReplay;
	}
	/// <summary>
	/// Fades to dark over 0.25 seconds, and FadeReplayIn runs once the screen is dark.
	/// </summary>
	void StartReplay()
	{
		fademgr.DoFade( new FadeMgr.FadeData( 1, 0.25f, FadeReplayIn ) );
	}

	/// <summary>
	/// The parameterless overload, used by the kick-off, penalty and replay paths; the celebration
	/// uses the overload with abortSystem false.
	/// </summary>
	public void FinishPowerUps()
	{
		foreach( Team t in Teams )
		{
			t.PowerUpMgr.FinishCurrentPowerUps();
		}
	}
	/// <summary>
	/// Networked replay start: ball sync is turned off, and OnReplayFadeIn runs only after the
	/// first signal wait, with a second wait afterwards.
	/// </summary>
	IEnumerator SetReplayCoroutine()
	{
		Ball.netBall.enabled = false;
		netField.ActiveNet ( false );

		yield return netField.StartCoroutine( netField.WaitS2( NetworkField.SIGNAL.SIGNAL1 ) );

		OnReplayFadeIn();

		yield return netField.StartCoroutine( netField.WaitS2( NetworkField.SIGNAL.SIGNAL2 ) );
	}
	public void ShowInfo(bool yes, bool force = false )
	{
		for ( int i=0;i < Teams.Length; i++ )
		{
			Teams[i].ShowInfo(yes, force);
		}
	}

	/// <summary>
	/// Under the black screen the camera goes back to following the ball with its cached view
	/// values; offline the replay setup runs at once, online through SetReplayCoroutine.
	/// </summary>
	public void FadeReplayIn( FadeMgr fmgr, FadeMgr.FadeData fadeData )
	{
		ShowInfo (true);
		cameraMgr.lookDirect = false;
		cameraMgr.FovFactor=fovFactor;
		cameraMgr.MaxFov=maxFov;
		cameraMgr.MinFov=minFov;
		cameraMgr.targetBall=Ball;
		cameraMgr.anotherTarget=null;
		if ( netField == null )
		{
			OnReplayFadeIn();
		}
		else
		{
			StartCoroutine( SetReplayCoroutine() );
		}
	}
	 /// <summary>
	 /// Freezes the live scene for playback. The ball is detached, kinematic and without a
	 /// collider, team states are cleared, animators are reset and paused, the replay goes to frame
	 /// 0, and the fade back in starts 0.5 seconds later.
	 /// </summary>
	 void OnReplayFadeIn()
	{
		StopSpecialShoot = true;
		FinishPowerUps ();
		lastMaxFov = cameraMgr.MaxFov;
		// The replay view allows at most 10 degrees over MinFov; lastMaxFov keeps the value
		// ShowItems restores.
		cameraMgr.MaxFov = cameraMgr.MinFov + 10;
		limits.enabled = false;
		Ball.enabled = false;
		Ball.transform.parent = null;
		Ball.Body.isKinematic = true;
		Ball.Collider.enabled = false;
		Ball.owner=null;
		foreach( Team t in Teams )
		{
			t.SetNullStatesToTeam();
		}
		ResetAllTeamAnimations();
		rp.ForceFrame (0);
		cameraMgr.camera.fieldOfView = cameraMgr.MinFov;
		cameraMgr.SetAtTarget();
		cameraMgr.forceAtTarget=true;
		Replay.Show(true);
		ActivatePlayers (false);
		PauseAndUpdateAllAnimators (true,0f);
		Invoke ("InitiateReplayAfterBlackScreen",0.5f);
	}

	/// <summary>
	/// With input off and both teams told a replay is running, the screen fades back in and
	/// FadeReplayOut starts playback.
	/// </summary>
	void InitiateReplayAfterBlackScreen()
	{
		ActivateInput (false);
		foreach (Team t in Teams )
			t.AnounceReplayToTeam(true);
		fademgr.DoFade( new FadeMgr.FadeData( 0, 0.25f, FadeReplayOut ) );
	}
	public void FadeReplayOut( FadeMgr fmgr, FadeMgr.FadeData fadeData )
	{
		InitReplay();
	}

	void InitReplay()
	{
		PauseAndUpdateAllAnimators (false,0f);
		rp.SetFrame (0);
		rp.Play ();
		cameraMgr.forceAtTarget=false;
		StartCoroutine (ReplayC ());
	}


	/// <summary>
	/// Keeps the replay running until Game_Mode becomes END. The first time the player reports
	/// Finishing, the screen fades to dark over 0.5 seconds and animators pause. After the loop,
	/// play is reset through PrepareToStart, input messages stay blocked for one more second when
	/// that fade ran, and the match UI returns.
	/// </summary>
	IEnumerator ReplayC()
	{
		bool finish = false;
		EventSystem evt = EventSystem.current;
		bool yetPressed = false;
		while( Game.Game_Mode != Game.Game_Modes.END )
		{
			if ( rp.Finishing && !finish )
			{
				finish = true;
				fademgr.DoFade( new FadeMgr.FadeData( 1, 0.5f ) );
				PauseAllAnimators (true);
			}
			// Set every frame so the ball stays out of the physics simulation while the replay
			// moves it.
			Ball.Body.isKinematic = true;
			Ball.enabled = false;
			if ( ( Input.GetMouseButton(0) || Input.GetAxis(MyInputScript.InputMap.InputMapping[ (int)MyInputScript.ACTION.B_SHOOT ]) != 0.0f || Input.GetAxis(MyInputScript.InputMap.InputMapping[ (int)MyInputScript.ACTION.B_PASS ]) != 0.0f ) )
			{
				bool isMouse = Input.GetMouseButton(0);
				if ( ( isMouse && !IsPointerOverUIObject() ) || !isMouse )
				{
					// Only the first valid press is acted on; offline it calls CancelReplay,
					// online it asks netField to cancel for both peers.
					if ( !yetPressed )
					{
						yetPressed=true;
						if ( netField == null )
						{
							CancelReplay();
						}
						else
						{
							netField.SendCancelReplay();
						}
					}
				}
			}
			yield return null;
		}
		PauseAllAnimators(true);
		InputMgr.ignoreSMS = finish;
		Game.Game_Mode = Game.Game_Modes.Waiting;
		PrepareToStart ();
		limits.enabled = true;
		yield return new WaitForSeconds (1.0f);
		InputMgr.ignoreSMS = false;
		ShowItems ();
	}

	/// <summary>
	/// Ends the replay only while Game_Mode is Waiting, by setting END, which lets ReplayC leave
	/// its loop; in any other mode the call does nothing.
	/// </summary>
	public void CancelReplay()
	{
		if ( Game.Game_Mode == Game.Game_Modes.Waiting)
		{
			Game.Game_Mode = Game.Game_Modes.END;
			StopSpecialShoot = true;
		}
	}
	/// <summary>
	/// Casts a ray into every UI raycaster at the mouse position and reports whether anything was
	/// hit.
	/// </summary>
	bool IsPointerOverUIObject() {
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}
	/// <summary>
	/// Undoes the replay setup: restores MaxFov, the pause button, the match UI, players and ball,
	/// and tells both teams the replay is over.
	/// </summary>
	void ShowItems()
	{
		cameraMgr.MaxFov = lastMaxFov;
		if ( PauseButton != null )
		{
			PauseButton.SetBool("Selected",true);
		}
		UIController.Show (true);
		Replay.Show (false);
		foreach (Team t in Teams)
			foreach (BasePlayer p in t.Players)
				p.enabled = true;
		Ball.enabled = true;
		ActivatePlayers (true);
		foreach (Team t in Teams)
			t.AnounceReplayToTeam (false);
	}
	/// <summary>
	/// Resets time scale, stops play and sends both teams home, then fades to dark over 0.5
	/// seconds; OnScreenDarkAfterGoal continues the kick-off setup.
	/// </summary>
	public void PrepareToStart()
	{
		Time.timeScale = 1;
		PreparedForKickOff = false;
		GameOn = false;
		for ( int i=0;i < Teams.Length; i++ )
		{
			Teams[i].SetTacticAndGotoHome();
		}
		fademgr.DoFade( new FadeMgr.FadeData( 1, 0.5f, OnScreenDarkAfterGoal ) );
	}
	public void PauseAndUpdateAllAnimators(bool yes,float time)
	{
		rp.AnimatorPaused = yes;
		foreach( Team t in Teams )
		{
			t.PauseAndUpdateAllAnimators(yes,time);
		}
	}

	public void PauseAllAnimators(bool yes)
	{
		foreach( Team t in Teams )
		{
			t.PauseAllAnimators(yes);
		}
	}

	public void ResetAllTeamAnimations()
	{
		foreach( Team t in Teams )
		{
			t.ResetAnimators();
		}
	}

	/// <summary>
	/// Offline the kick-off is set up at once; online both peers first pass the network signal in
	/// WaitToPlayersForKickOff.
	/// </summary>
	public void OnScreenDarkAfterGoal( FadeMgr fmgr, FadeMgr.FadeData fadeData )
	{
		if ( netField != null )
		{
			UIController.Show(true);
			StartCoroutine( WaitToPlayersForKickOff() );
		}
		else
		{
			SetKickOff();
		}
	}

	IEnumerator WaitToPlayersForKickOff()
	{
		netField.ActiveNet (false);
		Ball.netBall.enabled=false;
		yield return netField.StartCoroutine( netField.WaitS1( NetworkField.SIGNAL.SIGNAL1 ) );

		SetKickOff ();

		yield return netField.StartCoroutine( netField.WaitS1( NetworkField.SIGNAL.SIGNAL2 ) );
	}
	/// <summary>
	/// Sets up the kick-off under the black screen: UI and clock are refreshed, animators reset,
	/// sides swapped if ChangeSide is set, and players moved to their tactic positions.
	/// PrepareKickOff(true) freezes ball and players, and RestoreFade fades back in 1 second later.
	/// </summary>
	void SetKickOff()
	{
		ShowInfo(true);
		IgnoreShowInterfaceInNextSuperShoot=false;
		UpdateUITime();
		PauseAllAnimators(false);
		ResetAllTeamAnimations();
		if ( ChangeSide )
		{
			OnChangeSide();
		}
		for( int i=0;i < Teams.Length; i++ )
		{
			Teams[i].TransportToTactic(null);
		}
		PrepareKickOff (true);
		cameraMgr.SetAtTarget();
		Invoke ("RestoreFade",1.0f);
	}
	/// <summary>
	/// Swaps support spots, field side and defended goal between the two teams, so each attacks the
	/// other end.
	/// </summary>
	void OnChangeSide()
	{
		List<SupportSpot> spots = Teams[0].SupportSpots;
		Teams[0].SupportSpots = Teams[1].SupportSpots;
		Teams[1].SupportSpots = spots;
		TeamTactics.TEAM_SIDE ts = Teams[0].TeamSide;
		Teams[0].TeamSide = Teams[1].TeamSide;
		Teams[1].TeamSide = ts;
		Goal g = Teams[0].MyGoal;
		Teams[0].MyGoal = Teams[1].MyGoal;
		Teams[1].MyGoal = g;
	}
	/// <summary>
	/// Players are switched back on here, but the ball only becomes free in OnRemoveFadeAfterGoal
	/// once the fade ends.
	/// </summary>
	void RestoreFade ()
	{		
		cameraMgr.KickOff();
		fademgr.DoFade( new FadeMgr.FadeData( 0, 0.5f, OnRemoveFadeAfterGoal ) );
		ActivatePlayers( true );
	}

	/// <summary>
	/// Zeroes the ball's velocity in both directions; enabling wakes the rigidbody, and disabling
	/// puts it to sleep.
	/// </summary>
	public void ActivateBall( bool yes )
	{
		Ball.enabled = yes;
		Ball.Collider.enabled = yes;
		Ball.Body.velocity = Vector3.zero;
		if ( yes )
		{
			Ball.Body.WakeUp();
		}
		else
		{
			Ball.Body.Sleep();
		}
	}
	/// <summary>
	/// Every player of both teams is switched on or off together with both colliders, velocity is
	/// cleared, and the rigidbody is woken or put to sleep.
	/// </summary>
	public void ActivatePlayers( bool yes )
	{
		for( int i=0; i < Teams.Length; i++ )
		{
			foreach( BasePlayer player in Teams[i].Players )
			{
				player.enabled = yes;
				player.SetTargetWhereYouLookAt();
				player.Body.velocity = Vector3.zero;
				player.Collider.enabled = yes;
				player.FeetsCollider.enabled = yes;
				if ( yes )
				{
					player.Body.WakeUp();
				}
				else
				{
					player.Body.Sleep();
				}
			}
		}
	}
    /// <summary>
    /// Places the ball at the center 0.2 units up and gives it to the kicking team's last listed
    /// player. That player stands 0.2 units along his own goal's forward axis and faces along the
    /// opponent goal's forward axis. With blockPhysics the ball is frozen without a collider and
    /// all players are turned off until the fade-in ends; without it, network sync starts at once
    /// when networked.
    /// </summary>
    public void PrepareKickOff ( bool blockPhysics = false )
    {
		Screen.sleepTimeout = Singletons.ScreenSleepTime;
		FinishPowerUps();
    	BasePlayer.LastSoundName = null;
        Team whoKick;
		whoKick = GetKickOffTeam();
		BasePlayer playerWhoKick = whoKick.Players[ whoKick.Players.Count - 1 ];
		playerWhoKick.isKicker = true;
		Ball.Reset();
        Ball.Body.velocity = Vector3.zero;
		Ball.transform.position = Vector3.up * 0.2f;
		if ( Ball.netBall != null )
		{
			Ball.netBall.CmdSendBallData();
		}
		if ( blockPhysics )
		{
			Ball.Collider.enabled = false;
			Ball.Body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX;
		}
		else
		{
			Ball.Collider.enabled = true;
		}
		
		// Placed relative to the world origin, which is also where the ball is put above.
		playerWhoKick.transform.position = Vector3.zero + playerWhoKick.MyTeam.MyGoal.transform.forward * 0.2f;
		if ( playerWhoKick.NetPlayer != null )
		{
			playerWhoKick.NetPlayer.Nettrans.SendData();
		}
		playerWhoKick.transform.forward = (playerWhoKick.MyTeam.OpponentTeam.MyGoal.transform.forward);
		playerWhoKick.PhysicGO.transform.forward=playerWhoKick.transform.forward;
		Ball.SetOwner(playerWhoKick);
		// Clearing scored here lets FieldOnGoal accept the next goal.
		scored = false;
		for( int i=0;i < Goals.Length;i++ )
		{
			Goals[i].KickOff();
		}
		SendTeamsSMS(new KickOffSMS(transform, null) );
		if ( blockPhysics )
		{
			ActivatePlayers(false);
		}
		else
		if ( netField != null )
		{
			netField.ActiveNet (true);
			Ball.netBall.enabled=true;
		}
    }

	/// <summary>
	/// Lines up one penalty. The shooter is player CurrentPenaltyPlayer of
	/// Teams[CurrentPenaltyTeam], and the keeper is the first player of the other team. Every
	/// penalty is taken at Goals[1], which becomes the keeper team's MyGoal. The camera is fixed 10
	/// units behind the penalty point and 6 up, looking at the goal center.
	/// </summary>
	public void PreparePenalty()
	{
		PenaltyResult.Show (true);
		ActivatePlayers(false);
		FinishPowerUps();
		if ( LastPenaltyGoalKeeper != null )
		{
			LastPenaltyGoalKeeper.transform.position = Vector3.zero;
			LastPenaltyGoalKeeper.Collider.enabled=false;
			LastPenaltyGoalKeeper.FeetsCollider.enabled=false;
			LastPenaltyGoalKeeper.Steering.DisactivateAll();
			LastPenaltyGoalKeeper.SetTargetWhereYouLookAt();
			if ( LastPenaltyGoalKeeper.NetPlayer != null )
			{
				LastPenaltyGoalKeeper.NetPlayer.Nettrans.SendData();
			}
		}
		if ( LastPenaltyShooter != null )
		{
			LastPenaltyShooter.transform.position = Vector3.zero;
			LastPenaltyShooter.Collider.enabled=false;
			LastPenaltyShooter.FeetsCollider.enabled=false;
			LastPenaltyShooter.Steering.DisactivateAll();
			LastPenaltyShooter.SetTargetWhereYouLookAt();
			if ( LastPenaltyShooter.NetPlayer != null )
			{
				LastPenaltyShooter.NetPlayer.Nettrans.SendData();
			}
		}
		Ball.Reset();
		Ball.Body.velocity = Vector3.zero;
		Ball.transform.position = penaltyPoint.transform.position + Vector3.up*0;
		if ( Ball.netBall != null )
		{
			Ball.netBall.CmdSendBallData();
		}
		Team t = Teams[CurrentPenaltyTeam];
		BasePlayer player = t.Players[CurrentPenaltyPlayer];
		player.enabled = true;
		player.Collider.enabled=true;
		player.Body.WakeUp();
		player.FeetsCollider.enabled=true;
		if ( player.IsGoalKeeper )
		{
			player.IsGoalKeeper=false;
		}
		// The shooter starts 0.2 units behind the penalty point, facing the same way as the point.
		player.transform.position = penaltyPoint.transform.position - penaltyPoint.forward * 0.2f;
		player.BasePlayerStateMachine.SetState( player.PenaltyState );
		player.transform.rotation = penaltyPoint.transform.rotation;
		player.PhysicGO.transform.rotation = penaltyPoint.transform.rotation;
		Ball.SetOwnerRpc( player );
		player.SetTargetWhereYouLookAt();

		int index = CurrentPenaltyTeam == 0 ? 1 : 0;
		Team t2 = Teams[index];
		BasePlayer player2 = t2.Players[0];
		player2.enabled = true;
		player2.Collider.enabled=true;
		player2.Body.WakeUp();
		// The keeper stands 0.8 units along the forward axis of Goals[1]'s center.
		player2.transform.position = Goals[1].Center.transform.position + Goals[1].Center.forward * 0.8f;
		player2.transform.rotation = Goals[1].Center.transform.rotation;
		player2.PhysicGO.transform.rotation = Goals[1].Center.transform.rotation;
		player2.MyTeam.MyGoal=Goals[1]; 
		player2.Animator.Play("RunGoalKeeper Without Ball");
		player2.Collider.enabled = true;
		player2.FeetsCollider.enabled = true;
		Goals[1].KickOff();
		IAPlayer iaPlayer = player2 as IAPlayer;
		IAGoalKeeper iagk = iaPlayer as IAGoalKeeper;
		iagk.Reset ();
		HumanGoalKeeper hgk = iagk as HumanGoalKeeper;
		if ( player.NetPlayer != null )
		{
			player.NetPlayer.Nettrans.SendData();
		}
		if ( player2.NetPlayer != null )
		{
			player2.NetPlayer.Nettrans.SendData();
		}
		if ( iagk )
		{
			iagk.cancelRotation=true;
		}
		// A user-controlled keeper gets penalty state and user input; an AI keeper has its player
		// state cleared and its AI set to gotoBallState.
		if ( iaPlayer.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER )
		{
			iaPlayer.BasePlayerStateMachine.SetState( iaPlayer.PenaltyState );
			iaPlayer.SetControl(HumanPlayer.CONTROL_TYPE.USER );
			iaPlayer.SetTargetWhereYouLookAt();
		}
		else
		{
			iaPlayer.BasePlayerStateMachine.SetState( null );
			iaPlayer.IA_ST_Machine.SetState( iaPlayer.gotoBallState );
			iaPlayer.SetTargetWhereYouLookAt();
		}
		player2.IsGoalKeeper = true;
		cameraMgr.DisableUpdate = true;
		cameraMgr.enabled = false;
		// Setting MinFov and MaxFov to the same value locks the view at 37 degrees; DisableUpdate
		// and disabling the camera manager keep it from moving the camera away.
		cameraMgr.MinFov = 37;
		cameraMgr.MaxFov = 37;
		cameraMgr.SetAtTarget();
		cameraMgr.transform.position = penaltyPoint.transform.position - penaltyPoint.forward * 10.0f + Vector3.up * 6.0f;
		cameraMgr.transform.rotation = Quaternion.LookRotation(Goals[1].Center.transform.position - cameraMgr.transform.position, Vector3.up);

		LastPenaltyShooter = player;
		LastPenaltyGoalKeeper = player2;

		if ( player.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER )
		{
			IAPlayer iaP = player as IAPlayer;
			iaP.SetControl(HumanPlayer.CONTROL_TYPE.USER );
			iaP.SetTargetWhereYouLookAt();
		}
		scored = false;
	}

	/// <summary>
	/// Turns off both goals and their sphere colliders, deactivates every AI-controlled team and,
	/// when one exists, disables this component, which also stops Update from running the state
	/// machine and clock.
	/// </summary>
	public void PlayAlone()
	{
		foreach( Goal g in Goals )
		{
			g.enabled = false;
			SphereCollider sph = g.GetComponent<SphereCollider>();
			if ( sph != null )
			{
				sph.enabled = false;
			}
		}
		foreach( Team t in Teams )
		{
			if( t.TeamControl == Team.TEAM_CONTROL.TC_IA )
			{
				t.gameObject.SetActive(false);
				this.enabled = false;
			}
		}
	}

	/// <summary>
	/// End of the post-goal fade-in: the ball gets its collider and gravity back, position freezing
	/// is lifted so only rotation stays locked, and network ball sync resumes when networked.
	/// </summary>
	public void OnRemoveFadeAfterGoal( FadeMgr fmgr, FadeMgr.FadeData fadeData )
	{
		PreparedForKickOff=true;
		Ball.Collider.enabled = true;
		Ball.Body.constraints = RigidbodyConstraints.FreezeRotation;
		Ball.Body.useGravity = true;
		firstPartState.firstTime = true;
		if ( netField != null )
		{
			netField.ActiveNet ( true );
			Ball.netBall.enabled=true;
			Ball.netBall.CmdSendBallData();
		}
	}

	/// <summary>
	/// Builds one grid of NumSpotsX by NumSpotsZ spots in each half, starting a gap away from the
	/// kick-off point. With a field 40 long and SpotScaleZ 0.8, the half length is 20, the grid
	/// depth is 16 and the gap is 2. Rows then lie between z 2 and 18, each 1.6 deep, and the first
	/// row is centered at 2.8. Across, the grid spans twice SpotScaleX times the half width,
	/// centered on the kick-off x.
	/// </summary>
	void CreateSpots()
	{
		Vector3 point = KickOffPoint.transform.position;
		float dimensionMaximalZ = FieldDimensions.y * 0.5f;
		float dimensionMaximalX = FieldDimensions.x * 0.5f;
		float dimensionZ = SpotScaleZ * dimensionMaximalZ;
		float dimensionX = SpotScaleX * dimensionMaximalX;

		float dist = (1.0f - SpotScaleZ) * dimensionMaximalZ * 0.5f;
		float distX = (1.0f - SpotScaleX) * dimensionMaximalX * 0.5f;

		Vector3 startLeft = Vector3.zero;
		Vector3 endLeft = Vector3.zero;
		startLeft.x = point.x - dimensionX;
		endLeft.x = point.x + dimensionX;
		endLeft.y = FieldTopLeft.position.y - YRegionOffet;
		startLeft.y = FieldTopLeft.position.y - YRegionOffet;

		for (int h=0;h<2;h++)
		{
			Spots[h] = new List<SupportSpot>();
			// h 0 builds toward +z and h 1 toward -z; that index is the list position each team's
			// spots come from.
			Vector3 acumDir = h==0?Vector3.forward:-Vector3.forward;
			startLeft.z = point.z + acumDir.z * dist;
			endLeft.z = startLeft.z + acumDir.z * dimensionZ;
			Vector2 vbase = Vector3.zero;
			vbase.x = Mathf.Abs(startLeft.x-endLeft.x);
			vbase.y = Mathf.Abs(startLeft.z-endLeft.z);			
			float spacingFactorXSpot = vbase.x / NumSpotsX;
			float spacingFactorYSpot = vbase.y / NumSpotsZ;
			float halfZSpot = spacingFactorYSpot * 0.5f;
			float halfXSpot = spacingFactorXSpot * 0.5f;
			GameObject gadre = new GameObject( "Spots" + (h==1?"_LEFT":"_RIGHT") );
			gadre.transform.parent = this.gameObject.transform;
			int index = 0;
			for ( float i = 0; i < NumSpotsZ; i++ )
			{
				float zfin = startLeft.z + acumDir.z * halfZSpot;
				zfin += acumDir.z * (i * spacingFactorYSpot);
				for( float j = 0; j < NumSpotsX; j++ )
				{
					float xfin = startLeft.x + halfXSpot;
					xfin += j * spacingFactorXSpot;
					Vector3 finalPos = Vector3.zero;
					finalPos.x = xfin;
					finalPos.z = zfin;
					// Spot height is the absolute YSpotOffset, not an offset from the field
					// surface.
					finalPos.y = YSpotOffset;
					GameObject go = GameObject.CreatePrimitive( PrimitiveType.Sphere );
					SupportSpot ss = go.AddComponent<SupportSpot>();
					// The collider is removed, so spots serve as position markers only.
					Destroy( go.GetComponent<Collider>() );
					float valI = (i+1)/NumSpotsZ;
					float valJ = (j+1)/NumSpotsX;
					go.GetComponent<Renderer>().material.color = h==1?Color.red:Color.blue;
					go.name = "Spot:" + index;
					go.transform.position = finalPos;
					go.transform.localScale = new Vector3 ( 0.5f, 0.5f, 0.5f );
					go.transform.parent = gadre.transform;
					++index;
					Spots[h].Add(ss);
				}
			}
		}
		// Spots are created visible, so these calls toggle them off; F2 and F3 in the editor
		// toggle them again.
		ShowSpots(TeamTactics.TEAM_SIDE.TS_LEFT);
		ShowSpots(TeamTactics.TEAM_SIDE.TS_RIGHT);
	}

	/// <summary>
	/// Flips the renderer of each spot on the given side and sets its Score to 1 on every call.
	/// </summary>
	void ShowSpots( TeamTactics.TEAM_SIDE side )
	{
		for( int i=0;i < Spots[(int) side].Count;i++ )
		{
			Renderer a = Spots[(int) side][i].GetComponent<Renderer>();
			a.enabled = !a.enabled;
			Spots[(int)side][i].Score = 1f;
		}
	}

	/// <summary>
	/// Splits the field into NumRegionX by NumRegionZ cells laid out row by row from FieldTopLeft
	/// toward -x and -z, so index = row * NumRegionX + column. With a 60 by 40 field and a 10 by 5
	/// grid, cells are 6 by 8, and region 0 is centered 3 and 4 units in from that corner.
	/// </summary>
	void CreateRegions()
	{
		float pitchX = FieldDimensions.x / NumRegionX;
		float pitchY = FieldDimensions.y / NumRegionZ;
		float halfZ = pitchY * 0.5f;
		float halfX = pitchX * 0.5f;
		GameObject gd = new GameObject( "Regions" );
		gd.transform.parent = this.gameObject.transform;
		int index = 0 ;
		for ( float i = 0; i < NumRegionZ; i++ )
		{
			float z = ( FieldTopLeft.position.z - halfZ );
			z -= i * pitchY;
			for( float j = 0; j < NumRegionX; j++)
			{
				float x = FieldTopLeft.position.x - halfX;
				x -= j * pitchX;
				Vector3 finalPos = Vector3.zero;
				finalPos.x = x;
				finalPos.z = z;
				finalPos.y = FieldTopLeft.position.y - YRegionOffet;
				GameObject go = GameObject.CreatePrimitive( PrimitiveType.Cube );
				float valI = (i+1)/NumRegionZ;
				float valJ = (j+1)/NumRegionX;
				go.GetComponent<Renderer>().material.color = 
					new Color( valI, valJ, 1f );
				go.name = "Region:" + index;
				go.transform.position = finalPos;
				go.transform.localScale = new Vector3 ( pitchX, 0.01f, pitchY );
				go.transform.parent = gd.transform;
				Destroy( go.GetComponent<Collider>() );
				++index;
				Regions.Add( go.transform );
			}
		}
		// Regions are created visible, so this call hides them until F1 in the editor toggles
		// them.
		ShowRegions ();
	}

	void ShowRegions()
	{
		for( int i=0;i < Regions.Count;i++ )
		{
			Renderer a = Regions[i].GetComponent<Renderer>();
			a.enabled = !a.enabled;
		}
	}

	/// <summary>
	/// Returns null for an index outside the region list instead of throwing.
	/// </summary>
	public Transform GetRegionTransform(int index)
	{
		if (index >= 0 && index < Regions.Count)
		{
			return Regions[index];
		}
		return null;
	}

	/// <summary>
	/// In the editor, function keys act as debug shortcuts: F1 to F3 toggle the region and spot
	/// markers, F4 and F5 score for either team, F6 and F7 give the user or the other side a goal
	/// and end the match, F8 jumps the clock to the next period limit, and F9 starts PlayAlone.
	/// </summary>
	void Update()
	{
		if (Application.isEditor)
		{
			if (Input.GetKeyDown(KeyCode.F1))
			{
				ShowRegions();
			}
			if (Input.GetKeyDown(KeyCode.F2))
			{
				ShowSpots( TeamTactics.TEAM_SIDE.TS_LEFT );
			}
			if (Input.GetKeyDown(KeyCode.F3))
			{
				ShowSpots( TeamTactics.TEAM_SIDE.TS_RIGHT );
			}
			if (Input.GetKeyDown(KeyCode.F4))
			{
				OnGoal(Teams[0].OpponentTeam.MyGoal);
			}
			if (Input.GetKeyDown(KeyCode.F5))
			{
				OnGoal(Teams[1].OpponentTeam.MyGoal);
			}
			if (Input.GetKeyDown(KeyCode.F6))
			{
				foreach( Team t in Teams)
				{
					if ( t.TeamControl == Team.TEAM_CONTROL.TC_USER )
					{
						t.teamStadistics.goals++;
						t.GoalsScored++;
					}
				}
				GameStateMachine.SetState(finishMatchState);
			}
			if (Input.GetKeyDown(KeyCode.F7))
			{
				foreach( Team t in Teams)
				{
					if ( t.TeamControl != Team.TEAM_CONTROL.TC_USER )
					{
						t.teamStadistics.goals++;
						t.GoalsScored++;
					}
				}
				GameStateMachine.SetState(finishMatchState);
			}
			if ( Input.GetKeyDown(KeyCode.F8))
			{
				// Jumps to the next of 45, 90, 105 and 120 minutes; UpdateTime then sees the limit
				// passed on a later frame and changes period.
				float a = GetMachTime();
				float minuts = a / 60.0f;
				if ( minuts < 45 )
				{
					SetMatchTime(45.0f);
				}
				else if ( minuts < 90 )
				{
					SetMatchTime(90.0f);
				}
				else if ( minuts < 105 )
				{
					SetMatchTime(105.0f);
				}
				else if ( minuts < 120 )
				{
					SetMatchTime(120.0f);
				}
			}
			if ( Input.GetKeyDown(KeyCode.F9))
			{
				PlayAlone();
			}
		}
		if (GameStateMachine.Enabled)
			GameStateMachine.Update();
		UpdateTime();
	}
	/// <summary>
	/// A CameraMgrSMS ends with beginMatchState being set; in ONLY_PENALTIES mode the pass button
	/// is disabled and penaltyState is entered first.
	/// </summary>
	public override void OnReceiveSMS(MessageBox mail,object sms)
	{
		if ( sms is  CameraMgrSMS )
		{
			if ( GameMode == GAME_MODE.ONLY_PENALTIES && !GameStateMachine.IsState( penaltyState ) )
			{
			    PassButton.interactable = false;
				GameStateMachine.SetState( penaltyState );
			}
			GameStateMachine.SetState( beginMatchState );	
		}
		base.OnReceiveSMS (mail, sms);
	}
	/// <summary>
	/// The order matters: the setup defaults are filled before mode and match length are read,
	/// FieldDimensions is computed before regions and spots are built, and every team is set up
	/// before either gets OnAllPlayersInstantiate.
	/// </summary>
	protected override void Start()
	{
		base.Start ();
		rp = FindObjectOfType<ReplayPlayer>();
		limits = FindObjectOfType<BallLimitsMgr>();
		FindObjectOfType<LoadingScreen>().OnFinish += Field_OnFinish;
		GameSetup gameSetup = FindObjectOfType<GameSetup> ();
		LoadDefaultParameters();
		GameMode = gameSetup.data.MatchInfo.gameMode;
		Singletons.LogEvent( "Game Mode",GameSetup.GameMode.ToString() , GameMode.ToString() );
		MatchTimeInMinuts = gameSetup.data.MatchInfo.GameTime;
		GameStateMachine = new StateMachine<Field>( this );
		GameStateMachine.onChangeState += GameStateMachine_onChangeState;
		Ball = FindObjectOfType<FieldBall>();
 		FieldDimensions.x = Mathf.Abs( FieldBottomRight.position.x - FieldTopLeft.position.x );
 		FieldDimensions.y = Mathf.Abs( FieldBottomRight.position.z - FieldTopLeft.position.z );
		CreateRegions();
		CreateSpots();
		if ( GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH )
		{
			Teams[0].TeamControl = Team.TEAM_CONTROL.TC_USER;
			Teams[1].TeamControl = Team.TEAM_CONTROL.TC_USER;
		}
		else
		{
			// With PlayAtHome the user controls Teams[0], otherwise Teams[1]; in multiplayer both
			// teams are user-controlled.
			Teams[0].TeamControl = gameSetup.data.MatchInfo.PlayAtHome?Team.TEAM_CONTROL.TC_USER:Team.TEAM_CONTROL.TC_IA;
			Teams[1].TeamControl = gameSetup.data.MatchInfo.PlayAtHome?Team.TEAM_CONTROL.TC_IA:Team.TEAM_CONTROL.TC_USER;
		}
		for( int i=0; i < 2; i++ ) 
		{
			// Team i defends Goals[i], gets the spots of the other half and takes the home team
			// data at index 0 and the visitor team data at index 1.
			Teams[i].SetupTeam( this, Goals[i], Spots[(1-i)], i==0?gameSetup.data.MatchInfo.HomeTeam:gameSetup.data.MatchInfo.VisitorTeam ) ;
		}
		for( int i=0;i < 2; i++ )
		{
			Teams[i].OnAllPlayersInstantiate();
		}
		for ( int i = 0; i < 2; i++ )
		{
			Goals[i].OnGoalScored += OnGoal;
		}
		// Measured along z only, matching the layout where the two goals sit at opposite ends of
		// the z axis.
		DistanceBetweenGoals = Mathf.Abs(Goals[0].transform.position.z - Goals[1].transform.position.z);
		fademgr.SetMaterialColor ( new Color (0f, 0f, 0f, 0f) );
		GameOn = false;
		if ( GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH )
		{		
			StartCoroutine ( WaitToPlayers () );
		}
		else
		{
			PrepareKickOff(false);
		}
	}
	/// <summary>
	/// Clears the last sound name on every change and, when networked, sends the new state's name
	/// to the other peer.
	/// </summary>
	void GameStateMachine_onChangeState(BaseState<Field> state)
	{
		BasePlayer.LastSoundName = null;

		if ( netField != null && state != null )
		{
			netField.CmdSetMatchState( state.ToString() );
		}
	}

	/// <summary>
	/// Does nothing while the game is already running; online the start goes through netField,
	/// offline RealStartGame runs at once.
	/// </summary>
	public void StartGame()
	{
		if ( !GameOn )
		{
			if ( netField != null )
			{
				netField.StartGame ();
			}
			else
			{
				RealStartGame ();
			}
		}
	}

    public void RealStartGame()
    {
    	cameraMgr.FovFactor=fovFactor;
        GameOn = true;
        SendTeamsSMS(new StartGameSms(transform, null) );
    }
    public void SendTeamsSMS(Message sms)
    {
	    foreach ( Team t in Teams )
	    {
		    t.Mail.SendSMS ( sms );
	    }
    }
	/// <summary>
	/// After a goal the conceding team kicks off. Otherwise Teams[1] kicks off in the second half
	/// and in the second period of extra time, and Teams[0] in the others; LastTeamWhoScored is
	/// cleared at each period change for this purpose.
	/// </summary>
	Team GetKickOffTeam()
	{
		if ( LastTeamWhoScored == null )
		{
			return ( GameStateMachine.IsState( secondPartState) || GameStateMachine.IsState(secondProrrogeState) )?Teams[1]:Teams[0];
		}
		return LastTeamWhoScored.OpponentTeam;
	}
	public void SetPartText(string text)
	{
		if ( Part != null)
		{
			Part.text = text;
		}
	}
	/// <summary>
	/// Formats game seconds as minutes:seconds with hours folded into minutes; 2730 seconds becomes
	/// 45:30 and 65 seconds becomes 01:05.
	/// </summary>
	public void UpdateUITime()
	{
		float a = GetMachTime ();
		TimeSpan ts = TimeSpan.FromSeconds ( a );
		DateTime date = new DateTime(ts.Ticks);
		int minutes = (date.Hour * 60 + date.Minute);
		int seconds = date.Second;
		string minutesText = minutes < 10 ? "0" + minutes.ToString () : minutes.ToString ();
		string secondsText = seconds < 10 ? "0" + seconds.ToString () : seconds.ToString ();
		time.text = minutesText + ":" + secondsText;
	}
	/// <summary>
	/// While the game runs, this advances the clock and ends periods at 45, 90, 105 and 120 game
	/// minutes. At each limit the clock is pulled back to exactly the limit and the next state is
	/// chosen from GameMode and the score.
	/// </summary>
	void UpdateTime()
	{
		if ( Application.isEditor )
		{
			if ( Input.GetKey(KeyCode.F1) )
			{
				// Holding F1 in the editor ends the match with 1 goal for each user team and 0 for
				// the rest.
				Teams[0].GoalsScored = Teams[0].TeamControl == Team.TEAM_CONTROL.TC_USER?1:0;
				Teams[1].GoalsScored = Teams[1].TeamControl == Team.TEAM_CONTROL.TC_USER?1:0;
				GameStateMachine.SetState(finishMatchState);
			}
			if (	Input.GetKeyUp( KeyCode.KeypadMinus )	 )
			{
				Time.timeScale *= 0.98f;
			}
			else if (	Input.GetKeyUp( KeyCode.KeypadPlus )	 )
			{
				Time.timeScale += 0.1f;
			}
		}
		if ( GameOn )
		{
			ElapsedTime += Time.deltaTime;
			float totalSeconds = GetMachTime ();

			UpdateUITime ();
			float minutes = totalSeconds / 60.0f;

			// Period changes wait while the ball trail is on; the clock keeps running and is
			// pulled back to the limit once the change happens.
			if ( Ball != null && Ball.TrailEnabled )
				return;
			if ( minutes > 45 &&  GameStateMachine.IsState( firstPartState ) )
			{
				LastTeamWhoScored=null;
				minutes = 45f;
				SetMatchTime(minutes);
				MatchSound.clip = FinishPartS;
				MatchSound.Play();
				GameStateMachine.SetState( secondPartState );
			}
			else if ( minutes > 90 && GameStateMachine.IsState( secondPartState ) )
			{
				minutes = 90f;
				SetMatchTime(minutes);
				LastTeamWhoScored=null;
				if ( GameMode == GAME_MODE.PRORROGUE_AND_PENALTIES )
				{
					if ( Teams[0].GoalsScored == Teams[1].GoalsScored )
					{
						GameStateMachine.SetState( firstProrrogeState );
						MatchSound.clip = FinishPartS;
						MatchSound.Play();
					}
					else
					{
						GameStateMachine.SetState( finishMatchState );
					}
				}
				else if ( GameMode == GAME_MODE.NO_PRORROGE_BUT_PENALTIES )
				{
                    if (Teams[0].GoalsScored == Teams[1].GoalsScored)
                    {
                        GameStateMachine.SetState(penaltyState);
                        MatchSound.clip = FinishPartS;
                        MatchSound.Play();
                    }
                    else
                    {
                        GameStateMachine.SetState(finishMatchState);
                    }
                }
				else if ( GameMode == GAME_MODE.NO_PRORROGUE_AND_NOT_PENALTIES )
				{

					GameStateMachine.SetState( finishMatchState );
				}
			}
			else if ( minutes > 105 && GameStateMachine.IsState( firstProrrogeState ) )
			{
				LastTeamWhoScored=null;
				minutes = 105;
				SetMatchTime(minutes);
				GameStateMachine.SetState( secondProrrogeState );
				MatchSound.clip = FinishPartS;
				MatchSound.Play();
			}
			else if ( minutes > 120 && GameStateMachine.IsState( secondProrrogeState ) )
			{
				LastTeamWhoScored=null;
				minutes = 120;
				SetMatchTime(minutes);
				if ( GameMode == GAME_MODE.PRORROGUE_AND_PENALTIES )
				{
					if ( Teams[0].GoalsScored == Teams[1].GoalsScored )
					{
						GameStateMachine.SetState( penaltyState );
						MatchSound.clip = FinishPartS;
						MatchSound.Play();
					}
					else
					{
						GameStateMachine.SetState( finishMatchState );
					}
				}
				else
				{
					GameStateMachine.SetState( finishMatchState );	
				}
			}
		}
	}
	/// <summary>
	/// Converts real seconds to game seconds as ElapsedTime * 90 / MatchTimeInMinuts. With a
	/// 5-minute match, 150 real seconds give 2700 game seconds, which is 45 minutes.
	/// </summary>
	float GetMachTime()
	{
		float minuts = ElapsedTime / 60.0f;
		return (minuts * 90.0f) / MatchTimeInMinuts * 60f;
	}
	/// <summary>
	/// Inverse of GetMachTime: 45 game minutes in a 5-minute match sets ElapsedTime to 45 * (5 /
	/// 90) * 60 = 150 seconds.
	/// </summary>
	void SetMatchTime ( float inMinuts )
	{
		ElapsedTime = inMinuts * (MatchTimeInMinuts/90.0f) * 60.0f;
	}

	/// <summary>
	/// A null clip is skipped.
	/// </summary>
	public void PlaySoundAtPosition( AudioClip clip, Vector3 position)
	{
		if ( clip != null )
		{
			AudioSource.PlayClipAtPoint ( clip, position);
		}
	}

	/// <summary>
	/// Hides the effects UI once bullet time ends, after the base handling.
	/// </summary>
	protected override void OnFinishBulletTime ()
	{
		base.OnFinishBulletTime ();
		UIFXController.Show(false);
	}
}
