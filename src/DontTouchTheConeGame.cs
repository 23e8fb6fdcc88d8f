using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Avoid the cone game.
/// This is a training game, the user and the IA will control the same player, the goal of the game
/// is to avoid to touch all cones and reach the goal, in a set number of tries.
/// That game is sequential, the training game do not allow the user controll the player and all the prevously tasks when the user 
/// reach the result for you.
/// That game have two special effects, the IA use the same logic of humanplayer but when the game is over it turns the logic of 
/// user to the IA, to allow to show the goal to the user.
/// </summary>
public class DontTouchTheConeGame : BaseTrainingGame
{
	public ParticleSystem ps;

	public GameObject ConesPrefab;

	protected GameObject currentLevel;

	public List<ColliderCallbacks> Cones;// game mechanic, we setup it on the editor for every level
	public TriggerCallbacks Goal;// game mechanic, we setup it on the editor for every level
	private bool gameOver=false;							// is game over
	public int numtries=3;									// number of try
	public Shadow shadow;

	/// <summary>
	/// Use this for initialization
	/// </summary>
	protected override void Start()
	{
		base.Start();
		ResetGame();
		player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
	}

	// finishes the level successfully when the player enters in the goal
	private void OnEnterInGoal(TriggerCallbacks mono, Collider other)
	{
		// Goal entry counts only for the player and only once per level; a cone hit sets gameOver
		// first, so a later goal entry is ignored.
		if (other.gameObject.tag == "Player" && !Finished && !gameOver)
		{
			if (ps!=null)
			{
				// Turning looping off lets the running bursts finish on their own instead of being
				// stopped at once.
				ParticleSystem[] particles=ps.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem particle in particles)
				{
					var main=particle.main;
					main.loop=false;
				}
			}

			StartCoroutine(ScaleShadow());
			// Unsubscribing stops a second trigger entry from finishing the level twice.
			mono.OnEnterEvt -= OnEnterInGoal;
			UIController.Show(false);
			Finished = true;
			OnFinishGame(true,localization.GetLocalizatedKey("AcomplishLevel")); // we show till the animation is over
		}
	}

	IEnumerator ScaleShadow ()
	{
		float time = 0f;
		// The loop ends only when Lerp clamps at time >= 1, giving exactly zero; at three units
		// per second this takes about a third of a second.
		while (shadow.transform.localScale.x != 0f) {
			shadow.transform.localScale = Vector3.Lerp (Vector3.one, Vector3.zero, time);
			time += Time.deltaTime * 3f;
			yield return new WaitForEndOfFrame ();
		}
	}

	#region FAIL CONTROL


	/// <summary>
	/// Updates the instructions after a failed try.
	/// </summary>
	/// <param name="mgr">Mgr.</param>
	/// <param name="screen">Screen.</param>
	private  void OnFail(ScreenManager mgr, UIScreen screen)
	{
		if (screen is Instructions)
		{			
			// This counts down the try that just failed; OnGameOver takes the last try itself, so
			// here the value stays at one or more.
			numtries--;
			string instruction=string.Empty;
			// With no tries left the instruction text stays empty and no restart is hooked up.
			if (numtries==0) // use the last try
			{							
			}
			else					
			{
				instruction=localization.GetLocalizatedKey("FailWithTries");
				Dictionary<string,string> vars=new Dictionary<string, string>();
				vars.Add ("[[tries]]",numtries.ToString());
				instruction=instruction.ReplaceVarsWithDict(vars);

				// The level is only rebuilt after the player dismisses the instructions screen.
				screen.OnHidden+=Screen_OnHidden;
			}	
			(screen as Instructions).SetInstructions(instruction);
			// This is a one-shot handler: OnGameOver subscribes it again for every failure.
			mgr.OnLoadScreen -=  OnFail;
		}
	}
	
	/// <summary>
	/// Starts the game when the UI is hidden
	/// </summary>
	/// <param name="screen">Screen.</param>
	private void Screen_OnHidden(UIScreen screen)
	{
		screen.OnHidden-=Screen_OnHidden;
		// The callbacks can arrive after this object is destroyed, and Unity's overloaded null
		// check catches that.
		if (this!= null)
		{
			FadeMgr.FadeData fadeData=new FadeMgr.FadeData(1,1,OnFadeIsBlack);
			fademgr.DoFade(fadeData);
		}
	}

	public void OnFadeIsBlack(FadeMgr fmgr, FadeMgr.FadeData fadeData)
	{
		if (this!=null)
		{
			// This holds the black screen for half a second before fading back in, so the level
			// rebuild stays hidden.
			Invoke("AfterFade",0.5f);
		}
	}

	private void AfterFade()
	{
		if (this!=null)
		{
			FadeMgr.FadeData fadeData=new FadeMgr.FadeData(0,1,OnFadeIsTransparent);
			fademgr.DoFade(fadeData);	
			// The rebuild starts in the same call as the fade to transparent, so it runs while the
			// screen is still black.
			ResetGame();
		}
	}
	
	/// <summary>
	/// Finish the game in fail action.
	/// </summary>
	/// <param name="screen">Screen.</param>
	private void FinishGame(UIScreen screen)
	{
		screen.OnHidden-=Screen_OnHidden;
		if (this!=null)
		{
			Finished = true;
			OnFinishGame(false,localization.GetLocalizatedKey("NotMoreTries")); // we show till the animation is over
		}
	}
	#endregion

	public void OnFadeIsTransparent(FadeMgr fmgr, FadeMgr.FadeData fadeData)
	{
		UIController.Show(true);
		player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
	}


	/// <summary>
	/// Resets the game.
	/// </summary>
	protected override void ResetGame()
	{
		// Only later resets give control back to the user; on the first launch Start puts the AI
		// in control.
		bool isFirstLauchLevel = currentLevel == null;
		if (currentLevel != null)//unregister the callbacks of the prevously objects
		{			
			// Handlers come off the old cones before the level is destroyed, so no stale
			// subscriptions pile up.
			foreach (ColliderCallbacks c in Cones)
				c.OnCollisionEnterEvt -= OnCollideWithCone;//unregister callback	
			
			// DestroyImmediate rather than Destroy: the child search below would otherwise still
			// find the old level's cones and goal this frame.
			DestroyImmediate (currentLevel);
		}

		
		//setup the new level
		currentLevel=Instantiate(ConesPrefab);
		currentLevel.transform.parent=transform;
		currentLevel.transform.position=Vector3.zero;
		currentLevel.transform.rotation=Quaternion.identity;
		currentLevel.transform.localScale=Vector3.one;

		
		
		
		// This searches every child of this object, so it finds only the new level's cones and
		// goal once the old level is gone.
		Cones=new List<ColliderCallbacks>(GetComponentsInChildren<ColliderCallbacks>());
		Goal = GetComponentInChildren<TriggerCallbacks>();
		
		
		foreach (ColliderCallbacks c in Cones)
			c.OnCollisionEnterEvt += OnCollideWithCone;//register event
					
		Goal.OnEnterEvt += OnEnterInGoal;
		
		
		player.transform.rotation = Quaternion.Euler (0f, 180f, 0f);
		player.transform.position = Vector3.zero;
		player.Body.velocity = Vector3.zero;
		player.SetTargetWhereYouLookAt ();
		player.ResetAnimation ();
		
		// A ball-radius lift keeps the ball resting on the ground at the player's feet.
		Ball.transform.position = player.transform.position + Vector3.up * Ball.radius;
		Ball.SetOwner (player);

		gameOver = false;

        if (!isFirstLauchLevel)
            player.SetControl(HumanPlayer.CONTROL_TYPE.USER); 
		
		cameraMgr.SetAtTarget ();
		
		
		base.ResetGame();
	}
	
	/// <summary>
	/// Raises the collide with cone event.
	/// </summary>
	/// <param name="mono">Mono.</param>
	/// <param name="other">Other.</param>
	private void OnCollideWithCone(ColliderCallbacks mono, Collision other)
	{
		// A hit from the ball knocks a cone over just as a hit from the player does.
		if (other.gameObject.tag == "Player" || other.gameObject.layer == LayerMask.NameToLayer("Ball"))
		{
			PlayFailSound();
			
			Rigidbody rb = mono.gameObject.GetComponent<Rigidbody> ();
			if(rb != null)
			{
				rb.AddTorque (new Vector3(5000f, 0f, 5000f));
				// The cone is pushed along the flat line from the hitter to the cone, ten times
				// that distance as impulse.
				Vector3 direction = mono.transform.position - other.transform.position;
				direction.y = 0f;
				direction *= 10f;
				rb.AddForce (direction, ForceMode.Impulse);
			}
			// Only the first hit starts a failure; later knocks only play sound and physics.
			if(!gameOver && !Finished)
			{
				UIController.Show(false);
				Invoke ("OnGameOver", 1f);
				gameOver = true;
			}
		}
	}
	
	public override void OnStartGame()
	{		
		player.SetControl(HumanPlayer.CONTROL_TYPE.USER);		
		base.OnStartGame();
	}


	private void OnGameOver()
	{
		// The last try ends the game at once, with no instructions screen.
		if (numtries == 1) // use the last try
		{			
			numtries--;
			Finished = true;
			OnFinishGame (false, localization.GetLocalizatedKey ("NotMoreTries")); // we show till the animation is over
		}
		else
		{
			mgr.LoadScreen ("Instructions");
			// The handler is added after LoadScreen, so it catches the loading event only if that
			// event fires later.
			mgr.OnLoadScreen += OnFail;	
		}
		player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
		
	}
}
