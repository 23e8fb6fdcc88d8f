/*
 * Judges each pass the user makes. Once the ball leaves the user's player for a new owner, the
 * pass counts as correct only if the receiver is the first entry of the game's players-to-pass-to
 * list. Either way, the state machine then returns to the AI state.
 */
using UnityEngine;

public class PMPG_UserInteractionState : BaseState<PassMePleaseGame>
{
	public PMPG_UserInteractionState() { }

	public override void OnBegin (PassMePleaseGame Owner, BaseState<PassMePleaseGame> fromState)
	{
	}

	public override void OnUpdate (PassMePleaseGame Owner )
	{
		FieldBall fb = Owner.Ball;

		if( fb.LastOwner != null && fb.Owner != null && fb.LastOwner != fb.Owner && fb.LastOwner == Owner.player )
		{
			HumanFieldPlayer pass = Owner.ToPassPlayer [0];
			if (fb.Owner == pass) {
				Owner.OnOK ();
			} else {
				Owner.OnFail ();
			}
			Owner.stateMachine.SetState( Owner.IAInteractionState );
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
