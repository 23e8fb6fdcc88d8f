/*
 * Runs a skeet-style drill: the user kicks the ball at cones spawned from a level prefab, and a
 * cone counts once it touches the floor. Update waits until the shot ball and every cone have
 * stopped, then wins if all cones are down or otherwise spends the turn. A failed turn either ends
 * the game or shows an instructions message; hiding that message fades to black, resets player and
 * ball, and fades back before giving the user control.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkeetShooting : BaseTrainingGame
{

	public GameObject LevelPrefab;
	protected GameObject currentLevel;
	public int numtries = 3;
	public int InitialTries = 4;



	public List< ColliderCallbacks > Cones;

	public List<Rigidbody> allBodies = new List<Rigidbody>();



	private int numImpactedCones;
	private int numImpactedConesInThisTurn;

	private bool gameOver;
	private bool YetStopped;
	private bool shooted;

	private bool nextReset = true;

	protected override void Awake()
	{

		// InitialTries always starts equal to the configured numtries, so the star mapping
		// measures tries spent in this session.
		InitialTries = numtries;
		
		base.Awake ();
	}

	protected override void Start ()
	{
		base.Start ();

		player.SetControl( HumanPlayer.CONTROL_TYPE.IA );

		ResetGame();

	}

	public override bool PlayStarsSounds()
	{

		return false;
	}

	public override int EvaluateStars()
	{
		// timeInTrainning becomes the number of tries spent, capped at 4; with 3 initial tries and
		// 2 left it is 1.
		if (numtries == InitialTries)
			timeInTrainning = 0;
		else if (numtries == InitialTries - 1)
			timeInTrainning = 1;
		else if (numtries == InitialTries - 2)
			timeInTrainning = 2;
		else if (numtries == InitialTries - 3)
			timeInTrainning = 3;
		else
			timeInTrainning = 4;

		return base.EvaluateStars ();
	}

	void OnWinGame()
	{
		Finished = true;

		if (numtries == InitialTries)
			timeInTrainning = 0;
		else if (numtries == InitialTries - 1)
			timeInTrainning = 1;
		else if (numtries == InitialTries - 2)
			timeInTrainning = 2;
		else if (numtries == InitialTries - 3)
			timeInTrainning = 3;
		else
			timeInTrainning = 4;

		OnFinishGame( true, localization.GetLocalizatedKey("AcomplishLevel") );
	}

	void OnFail( ScreenManager mgr, UIScreen screen )
	{
		if( screen is Instructions )
		{

			// nextReset stays true only when no cone fell this turn, so a turn that knocks over at
			// least one cone costs no try.
			if (nextReset)
				numtries--;

			string ins = string.Empty;
			// With no tries left the message stays empty and no hide handler is attached, so no
			// reset follows.
			if (numtries == 0)
			{
			}
			else
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				if (nextReset)
				{
					ins = localization.GetLocalizatedKey("FailWithTries");
					dict.Add("[[tries]]", numtries.ToString() );
				}
				else
				{
					ins = localization.GetLocalizatedKey("Skeet Shooting OK");
					dict.Add("[[cones1]]", numImpactedConesInThisTurn.ToString() );
					dict.Add("[[cones2]]", (Cones.Count - numImpactedCones).ToString() );
				}
				
				ins =  ins.ReplaceVarsWithDict( dict );
				screen.OnHidden += Screen_OnHidden;
			}

			( screen as Instructions ).SetInstructions( ins );
			mgr.OnLoadScreen -= OnFail;


		}

	}



	
	// Update is called once per frame
	public override void Update ()
	{

		// Matches a ball in flight after the user's shot as well as a ball still held by the
		// player; only the first case switches to AI control and marks the shot.
		if ( ( Ball.Owner == null && Ball.LastOwner == player ) 
			   ||
		     (Ball.LastOwner == Ball.Owner && Ball.Owner == player ) )
		{  
			if( Ball.Owner == null )
			{
				player.SetControl( HumanPlayer.CONTROL_TYPE.IA );
				shooted = true;
			}

			// YetStopped makes the win or game-over decision run once per turn; ResetGame clears
			// it.
			if( shooted && AllIsStopped() && !YetStopped )
			{
				UIController.Show( false );

				YetStopped = true;
				if (numImpactedCones == Cones.Count)
					OnWinGame();
				else
					OnGameOver();
			}
		}

	}

	void Screen_OnHidden (UIScreen screen)
	{
		screen.OnHidden -= Screen_OnHidden;

		if (this != null)
		{
			FadeMgr.FadeData f = new FadeMgr.FadeData(1, 1, OnFadeIsBlack);
			fademgr.DoFade(f);
		}
	}

	public void OnFadeIsBlack( FadeMgr fmgr, FadeMgr.FadeData fadeData )
	{

		// Holds the black screen for half a second before AfterFade fades back and resets the turn
		// behind it.
		Invoke( "AfterFade", 0.5f );
		
	}

	void AfterFade()
	{
		FadeMgr.FadeData f = new FadeMgr.FadeData(0, 1, OnFadeIsTransparent);
		fademgr.DoFade(f);

		ResetGame();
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

	public void OnFadeIsTransparent( FadeMgr fmgr, FadeMgr.FadeData fadeData )
	{
		player.SetControl( HumanPlayer.CONTROL_TYPE.USER );

		if( !InputMgr.hasGamePad )
			UIController.Show( true );

		InputMgr.SetupGamePads();
	}

	protected override void OnDestroy ()
	{
		if (Ball != null)
		{
			ColliderCallbacks call = Ball.GetComponentInChildren< ColliderCallbacks > ();

			if (call != null)
				call.OnCollisionEnterEvt -= Callbacks_OnCollisionEnterEvt;
		}
		base.OnDestroy ();
	}

	protected override void ResetGame ()
	{
		shooted = false;
		YetStopped = false;

		ColliderCallbacks col = Ball.GetComponentInChildren<ColliderCallbacks> ();
		col.OnCollisionEnterEvt += Callbacks_OnCollisionEnterEvt;

		// The level and cone list are built only on the first reset, so later turns keep fallen
		// cones and the running cone count.
		bool LevelInit = currentLevel == null;
		numImpactedConesInThisTurn = 0;
		if ( currentLevel == null )
		{
			numImpactedCones = 0;
			if ( currentLevel != null )
			{

				foreach( ColliderCallbacks cone in Cones )
				{
					cone.OnCollisionEnterEvt -= OnCollideWithCone;
				}

				DestroyImmediate( currentLevel );
			}

		
			currentLevel = Instantiate( LevelPrefab );
			currentLevel.transform.parent = transform;
			currentLevel.transform.position = Vector3.zero;
			currentLevel.transform.rotation = Quaternion.identity;
			currentLevel.transform.localScale = Vector3.one;

			Cones = new List<ColliderCallbacks>();
			// Cones are picked by object name among all collider callbacks under this game,
			// including the level just added.
			ColliderCallbacks[] Colliders = GetComponentsInChildren<ColliderCallbacks>();
			foreach (var item in Colliders) 
			{
				if( item.name.Contains("Cone") )
					Cones.Add( item );
			}

			foreach( ColliderCallbacks cone in Cones )
			{
				cone.OnCollisionEnterEvt += OnCollideWithCone;
			}

			// allBodies holds the ball and every cone body; AllIsStopped checks them to decide
			// when a shot is over.
			allBodies.Clear ();

			allBodies.Add (Ball.Body);
		
			foreach (var item in Cones) 
			{
				allBodies.Add(item.GetComponentInChildren< Rigidbody >() );
			}
		}

		player.transform.rotation = Quaternion.Euler(0, 180.0f, 0);
		Ball.transform.position = player.transform.position + Vector3.up * Ball.radius;
		Ball.SetOwner( player );
		player.transform.position = Vector3.zero;
		player.SetTargetWhereYouLookAt();
		player.ResetAnimation();

		gameOver = false;

		cameraMgr.SetAtTarget();
		nextReset = true;
		base.ResetGame ();
	}

	void Callbacks_OnCollisionEnterEvt (ColliderCallbacks mono, Collision other)
	{
		if( other.gameObject.tag == "FieldFloor" )
		{
			mono.OnCollisionEnterEvt -= Callbacks_OnCollisionEnterEvt;
		}
	}

	void OnCollideWithCone(ColliderCallbacks mono, Collision other)
	{
		if( other.gameObject.tag == "Ball" )
		{
			PlayOkSound();
			Rigidbody body = mono.gameObject.GetComponent< Rigidbody >();
			if( body != null )
			{
				// Knocks a hit cone over with a fixed torque plus a horizontal impulse pointing
				// away from the ball.
				body.AddTorque( new Vector3( 5000, 0, 5000 ) );
				Vector3 newDir = mono.transform.position - other.transform.position;
				newDir.y = 0;
				body.AddForce( newDir, ForceMode.Impulse );
			}
		}

		if( other.gameObject.tag == "FieldFloor" )
		{
			// Touching the floor counts a cone once, because its handler is removed right after.
			nextReset = false;
			mono.OnCollisionEnterEvt -= OnCollideWithCone;
			numImpactedCones ++;
			numImpactedConesInThisTurn++;

		}
	}

	bool AllIsStopped()
	{

		foreach (Rigidbody body in allBodies) 
		{
			if( body != null  )
			{
				// A squared speed of 0.01 is a speed of 0.1; destroyed bodies are skipped.
				if( body.velocity.sqrMagnitude > 0.01f )
					return false;
			}
		}

		return true;
	}

	public override void OnStartGame()
	{
		player.SetControl( HumanPlayer.CONTROL_TYPE.IA );

		if( InputMgr.hasGamePad )
			UIController.Show( false );
		base.OnStartGame ();
	}

	void OnGameOver()
	{
		UIController.Show(false);

		// On the last try the count drops to zero and the game ends without the instructions
		// screen.
		if (numtries == 1)
		{
			numtries--;
			Finished = false; 
			OnFinishGame( false, localization.GetLocalizatedKey("NotMoreTries") );
		}
		else
		{
			if (numImpactedConesInThisTurn == 0 )
				PlayFailSound();

			mgr.LoadScreen( "Instructions" );
			// OnFail runs on a later screen load, acts only on the Instructions screen and then
			// unsubscribes itself.
			mgr.OnLoadScreen += OnFail;
		}

		player.SetControl( HumanPlayer.CONTROL_TYPE.IA );
	}

}
