/*
 * Pulls a ball into its owner's attach node before it counts as held. OnBegin parents the ball to
 * the node, saves its constraints and local start point, and measures its horizontal distance to
 * the node. It also picks a pull length of 0.65 for a goalkeeper who is tackling or in the area,
 * otherwise 0.5. OnUpdate lerps the ball toward the node origin and switches to the held state
 * once it settles. If the ball rises too high, it is freed instead. OnFinish restores the saved
 * constraints.
 */
using UnityEngine;

public class LinkingState : BaseState<FieldBall>
{
	public float Timer;
	public float factor;
	private Vector3 initialPosition = Vector3.zero;

	private RigidbodyConstraints oldConstraints;
	public float InTime;
	private bool GoalKeeperTacklingAnim = false;

	public override void OnBegin(FieldBall Ball, BaseState<FieldBall> fromState)
	{
		oldConstraints = Ball.Body.constraints;

		Ball.transform.parent = Ball.Owner.AttachNode.transform;
		
		Ball.Body.isKinematic = false;


		this.Timer = 0f;

		initialPosition = Ball.transform.localPosition;

		// The distance is from the node's world position to the ball's world position, ignoring
		// height. factor sets the pull speed, and a factor of 0 gives an infinite timer step.
		Vector3 factorvector = Ball.Owner.AttachNode.transform.position - Ball.transform.position;
		factorvector.y = 0f;
		factor = factorvector.magnitude;

		GoalKeeperTacklingAnim = Ball.Owner != null && Ball.Owner.IsGoalKeeper && ((Ball.Owner as IAGoalKeeper).IsTackling || (Ball.Owner as IAGoalKeeper).IsInArea);

		if (GoalKeeperTacklingAnim)
		{
			InTime = 0.65f;
		}
		else
		{
			InTime = 0.5f;
		}
	}

	public override void OnUpdate (FieldBall Ball)
	{
		bool goalKeeperTace = Ball.Owner != null && Ball.Owner.IsGoalKeeper && ((Ball.Owner as IAGoalKeeper).IsTackling || (Ball.Owner as IAGoalKeeper).IsInArea);
		Ball.Body.useGravity = true;
		Ball.Body.angularVelocity = Vector3.zero;
		Ball.Body.velocity = new Vector3(0f,Ball.Body.velocity.y,0f);

		// A local height above 2 counts as bouncing off. In that case the horizontal position is
		// kept as is, and unless the goalkeeper case applies, the ball is freed below.
		bool bouncingRetball = Ball.transform.localPosition.y > 2f;

		Vector3 nextlocalPos = Vector3.Lerp(initialPosition,new Vector3(0f,0f,0f),Timer / InTime);

		if (goalKeeperTace)
		{
			bouncingRetball = false;
			Ball.Body.constraints = RigidbodyConstraints.FreezeAll;
			Ball.Body.velocity = new Vector3(0f,0f,0f);
		}
		else
		{
			nextlocalPos.Set(
				(bouncingRetball?Ball.transform.localPosition.x:nextlocalPos.x),
				Ball.transform.localPosition.y,
				(bouncingRetball?Ball.transform.localPosition.z:nextlocalPos.z));
		}

		Ball.transform.localPosition = nextlocalPos;

		// Closer balls advance faster. For example, at a distance of 4 with 0.02 s frames, Timer
		// grows by 0.1 per frame, so a pull length of 0.5 is reached after 5 frames.
		Timer+= 20f * Time.deltaTime / factor;
		float myDistance = (Ball.Owner.AttachNode.transform.position - Ball.transform.position).sqrMagnitude;

		if (Timer > InTime)
		{
			Ball.Body.velocity*=0.95f;
		}

		// x and z are exactly zero only once Timer reaches InTime, because Lerp clamps its
		// parameter. Linking also needs a vertical speed below 0.01 and a local height of at most
		// 0.21.
		if (nextlocalPos.x == 0f && nextlocalPos.z == 0f)
		{
			if (Mathf.Abs(Ball.Body.velocity.y) < 0.01f)
			{
				if (Ball.transform.localPosition.y <= 0.21f)
				{
					Ball.BallSTMachine.SetState(Ball.LinkedState);
				}
			}
		}

		if (bouncingRetball && !goalKeeperTace)
		{
			Ball.BallSTMachine.SetState(Ball.FreeState);
			Ball.SetOwner(null);
		}
	}
	
	public override void OnFixedUpdate (FieldBall Ball)
	{
	}
	
	public override void OnFinish (FieldBall Ball, BaseState<FieldBall> toState)
	{
		Ball.Body.constraints = oldConstraints;
	}
	
	public override void OnActivateStateMachine (FieldBall Owner)
	{
	}
	
	public override void OnDisactivateStateMachine (FieldBall Owner)
	{
	}
}
