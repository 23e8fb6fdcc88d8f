/*
 * Drives the match ball: a state machine of free, linking and linked states runs from Update and
 * FixedUpdate, while collision and trigger callbacks decide who owns the ball. Ownership changes
 * go through SetOwner, which applies them locally via SetOwnerRpc or hands them to the networked
 * ball. SetOwnerRpc records the previous owner, suspends ball–player collisions and picks the next
 * state. FixedUpdate measures a planar velocity from position changes and caps speed at
 * MaxVelocity. MODE chooses the particle effect and trail, and in SUPER_SHOOT the device
 * orientation bends the ball sideways.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class FieldBall : MonoBehaviour {

	public StealBallScript stealBall;
	public ParticleSystem NoFireEffect;
	public ParticleSystem FireEffect;
	/// <summary>
	/// When present, SetOwner routes ownership through it once the client scene is ready and a
	/// first owner has been set.
	/// </summary>
	public NetworkBall netBall;

	#region Internal

	/// <summary>
	/// NORMAL emits the no-fire particles and hides the trail; SUPER_SHOOT emits the fire
	/// particles, shows the trail and lets device tilt curve the ball; NONE is handled by neither
	/// switch.
	/// </summary>
	public enum MODE
	{
		NONE,
		NORMAL,
		SUPER_SHOOT
	};

	public MODE mode;
	/// <summary>
	/// Raised from OnCollisionEnter for any collision whose object is not tagged FieldFloor.
	/// </summary>
	public delegate void OnCollideEvt( FieldBall ball );
	public event OnCollideEvt onCollideEvt;

	[HideInInspector]
	public Rigidbody Body;
	[HideInInspector]
	public Collider Collider;
	/// <summary>
	/// Rigidbody speed sampled in FixedUpdate just before clamping; UpdateTrail scales trail length
	/// by it.
	/// </summary>
	public float Speed = 0;
	public BasePlayer owner;

	[HideInInspector]
	public StateMachine<FieldBall> BallSTMachine;

	/// <summary>
	/// Animator state hashes checked in ICanBeOwner so the player who just shot or passed cannot
	/// take the ball straight back.
	/// </summary>
	private int shoot = Animator.StringToHash ("Shoot");
	private int passAlto = Animator.StringToHash ("Pase_Alto");
	private int passBajo = Animator.StringToHash ("Pase_Bajo");
	/// <summary>
	/// Cleared by the first SetOwner call with a non-null owner; until then ownership is applied
	/// locally even when networked.
	/// </summary>
	private bool firstTime = true;

	public AudioSource source;

	public TrailRenderer trail;

	#endregion

	#region States

	[HideInInspector]
	public FreeState FreeState = new FreeState();
	[HideInInspector]
	public LinkedState LinkedState = new LinkedState();
	[HideInInspector]
	public LinkingState LinkingState = new LinkingState();

	public void SetAttached()
	{
		BallSTMachine.SetState (LinkedState);
	}

	#endregion

	#region Inputs

	public InputMgr input;

	#endregion

	#region Properties

	public BasePlayer Owner
	{
		get
		{
			return owner;
		} 
	}

	public BasePlayer LastOwner
	{
		get
		{
			return lastowner;
		} 
	}

	#endregion

	#region MonoBehaviour

	public float radius;
	public TriggerCallbacks triggerCallbacks;
	public bool TrailEnabled = false;
	/// <summary>
	/// Position at the end of the previous FixedUpdate, the baseline for PlanarVelocity.
	/// </summary>
	protected Vector3 lastPosition = Vector3.zero;
	/// <summary>
	/// Measured from transform displacement per fixed step rather than read from the rigidbody,
	/// with y zeroed.
	/// </summary>
	public Vector3 PlanarVelocity = Vector3.zero;


	public float InterpolatorValue = 0.96f;
	/// <summary>
	/// Applied per OnCollisionStay step on the floor while free, so 0.96 keeps 96% of velocity each
	/// step; FuturePosition also treats it as a deceleration.
	/// </summary>
	public float Friction = 0.96f;
	public float MaxVelocity = 10f;
	public string BallSTMachineCS = string.Empty;
	/// <summary>
	/// Previous non-null owner; Shooted and ICanBeOwner depend on it.
	/// </summary>
	public BasePlayer lastowner;

	protected void Awake()
	{
		netBall = GetComponent<NetworkBall>();
		triggerCallbacks = GetComponent<TriggerCallbacks>();
		if (triggerCallbacks == null)
		{
			triggerCallbacks = gameObject.AddComponent<TriggerCallbacks>();
		}

		input = FindObjectOfType<InputMgr> ();
		source = GetComponent<AudioSource> ();
		// Stored so SetInStartPosition can return the ball here.
		StartBallPosition = transform.position;
		Collider = GetComponent<Collider>();
		Body = GetComponent<Rigidbody> ();
		radius = (Collider as SphereCollider).radius;

		// Height is frozen until FreeState, entered below, frees it and turns gravity on.
		Body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;

		// The state machine must exist before SetMode or any state change, and FreeState is
		// entered first.
		BallSTMachine = new StateMachine<FieldBall>(this);
		BallSTMachine.SetState(FreeState);

		// NORMAL mode goes through DisActivateTrail, so trail must already be assigned when Awake
		// runs.
		SetMode (MODE.NORMAL);
	}

	protected Vector3 StartBallPosition = Vector3.zero;

	/// <summary>
	/// True only when nobody holds the ball, someone held it before, and the machine is in
	/// FreeState, meaning the ball is travelling after a release.
	/// </summary>
	public bool Shooted()
	{
		if (!owner && lastowner)
		{
			return BallSTMachine.GetCurrentState() == FreeState;
		}
		return false;
	}	

	public void SetInStartPosition()
	{
		transform.position = StartBallPosition;
	}

	protected void Start()
	{
		// Looked up in Start, so StealBall does nothing before then or when no child carries the
		// script.
		stealBall = GetComponentInChildren<StealBallScript>();
	}

	public void StealBall()
	{
		if(stealBall != null)
		{
			stealBall.StealBall();
		}
	}

	public void SetMode(MODE mode)
	{
		this.mode = mode;
		switch (this.mode) {
		case MODE.NORMAL:
			DisActivateTrail();
			break;
		case MODE.SUPER_SHOOT:
			ActivateTrail ();
			break;
		}
	}

	/// <summary>
	/// Zeroes trail time so old segments disappear, then enables the renderer 0.45 s later through
	/// WaitToTrail.
	/// </summary>
	public void ActivateTrail()
	{
		TrailEnabled = true;
		trail.time = 0;
		Invoke ("WaitToTrail", 0.45f);
	}

	void WaitToTrail()
	{
		trail.enabled = true;
	}

	/// <summary>
	/// Cancels a pending enable; a visible trail stays on so UpdateTrail can shrink it, and is
	/// hidden at once only if its time is already 0.
	/// </summary>
	public void DisActivateTrail()
	{
		CancelInvoke ("WaitToTrail");
		TrailEnabled = false;
		if (trail.time == 0) {
			trail.enabled = false;
		}
	}

	/// <summary>
	/// Unlike DisActivateTrail, hides the trail immediately.
	/// </summary>
	public void Reset()
	{		
		Body.velocity = Vector3.zero;
		FreeState.ignoreSetOwner = true;
		BallSTMachine.SetState(FreeState);
		TrailEnabled = false;
		trail.enabled = false;
	}

	private void SetPlayerRender( BasePlayer Player, Color color )
	{
		
	}

	/// <summary>
	/// Toggles collisions between the ball and both the player's body and feet colliders; with yes
	/// and recoverCollision, RecoverCollision later restores them. Players with no Collider are
	/// skipped.
	/// </summary>
	public void IgnoreCollisionWith( BasePlayer Player, bool yes, bool recoverCollision = false )
	{
		if (Player.Collider == null)
		{
			return;
		}

		if (yes)
		{
			SetPlayerRender (Player, Color.red);
		}
		else
		{
			SetPlayerRender (Player, Color.white);
		}

		Physics.IgnoreCollision (Player.Collider, Collider, yes);
		Physics.IgnoreCollision (Player.FeetsCollider, Collider, yes);

		if (yes && recoverCollision)
		{
			StartCoroutine (RecoverCollision(Player));
		}
	}

	/// <summary>
	/// Waits while the player owns the ball or is passing, shooting, super-shooting or aiming, then
	/// waits further while the ball is within 1 unit horizontally, still moving and faster than the
	/// player. E.g. ball 0.5 away at 5 u/s and player at 2 u/s keeps waiting; at 1.2 away the
	/// collisions are restored.
	/// </summary>
	public IEnumerator RecoverCollision( BasePlayer player )
	{
		while( player == owner || player.BasePlayerStateMachine.IsState(player.PassToTargetState)|| player.BasePlayerStateMachine.IsState(player.ShootToTarget) || player.BasePlayerStateMachine.IsState(player.SuperShootToTarget) || player.BasePlayerStateMachine.IsState(player.AimingToTargetState) )
		{
			yield return new WaitForEndOfFrame ();
		}

		float dist = 0;
		// A do-while, so at least one more frame passes after the state wait before collisions
		// return.
		do 
		{
			Vector3 posA = transform.position;
			Vector3 posB = player.transform.position;
			posA.y = 0;
			posB.y = 0;
			dist = (posA - posB).magnitude;
			yield return new WaitForEndOfFrame();
		} while( dist < 1 && Body.velocity.sqrMagnitude > 0 && player.Body.velocity.sqrMagnitude < Body.velocity.sqrMagnitude);

		SetPlayerRender (player, Color.white);
		Physics.IgnoreCollision (player.Collider, Collider, false);
		Physics.IgnoreCollision (player.FeetsCollider, Collider, false);
	}

	/// <summary>
	/// Refuses only the last owner while its base-layer animation is Shoot, Pase_Alto or Pase_Bajo;
	/// any other player, including null, is accepted.
	/// </summary>
	public bool ICanBeOwner(BasePlayer Owner)
	{
		if(Owner == lastowner && Owner != null)
		{
			int hash = Owner.Animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
			if(hash == shoot || hash == passAlto || hash == passBajo)
			{
				return false;
			}
		}

		return true;
	}
	/// <summary>
	/// Local when there is no NetworkBall, when the client scene isn't ready, or until the first
	/// real owner is set; otherwise netBall.SetOwner handles it.
	/// </summary>
	public void SetOwner(BasePlayer Owner)
	{
		if(netBall == null)
		{
			SetOwnerRpc(Owner);
		}
		else
		{				
			if(!ClientScene.ready ||  firstTime)
			{
				if(Owner != null)
				{
					firstTime = false;
				}		
				SetOwnerRpc(Owner);
			}
			else
			{				
				netBall.SetOwner(Owner);			
			}
		}
	}

	/// <summary>
	/// lastowner is taken from the current owner first, even when Owner is unchanged. A new owner
	/// is then stopped, made non-colliding until RecoverCollision restores it, and the machine
	/// moves to LinkingState; clearing the owner drops the ball into FreeState unless already
	/// there.
	/// </summary>
	public void SetOwnerRpc(BasePlayer Owner)
	{
		if(this.owner != null)
		{
			this.lastowner = this.owner;
		}

		if(this.owner != Owner)
		{
			this.owner = Owner;
			
			if (this.owner)
			{
				this.owner.Body.velocity = Vector3.zero;
				IgnoreCollisionWith(this.owner, true, true);
			}

			if (this.owner && !BallSTMachine.IsState(LinkingState))
			{
				BallSTMachine.SetState( LinkingState );
			}
			else if (this.owner)
			{
				// Linking starts again, through a FreeState that keeps the owner, so the ball is
				// pulled to the new owner's node.
				FreeState.ignoreSetOwner = true;
				BallSTMachine.SetState( FreeState );
				BallSTMachine.SetState( LinkingState );
			}
			else if(!BallSTMachine.IsState(FreeState))
			{
				BallSTMachine.SetState( FreeState );
			}
		}
	}

	public void UpdateFakeTrail2()
	{
		// Particle count follows time scale: 10 at normal speed, 5 at timeScale 0.5.
		NoFireEffect.Emit ((int)(Time.timeScale * 10));
	}

	public void UpdateFakeTrail()
	{
		FireEffect.Emit ((int)(Time.timeScale * 10));
	}

	/// <summary>
	/// Effects show while the owner is in the super-shoot-to-target state, or when the ball is free
	/// and its squared speed is at least 0.1 (about 0.32 u/s); a held ball otherwise shows none.
	/// </summary>
	public bool HasFx()
	{
		if( !Owner || Owner.BasePlayerStateMachine.IsState( Owner.SuperShootToTarget ))
		{
			if(!Owner)
			{
				if(Body.velocity.sqrMagnitude < 0.1f)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	public void UpdateFx()
	{
		if( HasFx() )
		{
			switch (mode)
			{
			case FieldBall.MODE.NORMAL:
				UpdateFakeTrail2 ();
				break;
			case MODE.SUPER_SHOOT:
				UpdateFakeTrail ();
				break;
				
			}
		}
	}

	/// <summary>
	/// While active, trail time is 0.2 s at MaxVelocity, e.g. Speed 5 of 10 gives 0.1 s; once
	/// deactivated, a visible trail decays by 0.7 per call and is hidden below 0.1.
	/// </summary>
	public void UpdateTrail()
	{		
		if (TrailEnabled && trail.enabled) {
			trail.time = (Speed / MaxVelocity) * 0.2f;
		} else if (trail.enabled) {
			trail.time *= 0.7f;
			if(trail.time < 0.1f)
			{
				trail.enabled = false;
			}
		}
	}

	public void Update()
	{
		UpdateFx ();
		BallSTMachine.Update ();
		// Mirrors the current state's name in a public field so it appears in the Inspector.
		BallSTMachineCS = BallSTMachine.GetCurrentState() == null ? "null" : BallSTMachine.GetCurrentState ().ToString ();
		transform.up = Vector3.up;		

		switch (mode)
		{
		case MODE.SUPER_SHOOT:
			UpdateSuperShoot();
			break;
		}
	}

	private void UpdateSuperShoot()
	{
		// FaceUp curves the ball right and FaceDown left; other orientations add nothing.
		switch (input.orientation) {
		case DeviceOrientation.FaceUp:
			AddEffectRight ();
			break;
		case DeviceOrientation.FaceDown:
			AddEffectLeft ();
			break;
		}
	}

	/// <summary>
	/// True with no owner or when linked, false while free; otherwise checks the ball in the attach
	/// node's local space: z between 0 and 0.4, |x| below 0.1, |y| below 0.3. E.g. local (0.05,
	/// 0.1, 0.2) counts as near.
	/// </summary>
	public bool IsBallNearToAttachPoint()
	{
		if(Owner == null)
		{
			return true;
		}

		if( BallSTMachine.IsState( LinkedState ))
		{
			return true;
		}

		if( BallSTMachine.IsState( FreeState ))
		{
			return false;
		}

		Vector3 point = Owner.AttachNode.transform.InverseTransformPoint (transform.position);
		return point.z > 0 && point.z < 0.4f && Mathf.Abs (point.x) < 0.1f && Mathf.Abs (point.y) < 0.3f;
	}

	public void FixedUpdate()
	{
		// Losing the owner forces FreeState before the states run this step.
		if(!owner && !BallSTMachine.IsState(FreeState))
		{
			BallSTMachine.SetState(FreeState);
		}

		// Displacement since the last step over fixedDeltaTime, e.g. 0.02 units in 0.02 s gives 1
		// u/s.
		PlanarVelocity = ( transform.position - lastPosition ) / Time.fixedDeltaTime;
		PlanarVelocity.y = 0;

		BallSTMachine.FixedUpdate ();

		lastPosition = transform.position;

		Speed = Body.velocity.magnitude;
		// Caps speed while keeping direction, e.g. magnitude 15 with MaxVelocity 10 becomes 10; a
		// zero velocity stays zero.
		Body.velocity = Mathf.Clamp(Speed, 0, MaxVelocity) * Body.velocity.normalized;
	}

	private void OnCollisionEnter( Collision collision )
	{
		if(onCollideEvt != null && collision.gameObject.tag != "FieldFloor")
		{
			onCollideEvt(this);
		}
		ManageCollisions (collision.gameObject, false);
	}

	private void OnCollisionStay( Collision collision )
	{
		if(collision.gameObject.tag == "GoalKeeper" || collision.gameObject.tag == "Player")
		{
			if(collision.collider.gameObject != owner)
			{
				Body.angularVelocity = Vector3.zero;
				Body.velocity = Vector3.zero;
			}
		}
		
		// Floor friction applies only to a moving free ball.
		if (Speed != 0f && BallSTMachine.IsState( FreeState ) && collision.gameObject.tag == "FieldFloor")
		{
			Body.velocity *= Friction;
			Body.angularVelocity *= Friction;
		}
	}

	#endregion

	/// <summary>
	/// Predicts p + v·t − ½·Friction·t²·v̂ + ½·g·t². E.g. v=(4,0,0), t=1, Friction 0.96,
	/// g=(0,−9.81,0) gives p+(3.52,−4.905,0).
	/// </summary>
	public Vector3 FuturePosition( float time )
	{
		Vector3 velocity = Body.velocity;
		Vector3 deltaPos = velocity * time;
		float fFactor = (0.5f * Friction * time*time);
		Vector3 vFactor = fFactor * velocity.normalized;

		Vector3 gFactor = 0.5f * Physics.gravity * time * time;
		return transform.position + deltaPos - vFactor + gFactor;
	}

	/// <summary>
	/// Straight-line projection along PlanarVelocity at a height equal to the collider radius,
	/// ignoring gravity and friction.
	/// </summary>
	public Vector3 GetPlanarFuturePosition( float time )
	{
		Vector3 pos = transform.position;
		pos.y = (Collider as SphereCollider).radius;
		return pos + PlanarVelocity * time;

	}

	public void AddEffectRight()
	{
		// Adds 40 u/s² along world x, scaled by frame time.
		Body.velocity += Vector3.right * 40 * Time.deltaTime;
	}

	public void AddEffectLeft()
	{
		Body.velocity += Vector3.left * 40 * Time.deltaTime;
	}

	public void AddEffect( Vector3 effect )
	{
		// Scaled by 20 per second of frame time, half the rate of the left and right effects.
		Body.velocity += effect * 20 * Time.deltaTime;
	}

	private void OnTriggerStay(Collider other)
	{
		if (owner != other.gameObject && lastowner != other.gameObject)
		{
			ManageCollisions( other.gameObject, true );
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		ManageCollisions (other.gameObject, true);
	}

	/// <summary>
	/// Handles Player or GoalKeeper contact: refuses the last owner mid-shot, frozen players and
	/// the owner's teammates; a free ball goes to the toucher; a held ball can be taken only by a
	/// sliding player or goalkeeper, and not while the owner is a goalkeeper in its area.
	/// </summary>
	private void ManageCollisions( GameObject obj, bool istrigger )
	{
		if (obj.gameObject.tag == "Player" || obj.gameObject.tag == "GoalKeeper")
		{
			BasePlayer player = obj.gameObject.GetComponent<BasePlayer> ();
			if (!ICanBeOwner (player)) {
				return;
			}
			if (player.IsFrozen) {
				return;
			}

			if (player != null && owner != null && player.MyTeam != null && owner.MyTeam != null && player != owner && player.MyTeam == owner.MyTeam) {
				return;
			}

			bool isGoalKeeper = false;
			if (obj.gameObject.tag == "GoalKeeper" )
			{
				// A goalkeeper's body is disabled and both it and the ball are stopped.
				IAGoalKeeper playerIa = player as IAGoalKeeper;
				if (playerIa != null) 
				{
					playerIa.ActivateBody(false);
					playerIa.Body.velocity = Vector3.zero;
					playerIa.SetTargetWhereYouLookAt();
					Body.velocity = Vector3.zero;
				}
				isGoalKeeper = true;
			}

			bool ownerIsAGkArea = Owner != null && Owner.IsGoalKeeper && (Owner as IAGoalKeeper).IsInArea;

			if (!owner)
			{
				player.Body.velocity = Vector3.zero;
				SetOwner (player);
			}
			else if (owner != player)
			{
				if (player.BasePlayerStateMachine.IsState(player.SlidingState) || isGoalKeeper)
				{
					if( !ownerIsAGkArea )
					{
						IAPlayer plOwner = owner as IAPlayer;
						IAPlayer plOther = player as IAPlayer;
						// A steal is possible when the owner isn't invincible, or when both are.
						if(!plOwner.Invencible || (plOwner.Invencible && plOther.Invencible))
						{
							// A frozen owner loses to a sliding challenger without a roll.
							if (plOwner.IsFrozen && plOther.BasePlayerStateMachine.IsState(plOther.SlidingState) )
							{
								StealBall();
								SetOwner (player);
								return;
							}


							// The challenger's range is four times wider, so with equal Control it
							// wins most contests.
							float controlA = Random.Range (0, plOwner.Control);
							float controlB = Random.Range (0, plOther.Control * 4);

							if (controlB > controlA) {
								StealBall();
								player.Body.velocity = Vector3.zero;
								owner.SetTargetWhereYouLookAt ();
								SetOwner (player);
							}
						}
					}
				}
			}
		}
	}
}
