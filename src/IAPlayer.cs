/*
 * Drives a computer-controlled player on top of HumanPlayer through a per-player state machine
 * that starts disabled, is switched on when the user loses control of this player and off when the
 * user takes it. The Setup methods each turn one value into tuning fields for passing, shooting,
 * chasing and speed. Update and FixedUpdate tick the machine only while the player is not frozen,
 * and stagger that work: an IAIndexForUpdate of -1 or 0 ticks every frame, any other value only
 * when it equals the field's current index. Pass choice scans PlayersPerDistanceToBall with this
 * player's own colliders disabled during the ray checks.
 */
using UnityEngine;


public class IAPlayer : HumanPlayer
{
	private TextMesh mesh;

	public int IAIndexForUpdate;

	[HideInInspector]
	public StateMachine<IAPlayer> IA_ST_Machine;
	
	private int conta;

	/// <summary>
	/// Time ahead handed to WhereIWillStay when predicting where a receiver will be.
	/// </summary>
	public float PassPrediction = 1.0f;
	public float PassCheckRadius = 6f;
	/// <summary>
	/// Squared distance, so 50 means about 7.07 units; closer aim points get no pass unless a
	/// goalkeeper is in its area.
	/// </summary>
	public float PassDistanceSQRTo = 50f;

	public float MinYForce = 2;
	public float MaxYForce = 5;
	public float ShootingForce = 15;
	public float AngleToShoot = 15;
	public float MinDistToShootToGoal = 1f;
	public float MaxDistToShootToGoal = 10f;

	/// <summary>
	/// Field initializers run per object, so each IAPlayer owns its own state instances.
	/// </summary>
	public BaseState<IAPlayer> gotoBallState = new GotoBallState(); 
	public BaseState<IAPlayer> gotoHomeState = new GotoHomeState();
	public BaseState<IAPlayer> waitState = new WaitState();
	public BaseState<IAPlayer> supportingPlayerState = new SupportingPlayerState ();
	public BaseState<IAPlayer> DribblingState = new DribblingState();
	public BaseState<IAPlayer> GKInterceptTheBallState = new GK_InterceptTheBallState();
	public BaseState<IAPlayer> GKPutBallInPlay = new GK_PutBallInPlayState();
	public BaseState<IAPlayer> GKTendGoalState = new GK_TendGoalState();
	public BaseState<IAPlayer> ControlKinesisState = new ControlKinesisBallState();

	[HideInInspector]
	public string IA_ST_MachineCS = "";

	


	public float GetFinalShootingForce()
	{
		// Reduces to ShootingForce - 2 * Performance; for example, 20 and 0.5 give 19.
		return ShootingForce - (1.0f - (1.0f-Performance)) * 2.0f;
	}


	public void SetupControl(float value)
	{
		Control = value;

		// Goalkeepers keep their collider sizes, and only Control changes for them.
		if(Category != PlayerDataJSON.CATEGORY.GOALKEEPER)
		{
			
			SphereCollider[] colliders = GetComponentsInChildren<SphereCollider>();
			
			foreach(SphereCollider col in colliders)
				if(col.tag != "Ball")
				{
					// The radius jumps at 0.2: a value of 0.1 gives 0.05, 0.2 gives 0.29 and 0.5
					// gives 0.35.
					if(value < 0.2f)
						col.radius = 0.03f + value * 0.2f;
					else
						col.radius = 0.25f + value * 0.2f;
				}
		}
	}

	public void SetupPerformance(float value)
	{
		Performance = value;
	}


	public void SetupPassPrecision(float value)
	{


		AngleToPass = 5 - value * 2;
		EnemyDistanceInPassPosition = 5 + value * 5;
		RadiusRayToPass = (2.5f - value);

		// For values up to 1 the raw radius is at least 1.5 and is capped, so it only shrinks once
		// the value passes 1; a value of 2 gives 0.5.
		RadiusRayToPass = Mathf.Clamp(RadiusRayToPass, 0, 1.5f); // with 2.5 is very tricky to pass player.

		PassPrediction = value * 1;
		PassCheckRadius = 6 + value * 5;
		PassDistanceSQRTo = 50 + value*5;


	}
	
