/*
 * While a player holds the ball, it is kinematic with gravity off. It is snapped to the owner's
 * attach node on entry and on every update, with any leftover velocity cleared.
 */
using UnityEngine;

public class LinkedState : BaseState<FieldBall>
{
	public override void OnBegin(FieldBall Ball, BaseState<FieldBall> fromState)
	{
		Ball.transform.position = Ball.Owner.AttachNode.transform.position;

		// Being kinematic keeps physics from moving the ball, so the per-frame position copy is
		// what carries it along.
		Ball.Body.isKinematic = true;
		Ball.Body.useGravity = false;
	}

	public override void OnUpdate (FieldBall Ball)
	{
		if (Ball != null && Ball.Body != null)
		{
			if (Ball.Body.velocity.sqrMagnitude != 0f)
			{
				Ball.Body.velocity = Vector3.zero;
			}
		}

		Ball.transform.position = Ball.Owner.AttachNode.transform.position;
	}

	public override void OnFixedUpdate (FieldBall Ball)
	{
	}
	
	public override void OnFinish (FieldBall Ball, BaseState<FieldBall> toState)
	{
	}
	
	public override void OnActivateStateMachine (FieldBall Owner)
	{
	}
	
	public override void OnDisactivateStateMachine (FieldBall Owner)
	{
	}
}
