/*
 * Drives a field player that switches between user and IA control, reading pad input each frame
 * and routing it to steering and to button handlers that subclasses override. SetControl demotes
 * the team's previous input player and calls OnSwitchControl, which sets up or tears down
 * steering, the selection marker and the power bar. Update runs UserUpdate or IAUpdate, then
 * receiver turning and the health bar. UserUpdate writes the shared movement vector, and
 * FixedUpdate turns it into a steering target. When isANetNPJ is set, the player's UI is hidden
 * and input is skipped.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class HumanPlayer : BasePlayer
{
	public enum CONTROL_TYPE
	{
		USER,
		IA
	}

	public Transform SelectionUI;

	/// <summary>
	/// Awake runs OnSwitchControl for whatever value is set here, so a player set to USER takes
	/// control at startup.
	/// </summary>
	public HumanPlayer.CONTROL_TYPE control = HumanPlayer.CONTROL_TYPE.IA;

	/// <summary>
	/// When true, StatesWhereICanMoveDirection returns false, so UserUpdate turns arrive steering
	/// off and damps velocity.
	/// </summary>
	public bool CancelledMovement;

	/// <summary>
	/// Holds the control value from the last switch handling. Update compares it with control to
	/// catch changes made without SetControl.
	/// </summary>
	protected HumanPlayer.CONTROL_TYPE lastControl;

	public ReplayPlayer rp;

	private AccumulatedOrder Order = new AccumulatedOrder();

	/// <summary>
	/// Pad direction in world axes, written by UserUpdate each frame and consumed by FixedUpdate
	/// through OnMove. A zero vector leaves the steering target untouched.
	/// </summary>
	protected Vector3 movement = Vector3.zero;

	/// <summary>
	/// Makes UserUpdate return before reading input. Update clears it after each control pass, so
	/// input resumes on a later frame.
	/// </summary>
	public bool WaitToNextFrame;

	/// <summary>
	/// While true, SetControl does nothing, which freezes this player's control type.
	/// </summary>
	public bool IgnoreSetControl;

	public bool IsVisible = true;

	public Transform PowerIndicator;

	public Transform HealthIndicator;

	/// <summary>
	/// Cached local scales of the indicators, captured in Start. Only x and y are overwritten
	/// later, so z keeps its original value.
	/// </summary>
	private Vector3 power;

	private Vector3 health;

	/// <summary>
	/// Makes OnUnSelected skip hiding the marker the first time it fires.
	/// </summary>
	private bool firstTime = true;

	private BehaviourCallbacks SelectionStMachine;

	public PowerUpUIMgr powerUpUIMgr;

	/// <summary>
	/// Found in Start. UserUpdate searches again while it is still null.
	/// </summary>
	private InputMgr input;

	public Renderer VisibleObject;

	public Animator SelectionUIAnimator;

	/// <summary>
	/// isANetNPJ players always hide their info and the selection marker. Otherwise the marker
	/// follows yes only for the ball controller or when forced, and it stays unselected while
	/// another teammate is the team's input player.
	/// </summary>
	public override void ShowInfo(bool yes, bool forceSelection = false)
	{
		if (IsANetNPJ())
		{
			base.ShowInfo(false);
			if (SelectionUIAnimator != null)
			{
				SelectionUIAnimator.SetBool("Selected", false);
			}
			return;
		}
		base.ShowInfo(yes);
		if (SelectionUIAnimator && (ControllingBall || forceSelection))
		{
			if (MyTeam != null && MyTeam.LastInputPlayer != null && MyTeam.LastInputPlayer != this && yes)
			{
				SelectionUIAnimator.SetBool("Selected", false);
			}
			else
			{
				SelectionUIAnimator.SetBool("Selected", yes);
			}
		}
	}

	public override void SetTargetWhereYouLookAt()
	{
		base.SetTargetWhereYouLookAt();
		// Clearing movement stops FixedUpdate from immediately replacing the look-at target set by
		// the base.
		movement = Vector3.zero;
	}

	/// <summary>
	/// Acts only on an actual change. For example, if A is USER and the team's input player,
	/// B.SetControl(USER) clears LastInputPlayer, runs A.SetControl(IA), which triggers A's lose
	/// handler, then makes B USER and the input player and runs B's take handler.
	/// </summary>
	public void SetControl(HumanPlayer.CONTROL_TYPE control)
	{
		if (IgnoreSetControl)
		{
			return;
		}
		if (control != this.control)
		{
			if (MyTeam != null && MyTeam.LastInputPlayer != null && MyTeam.LastInputPlayer != this)
			{
				HumanPlayer lastInputPlayer = MyTeam.LastInputPlayer;
				MyTeam.LastInputPlayer = null;
				lastInputPlayer.SetControl(HumanPlayer.CONTROL_TYPE.IA);
			}
			this.control = control;
			if (control == HumanPlayer.CONTROL_TYPE.USER && MyTeam != null)
			{
				MyTeam.LastInputPlayer = this;
			}
			OnSwitchControl();
			WaitToNextFrame = true;
		}
	}

	/// <summary>
	/// A PowerUpUIMgr in the scene is preferred over the field's. OnSwitchControl runs before the
	/// animator is fetched here, so ActivateSelection fetches it itself. For isANetNPJ players, the
	/// marker and the indicator group two parents above PowerIndicator are hidden, and the
	/// indicator references are dropped so the later setters skip them.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		this.powerUpUIMgr = UnityEngine.Object.FindObjectOfType<PowerUpUIMgr>();
		if (this.powerUpUIMgr == null && MyTeam != null && MyTeam.Field != null)
		{
			this.powerUpUIMgr = MyTeam.Field.PowerUpUIMgr;
		}
		this.lastControl = this.control;
		this.OnSwitchControl();
		if (this.SelectionUI != null)
		{
			if (!this.isANetNPJ)
			{
				this.SelectionUIAnimator = this.SelectionUI.GetComponent<Animator>();
				this.SelectionStMachine = this.SelectionUIAnimator.GetBehaviour<BehaviourCallbacks>();
				if (this.SelectionStMachine != null)
				{
					this.SelectionStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("UnSelected"), new BehaviourCallbacks.BehaviourCallback(this.OnUnSelected));
				}
			}
			else
			{
				this.SelectionUI.gameObject.SetActive(false);
				this.PowerIndicator.transform.parent.parent.gameObject.SetActive(false);
				this.PowerIndicator = null;
				this.HealthIndicator = null;
			}
		}
		this.IsIA = false;
	}

	/// <summary>
	/// Called every Update for isANetNPJ players. It acts only while the marker is still active in
	/// the hierarchy.
	/// </summary>
	private void DisactivateNetPlayer()
	{
		if (this.SelectionUI.gameObject.activeInHierarchy)
		{
			this.SelectionUI.gameObject.SetActive(false);
			this.PowerIndicator.transform.parent.parent.gameObject.SetActive(false);
			this.PowerIndicator = null;
			this.HealthIndicator = null;
		}
	}

	/// <summary>
	/// Reparents the info display to this transform, 1.75 units above its origin, and zeroes its
	/// first child's offset before the base setup runs.
	/// </summary>
	public override void OnSetupPelvis()
	{
		if (this.InfoAnimator != null)
		{
			this.InfoAnimator.transform.parent = base.transform;
			this.InfoAnimator.transform.localPosition = new Vector3(0f, 1.75f, 0f);
			this.InfoAnimator.transform.GetChild(0).transform.localPosition = Vector3.zero;
		}
		base.OnSetupPelvis();
	}

	/// <summary>
	/// Animator callback for entering the UnSelected state. It hides the marker on every entry
	/// except the first.
	/// </summary>
	public void OnUnSelected(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (this.SelectionUI != null && !this.firstTime)
		{
			this.SelectionUI.gameObject.SetActive(false);
		}
		this.firstTime = false;
	}

	public override void Start()
	{
		// With arrive off and the target pinned to the current position, the player stands still
		// until StartGameSms turns arrive back on.
		this.Steering.ArriveOff();
		this.Steering.SetTarget(base.transform.position);
		if (this.PowerIndicator != null)
		{
			this.power = this.PowerIndicator.transform.localScale;
		}
		if (this.HealthIndicator != null)
		{
			this.health = this.HealthIndicator.transform.localScale;
		}
		this.input = UnityEngine.Object.FindObjectOfType<InputMgr>();
		this.rp = UnityEngine.Object.FindObjectOfType<ReplayPlayer>();
		base.Start();
	}

	/// <summary>
	/// At game start the player first in PlayersPerDistanceToBall takes user control and aims where
	/// it looks. StartReplay carries a bool: true hides the marker and indicators, and false shows
	/// them again.
	/// </summary>
	public override void OnReceiveSMS(MessageBox mail, object sms)
	{
		if (sms is StartGameSms)
		{
			this.Steering.ArriveOn();
			if (this.MyTeam.PlayersPerDistanceToBall[0] == this)
			{
				this.SetControl(HumanPlayer.CONTROL_TYPE.USER);
				this.SetTargetWhereYouLookAt();
			}
		}
		else if (!(sms is GotoBallSms) && sms is StartReplay && !this.isANetNPJ)
		{
			StartReplay replay = sms as StartReplay;
			bool show = (bool)replay.Data;
			if (this.SelectionUI != null)
			{
				this.SelectionUI.gameObject.SetActive(!show);
			}
			if (this.PowerIndicator != null)
			{
				this.PowerIndicator.transform.parent.parent.gameObject.SetActive(!show);
			}
		}
	}

	/// <summary>
	/// Net players return early while the field is out of sync. A regular team skips the control
	/// pass while the camera manager is inactive. Control logic runs outside the begin-match state,
	/// and always for stupidTeam or teamless players.
	/// </summary>
	public override void Update()
	{
		if (this.IsNetPlayer() && !this.NetPlayer.field.IsGameInSameState())
		{
			return;
		}
		if (this.isANetNPJ)
		{
			this.DisactivateNetPlayer();
			base.Update();
			return;
		}
		if (this.MyTeam != null && !this.MyTeam.stupidTeam && !this.MyTeam.Field.cameraMgr.Activated)
		{
			base.Update();
			return;
		}
		if (this.MyTeam == null || this.MyTeam.stupidTeam || !this.MyTeam.Field.GameStateMachine.IsState(this.MyTeam.Field.beginMatchState))
		{
			switch (this.control)
			{
			case HumanPlayer.CONTROL_TYPE.USER:
				this.UserUpdate();
				break;
			case HumanPlayer.CONTROL_TYPE.IA:
				this.IAUpdate();
				break;
			}
			// Receiver logic runs in two cases. One is the team's intended receiver while the team
			// is under user control (TC_USER), the ball is free and Performance is above 0.01. The other is the
			// ball owner while the ball is in its linking state.
			if (this.MyTeam != null && ((this == this.MyTeam.ReceivingPlayer && this.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER && this.Ball.Owner == null && this.Performance > 0.01f) || (this.Ball != null && this == this.Ball.Owner && this.Ball.BallSTMachine.IsState(this.Ball.LinkingState))))
			{
				this.ReceiverUpdate();
			}
			// Catches control changed by direct assignment to the public field. OnSwitchControl
			// itself updates lastControl, so this does not repeat after SetControl.
			if (this.lastControl != this.control)
			{
				this.OnSwitchControl();
			}
			this.WaitToNextFrame = false;
			this.lastControl = this.control;
			// The health bar shows Performance, which SetHealthIndicator clamps to at most 1.
			this.SetHealthIndicator(this.Performance);
		}
		base.Update();
	}

	/// <summary>
	/// The receiver of a pass, or the owner while the ball comes to its feet, turns to the ball as
	/// the waiting IA players do. The intercept state does the moving, and a user who is steering
	/// keeps the direction.
	/// </summary>
	private void ReceiverUpdate()
	{
		// The lerp factor 5*deltaTime is about 0.083 at 60 fps, so the turn closes roughly 8% of
		// the remaining angle each frame.
		if (this.BasePlayerStateMachine.IsState(null) && (this.control == HumanPlayer.CONTROL_TYPE.IA || this.movement.sqrMagnitude == 0f))
		{
			this.LookAtBall(5f * Time.deltaTime);
		}
	}

	/// <summary>
	/// Only values above 1 are clamped; negative values pass through. The width is fixed at 1.3 and
	/// the height is value*1.16465, so Performance 0.5 gives a height of 0.582325.
	/// </summary>
	public void SetHealthIndicator(float value)
	{
		if (value > 1f)
		{
			value = 1f;
		}
		if (this.HealthIndicator != null)
		{
			this.health.x = 1.3f;
			this.health.y = value * 1.16465f;
			this.HealthIndicator.transform.localScale = this.health;
		}
	}

	/// <summary>
	/// Shows the strongest of the three intensities; for example, 0.2, 0.7 and 0 gives 0.7. If none
	/// is positive, the bar is reset to 0.
	/// </summary>
	private void UpdatePower(float intensity0, float intensity1, float intensity2)
	{
		if (intensity0 > 0f || intensity1 > 0f || intensity2 > 0f)
		{
			float intensity = Mathf.Max(intensity0, intensity1);
			intensity = Mathf.Max(intensity, intensity2);
			this.SetPowerIndicator(intensity);
		}
		else
		{
			this.SetPowerIndicator(0f);
		}
	}

	private void IAUpdate()
	{
		if (this.Ball == null)
		{
			return;
		}
		// An AI teammate that gains the ball under user team control (TC_USER) takes user control, and the
		// previous ball owner goes back to IA.
		if (this.Ball.Owner == this && this.MyTeam != null && this.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER)
		{
			// SetControl already demotes LastInputPlayer. LastBallOwner is demoted separately here
			// and then cleared.
			if (this.MyTeam.UserCanChangeOfPlayer)
			{
				this.SetControl(HumanPlayer.CONTROL_TYPE.USER);
				if (this.MyTeam != null && this.MyTeam.LastBallOwner != null && this.MyTeam.LastBallOwner != this)
				{
					HumanPlayer humanPlayer = this.MyTeam.LastBallOwner as HumanPlayer;
					humanPlayer.SetControl(HumanPlayer.CONTROL_TYPE.IA);
					this.MyTeam.LastBallOwner = null;
				}
			}
		}
	}

	/// <summary>
	/// The target is the physics body's position offset by the pad vector, so an axis of (1,0,0)
	/// targets one unit along +x.
	/// </summary>
	protected virtual void OnMove(Vector3 PadAxis)
	{
		Vector3 position = this.PhysicGO.transform.position + PadAxis;
		this.Steering.SetTarget(position);
	}

	/// <summary>
	/// Empty hooks for subclasses. UserUpdate calls each one only when its button is pressed and
	/// the current state allows it.
	/// </summary>
	public virtual void OnPressButton0(float intensity)
	{
	}

	protected virtual void OnPressButton1(float intensity)
	{
	}

	protected virtual void OnPressButton2(float intensity)
	{
	}

	/// <summary>
	/// Copies the steering target's x and z into movement, leaving movement.y unchanged.
	/// </summary>
	public void TransferMovementFromIAToPlayer()
	{
		this.movement.x = this.Steering.Target().x;
		this.movement.z = this.Steering.Target().z;
	}

	/// <summary>
	/// Hands movement back as the steering target when the user loses control.
	/// </summary>
	public void TransferMovementFromPlayerToIA()
	{
		this.Steering.SetTarget(this.movement);
	}

	/// <summary>
	/// PlayItsMe plays while the game is on and the player is visible, for the last penalty shooter
	/// during a penalty, or when there is no team or field. Steering is reduced to arrive only.
	/// With live pad input, movement inherits the IA target; otherwise the player aims where it
	/// looks.
	/// </summary>
	protected virtual void OnUserTakeControl()
	{
		if (this.MyTeam != null && this.MyTeam.Field != null && ((this.MyTeam.Field.GameOn && this.IsVisible) || (this.MyTeam.Field.GameStateMachine.IsState(this.MyTeam.Field.penaltyState) && this.MyTeam.Field.LastPenaltyShooter)) || (this.MyTeam == null || (this.MyTeam != null && this.MyTeam.Field == null)))
		{
			this.PlayItsMe();
		}
		this.ActivateSelection(true);
		this.Steering.SeparationMembers.Clear();
		this.Steering.DisactivateAll();
		this.Steering.ArriveOn();
		if (this.bg != null && this.input != null && this.bg.GamePadActivated && this.input.HasNonZeroInput())
		{
			this.TransferMovementFromIAToPlayer();
		}
		else
		{
			this.SetTargetWhereYouLookAt();
		}
	}

	/// <summary>
	/// Resets the power bar and marker and returns movement to IA steering. movement itself is not
	/// cleared here.
	/// </summary>
	protected virtual void OnUserLostControl()
	{
		this.SetPowerIndicator(0f);
		this.ActivateSelection(false);
		this.Steering.DisactivateAll();
		this.TransferMovementFromPlayerToIA();
	}

	/// <summary>
	/// Uses the same scaling as the health bar, so a value of 1 gives a height of 1.16465.
	/// </summary>
	private void SetPowerIndicator(float value)
	{
		if (this.PowerIndicator != null)
		{
			this.power.x = 1.3f;
			this.power.y = value * 1.16465f;
			this.PowerIndicator.transform.localScale = this.power;
		}
	}

	/// <summary>
	/// Forces user steering back to arrive only, then returns early during kick-off without the
	/// ball, for isANetNPJ players, and while WaitToNextFrame is set.
	/// </summary>
	protected void UserUpdate()
	{
		if (this.Steering.isWallAvoidanceOn() || this.Steering.SeparationIsOn())
		{
			this.Steering.DisactivateAll();
			this.Steering.ArriveOn();
		}
		if (this.BasePlayerStateMachine.IsState(this.KickOffState) && this.Ball.owner != this)
		{
			return;
		}
		if (this.IsANetNPJ())
		{
			return;
		}
		if (this.WaitToNextFrame)
		{
			return;
		}
		bool canMove = this.StatesWhereICanMoveDirection();
		bool canPressButton0 = this.StatesWhereICanPressButton0() && this.bg.Button0Activated;
		bool canPressButton1 = this.StatesWhereICanPressButton1() && this.bg.Button1Activated;
		bool canPressButton2 = this.StatesWhereICanPressButton2() && this.bg.Button2Activated;
		if (canMove && !this.Steering.ArriveIsOn())
		{
			this.Steering.ArriveOn();
		}
		else if (!canMove)
		{
			// Velocity decays by 4% per frame; after 10 frames about 0.66 of it remains.
			this.Body.velocity *= 0.96f;
			this.Steering.ArriveOff();
		}
		if (this.input == null)
		{
			this.input = UnityEngine.Object.FindObjectOfType<InputMgr>();
		}
		if (this.input == null)
		{
			return;
		}
		bool pressed0 = this.input.GetButtonState(0) && this.bg.Button0Activated;
		bool pressed1 = this.input.GetButtonState(1) && this.bg.Button1Activated;
		bool pressed2 = this.input.GetButtonState(2) && this.bg.Button2Activated;
		float intensity0 = !this.bg.Button0Activated ? 0f : this.input.GetButtonIntensity(0);
		float intensity1 = !this.bg.Button1Activated ? 0f : this.input.GetButtonIntensity(1);
		float intensity2 = !this.bg.Button2Activated ? 0f : this.input.GetButtonIntensity(2);
		// Cleared every frame, so releasing the stick stops FixedUpdate from steering.
		this.movement = Vector3.zero;
		if (this.bg.GamePadActivated && this.input.HasNonZeroInput())
		{
			// Stick x maps to negative world z and stick y to world x, so stick (1,0) gives
			// movement (0,0,-1).
			this.movement.z = -this.input.GetAxis().x;
			this.movement.x = this.input.GetAxis().y;
		}
		// The bar shows the highest intensity only when IHaveIntensity reports that a pressed
		// button could act.
		if (this.IHaveIntensity(intensity0 > 0f, intensity1 > 0f, intensity2 > 0f))
		{
			float intensity = Mathf.Max(intensity0, intensity1);
			intensity = Mathf.Max(intensity, intensity2);
			this.SetPowerIndicator(intensity);
		}
		else
		{
			this.SetPowerIndicator(0f);
		}
		// Any press during kick-off starts the game. With a replay player present, a net player
		// sends the prepare-record command and local play restarts the recorder directly.
		if (pressed0 || pressed1 || pressed2)
		{
			if (this.BasePlayerStateMachine.IsState(this.KickOffState))
			{
				if (this.rp != null)
				{
					if (this.NetPlayer != null)
					{
						this.NetPlayer.CmdSendPrepareForRecord();
					}
					else
					{
						this.rp.PrepareToRecordAgain();
					}
				}
				this.CallToStartGameWhenNotHasReceiver();
			}
		}
		// The three checks are independent, so several handlers can fire in one frame.
		if (canPressButton0 && pressed0)
		{
			this.OnPressButton0(intensity0);
		}
		if (canPressButton1 && pressed1)
		{
			this.OnPressButton1(intensity1);
		}
		if (canPressButton2 && pressed2)
		{
			this.OnPressButton2(intensity2);
		}
	}

	protected virtual bool OnAccumulateOrder(AccumulatedOrder order)
	{
		return false;
	}

	/// <summary>
	/// During its own kick-off on a regular team, buttons 0 or 2 without button 1 give no
	/// intensity. Otherwise a button counts when its action is possible: 0 for shoot or slide, 1
	/// for pass, and 2 for a ball controller with usable power-ups.
	/// </summary>
	protected virtual bool IHaveIntensity(bool button0, bool button1, bool button2)
	{
		if (this.ControllingBall && this.BasePlayerStateMachine.IsState(this.KickOffState) && this.MyTeam != null && !this.MyTeam.stupidTeam)
		{
			if (button0 || button2)
			{
				if (!button1)
				{
					return false;
				}
			}
		}
		return (button0 && (this.CanShoot() || this.CanSlide())) || (button1 && this.CanPass()) || (button2 && this.ControllingBall && this.MyTeam != null && this.powerUpUIMgr != null && this.powerUpUIMgr.ICanUsePowerUps());
	}

	protected virtual bool StatesWhereICanMoveDirection()
	{
		// Direction is allowed in the penalty state, the kick-off state or the null state, and
		// CancelledMovement vetoes all three.
		return (this.BasePlayerStateMachine.IsState(this.PenaltyState) || this.BasePlayerStateMachine.IsState(this.KickOffState) || this.BasePlayerStateMachine.IsState(null)) && !this.CancelledMovement;
	}

	protected virtual bool StatesWhereICanPressButton0()
	{
		// Blocked during the player's own kick-off on a regular team; the penalty state otherwise
		// always allows it.
		if (this.ControllingBall && this.BasePlayerStateMachine.IsState(this.KickOffState) && this.MyTeam != null && !this.MyTeam.stupidTeam)
		{
			return false;
		}
		return this.CanShoot() || this.BasePlayerStateMachine.IsState(this.PenaltyState) || this.CanSlide();
	}

	public void LookAtBall(float time)
	{
		// The ball's position is flattened to the player's height so the player only yaws.
		// Quaternion.Lerp clamps time to 0-1, and the physics object copies the rotation.
		Vector3 position = this.Ball.transform.position;
		position.y = base.transform.position.y;
		Quaternion to = Quaternion.LookRotation(position - base.transform.position, Vector3.up);
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, to, time);
		this.PhysicGO.transform.rotation = base.transform.rotation;
	}

	protected virtual bool StatesWhereICanPressButton1()
	{
		// Returns false in the field's penalty state, which blocks both passes and player changes
		// there.
		if (this.MyTeam != null && this.MyTeam.Field != null && this.MyTeam.Field.GameStateMachine.IsState(this.MyTeam.Field.penaltyState))
		{
			return false;
		}
		return this.BasePlayerStateMachine.IsState(this.KickOffState) || this.CanPass() || this.CanChangeOfPlayer();
	}

	protected virtual bool StatesWhereICanPressButton2()
	{
		// Outside its own kick-off, button 2 is free when the next shot is not a super shot;
		// otherwise it needs a possible shot or the penalty state. Without a team it returns
		// false.
		bool atOwnKickOff = this.ControllingBall && this.BasePlayerStateMachine.IsState(this.KickOffState) && this.MyTeam != null && !this.MyTeam.stupidTeam;
		return !atOwnKickOff && ((this.MyTeam != null && !this.MyTeam.NextIsSuperShoot) || (this.MyTeam != null && this.MyTeam.NextIsSuperShoot && (this.CanShoot() || this.BasePlayerStateMachine.IsState(this.PenaltyState))));
	}

	/// <summary>
	/// Runs the take or lose handler and records lastControl so that Update does not repeat it.
	/// </summary>
	private void OnSwitchControl()
	{
		switch (this.control)
		{
		case HumanPlayer.CONTROL_TYPE.USER:
			this.OnUserTakeControl();
			break;
		case HumanPlayer.CONTROL_TYPE.IA:
			this.OnUserLostControl();
			break;
		}
		this.lastControl = this.control;
	}

	public void ActivateSelection(bool yes)
	{
		// isANetNPJ players always hide the marker. Selecting removes the OnUnSelected callback so
		// the active marker is not hidden; deselecting reinstalls it so the marker hides when
		// UnSelected is entered.
		if (this.isANetNPJ && this.SelectionUI != null)
		{
			this.SelectionUI.gameObject.SetActive(false);
			return;
		}
		if (this.SelectionUI != null)
		{
			if (this.SelectionUIAnimator == null)
			{
				this.SelectionUIAnimator = this.SelectionUI.GetComponent<Animator>();
			}
			if (yes)
			{
				this.SelectionUI.gameObject.SetActive(yes);
				if (this.SelectionStMachine != null)
				{
					this.SelectionStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("UnSelected"), null);
				}
				this.SelectionUIAnimator.SetBool("Selected", true);
			}
			else
			{
				if (this.SelectionStMachine != null)
				{
					this.SelectionStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("UnSelected"), new BehaviourCallbacks.BehaviourCallback(this.OnUnSelected));
				}
				this.SelectionUIAnimator.SetBool("Selected", false);
			}
		}
	}

	/// <summary>
	/// Swaps using A's saved control. If either player has IgnoreSetControl set, only one side
	/// changes.
	/// </summary>
	public void InterChangeControl(HumanPlayer playerA, HumanPlayer playerB)
	{
		HumanPlayer.CONTROL_TYPE control = playerA.control;
		playerA.SetControl(playerB.control);
		playerB.SetControl(control);
	}

	/// <summary>
	/// Base physics runs first. Then, under the same game-state gate as Update, a USER player with
	/// non-zero movement gets its steering target through OnMove.
	/// </summary>
	public override void FixedUpdate()
	{
		if (this.IsNetPlayer() && !this.NetPlayer.field.IsGameInSameState())
		{
			return;
		}
		base.FixedUpdate();
		if (this.MyTeam == null || this.MyTeam.stupidTeam || !this.MyTeam.Field.GameStateMachine.IsState(this.MyTeam.Field.beginMatchState))
		{
			switch (this.control)
			{
			case HumanPlayer.CONTROL_TYPE.USER:
				if (this.movement.sqrMagnitude > 0f)
				{
					this.OnMove(this.movement);
				}
				break;
			case HumanPlayer.CONTROL_TYPE.IA:
				break;
			}
		}
	}
}