	public void SetupShootPrecision(float value)
	{


		// For example, a value of 0.5 gives a ray radius of 0.825, MaxYForce 7.75 and MinYForce
		// 2.5.
		RadiusRayToShoot = 0.5f + (value * 0.65f);


		MaxYForce = 8.75f - value * 2;
		MinYForce = 1 + value * 3;




	}
	
	public void SetupShootPotency(float value)
	{

		ShootingForce = 19 + value * 5; // conservative.
	}
	
	public void SetupFury(float value)
	{



		float valueToUse = value * 5;

		// A value of 0.4 gives 8 for both the squared attack distance and the attack force.
		DistanceSQRToAttackToEnemies = 6 + valueToUse;
		ForceToAttackToEnemies = DistanceSQRToAttackToEnemies;

		PredictionToAttackToEnemies = value; 
		
		
		
		
	}

	public void SetupVelocity(float value)
	{


		// velocidade entre um minimo possivel e um maximo possivel
		MaxSpeedWithBall = 8 + 2  * value;
		// A value of 1 gives 10 with the ball and 10.5 without, and MaxForce takes the latter.
		MaxSpeedWithoutBall = MaxSpeedWithBall + 0.5f;
		MaxForce = MaxSpeedWithoutBall;
		




	}



	public override void Awake()
	{
		mesh = GetComponentInChildren<TextMesh>();

		// Built before base.Awake runs; only ActivateIA(true) enables it.
		IA_ST_Machine = new StateMachine<IAPlayer>(this);
		IA_ST_Machine.Enabled = false;

		base.Awake();

		IsIA = true;

		
	}

	
	
	public override void Start ()
	{
		base.Start();
	}

	public void ActivateIA(bool yes)
	{
		if(yes)
			OnActivateIA();
		else
			OnDisactivateIA();
	}

	protected void OnActivateIA()
	{
		IA_ST_Machine.Enabled = true;
		// Every activation restarts from gotoHomeState, whatever state was current before.
		IA_ST_Machine.SetState(gotoHomeState);
	}
	
	public bool IsControlledByPlayer()
	{
		// Also true right after Awake, before any activation.
		return ! IA_ST_Machine.Enabled;
	}

	protected void OnDisactivateIA()
	{
		IA_ST_Machine.Enabled = false;
	}

	

	public override void Update() 
	{
		// Networked copies skip the AI and run only the base update.
		if(isANetNPJ)
		{
			base.Update();
			return;
		}

		if(IA_ST_Machine.Enabled == true) 
		{
			// The AI ticks only while the base player machine holds no state, or while in
			// ControlKinesisState.
			if(BasePlayerStateMachine.IsState(null) || IA_ST_Machine.IsState(ControlKinesisState))
			{
				if(IsFrozen == false)
				{
					// ControlKinesisState also bypasses the staggering index and ticks every
					// frame.
					if(IAIndexForUpdate == -1 || IAIndexForUpdate == 0 || 
					   IA_ST_Machine.IsState(ControlKinesisState))
						IA_ST_Machine.Update();
					else if(MyTeam != null && MyTeam.Field != null)
					{
						if(IAIndexForUpdate == MyTeam.Field.IAIndexForUpdate)
							IA_ST_Machine.Update();
					}

				}
					
			}
		}

		

		// Runs on every non-networked frame, whether or not the AI ticked.
		base.Update();
	}

