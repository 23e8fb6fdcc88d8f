/*
 * Hands control back to the user once the ball reaches the user's player from someone else. Each
 * frame it compares the ball's previous and current owners and, on that change, switches the
 * game's state machine to its user-interaction state.
 */
using UnityEngine;

public class PMPG_IAInteractionState : BaseState<PassMePleaseGame>
{
	public PMPG_IAInteractionState() { }

	public override void OnBegin (PassMePleaseGame Owner, BaseState<PassMePleaseGame> fromState)
	{
	}

	public override void OnUpdate (PassMePleaseGame Owner )
	{
		FieldBall fb = Owner.Ball;

		if( fb.LastOwner != null && fb.Owner != null && fb.LastOwner != fb.Owner && ( fb.Owner == Owner.player ) )
		{
			Owner.stateMachine.SetState( Owner.UserInteractionState );
		}

	}

	public override void OnFixedUpdate (PassMePleaseGame Owner)
	{
	}

	public override void OnFinish (PassMePleaseGame Owner, BaseState<PassMePleaseGame> toState)
	{
	}

	public override void OnDisactivateStateMachine (PassMePleaseGame Owner)
	{
	}

	public override void OnActivateStateMachine(PassMePleaseGame Owner)
	{
	}

}