	public override void FixedUpdate()
	{




		// This early return also skips base.FixedUpdate.
		if(Ball == null && GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
			return;

		if(IsFrozen == false)
		{
			// Unlike Update, this path neither tests Enabled nor exempts ControlKinesisState.
			if(IAIndexForUpdate == -1 || IAIndexForUpdate == 0)
			{
				
				IA_ST_Machine.FixedUpdate();
			}
			else if(MyTeam != null && MyTeam.Field != null)
			{		
				if(IAIndexForUpdate == MyTeam.Field.IAIndexForUpdate)
				{
					
					IA_ST_Machine.FixedUpdate();
				}
			}
	
		}


		base.FixedUpdate();

	}

	protected override void OnUserLostControl()
	{
		// Base handling runs first, then the AI takes over.
		base.OnUserLostControl();

		ActivateIA(true);

	}

	protected override void OnUserTakeControl()
	{
		base.OnUserTakeControl();

		ActivateIA(false);

	}

	public void RandomPass()
	{
		bool hasDirection = false;
		
		BasePlayer player = null;
		// Starting from a random teammate, each one other than this player is tried once for a
		// clear pass line; if none has one, no pass is made.
		int count = MyTeam.PlayersPerDistanceToBall.Count;
		// Random.Range with ints excludes the upper bound, so start is always a valid index; an
		// empty list keeps start at 0.
		int start = count > 0 ? Random.Range(0, count) : 0;
		for(int n = 0; n < count && hasDirection == false; n++)
		{
			player = MyTeam.PlayersPerDistanceToBall[(start + n) % count];
			hasDirection = player != this && MyTeam.CanPass(transform.position, player.transform.position,3f,4f, false);
		}
		// After a failed loop, player still holds the last teammate tried.
		if(hasDirection == false)
			player = null;
		
		if(player != null)
		{
			// Networked players send the pass as a command keyed by the target's netId; both paths
			// aim at the teammate's current position with an even chance of LOW or HIGH.
			if(IsNetPlayer())
				NetPlayer.CmdPassTo(player.NetWorkIdentity.netId, player.transform.position, Random.Range(0f,1f) < .5f ? PassToTarget.PASS_TYPE.LOW : PassToTarget.PASS_TYPE.HIGH, false);
			else
			   PassTo(player, player.transform.position, Random.Range(0f,1f) < .5f ? PassToTarget.PASS_TYPE.LOW : PassToTarget.PASS_TYPE.HIGH, false);
		}
	
			
	}

	
	/// <summary>
	/// Returns true only when a pass was issued.
	/// </summary>
	public bool PassToBestPlayer(bool needSomeOne)
	{



		if(CanPass() && IA_ST_Machine.Enabled)
		{
			BasePowerUp ActivePowerUp = MyTeam.PowerUpMgr != null ? MyTeam.PowerUpMgr.ActivePowerUp : null;
			// True only when the team's active power-up belongs to this player and is Relentless
			// or IndividualSpeed; such a player keeps the ball unless it is a goalkeeper inside
			// its area.
			bool IsIndividualSpeedPowerUp = ActivePowerUp == null ? false : MyTeam != null && ActivePowerUp != null && ActivePowerUp.reference == this && (ActivePowerUp is Relentless_PowerUp || ActivePowerUp is IndividualSpeed_PowerUp);
			bool IsInArea = this.IsGoalKeeper ? (this as IAGoalKeeper).IsInArea : false;
			if(IsIndividualSpeedPowerUp && !IsInArea)
				return false;

			Vector3 ToPassPosition = Vector3.zero;

			BasePlayer PlayerTochange = GetBestPassPlayer(ref ToPassPosition,PassPrediction, PassCheckRadius, needSomeOne);



			// && binds tighter than ||, so a goalkeeper in its area passes regardless of distance;
			// otherwise the chosen teammate must be farther than PassDistanceSQRTo.
			if( PlayerTochange != null && (PlayerTochange.transform.position -  transform.position).sqrMagnitude > PassDistanceSQRTo || IsInArea)
			{
				// In the area the pass aims at the teammate's current spot, otherwise at the
				// predicted one, whose distance is then checked again.
				ToPassPosition = IsInArea ? PlayerTochange.transform.position : ToPassPosition;
				float sqrDist = (ToPassPosition - transform.position).sqrMagnitude;
				if(sqrDist > PassDistanceSQRTo || IsInArea)
				{
					// A squared distance over 200, about 14 units, uses a lofted HIGH pass.
					PassToTarget.PASS_TYPE t =  (ToPassPosition - transform.position).sqrMagnitude > 200 ?  PassToTarget.PASS_TYPE.HIGH :  PassToTarget.PASS_TYPE.LOW;
					if(IsNetPlayer())
						NetPlayer.CmdPassTo(PlayerTochange.NetWorkIdentity.netId, ToPassPosition, t, false);
					else
						PassTo(PlayerTochange, ToPassPosition, t, false);	
						
					return true;
				}
			}






			
		}
		
		return false;
	}


	public BasePlayer GetBestPassPlayer(ref Vector3 ToPassPosition, float PredictionTime, float CollisionSize, bool needSomeone)
	{
		// Own colliders are off so the CanPass ray checks do not hit this player; every return
		// path turns them back on.
		Collider.enabled = false;
		FeetsCollider.enabled = false;
		BasePlayer PlayerTochange = null;

		
		for(int i = 0; i < MyTeam.PlayersPerDistanceToBall.Count; i++)
		{
			BasePlayer p = MyTeam.PlayersPerDistanceToBall[i];
			
			// Set before the skip test, so with needSomeone the fallback is the list's last entry,
			// even when that is this player or a frozen one.
			if(needSomeone)
				PlayerTochange = p;			
			if(p == this || p.IsFrozen)
				continue;						
			// Overwritten for each candidate; on success it holds the returned player's predicted
			// spot.
			ToPassPosition = p.WhereIWillStay(PredictionTime, this);
			
	


			if(MyTeam.CanPass(transform.position, ToPassPosition, RadiusRayToPass,CollisionSize, true))
			{
				if(p.IsThreatened == false)
				{
						Collider.enabled = true;
						FeetsCollider.enabled = true;
						return p;
				}
			}
			

		}

		// Fallback for a goalkeeper in its area: the first list entry that is not this player,
		// which needs at least two entries.
		if(IsGoalKeeper && (this as IAGoalKeeper).IsInArea)
			PlayerTochange = this == MyTeam.PlayersPerDistanceToBall[0] ? MyTeam.PlayersPerDistanceToBall[1] : MyTeam.PlayersPerDistanceToBall[0];

		Collider.enabled = true;
		FeetsCollider.enabled = true;
		return PlayerTochange;
	}

	public BasePlayer GetBestPlayerForGoalKeeper(ref Vector3 ToPassPosition, float PredictionTime,  float CollisionSize)
	{
		Collider.enabled = false;
		FeetsCollider.enabled = false;
		BasePlayer PlayerTochange = null;
		// Starts at 0, so a teammate whose nearest enemy is at distance 0 is never picked here.
		float DistToEnemy = 0;
		
		for(int i = 0; i < MyTeam.PlayersPerDistanceToBall.Count; i++)
		{
			BasePlayer p = MyTeam.PlayersPerDistanceToBall[i];
			
			if(p == this || p.IsFrozen)
				continue;						
			
			
			// The ray check uses each teammate's position, and the enemy distance is that
			// teammate's nearest enemy.
			if(p.EnemiesByDistance.Count > 0 && p.EnemiesByDistance[0].distance > DistToEnemy && MyTeam.CanPass(transform.position, p.transform.position, RadiusRayToPass,CollisionSize, true))
			{
				DistToEnemy = p.EnemiesByDistance[0].distance;
				PlayerTochange = p;
			}
			
			
		}

		// With no clear teammate, the last entry of PlayersPerDistanceToBall is used.
		if(PlayerTochange == null)
			PlayerTochange = PassToBestPlayerGoalkeeper();

		// Aims at the current position, with no prediction applied.
		ToPassPosition = PlayerTochange.transform.position;

		Collider.enabled = true;
		FeetsCollider.enabled = true;
		return PlayerTochange;
	}


	public BasePlayer PassToBestPlayerGoalkeeper()
	{		
		return MyTeam.PlayersPerDistanceToBall[MyTeam.PlayersPerDistanceToBall.Count-1];
	}



}
