/*
 * On entry to this team state, the receiving, controlling, supporting and not-supporting player
 * references are cleared, then tactic "D" is applied to waiting players; the other hooks do
 * nothing.
 */
using UnityEngine;



public class TeamDefenseState : BaseState<Team>
{
	public TeamDefenseState()
	{
	}

	
	public override void OnBegin(Team Owner, BaseState<Team> fromState)
	{
		Owner.ReceivingPlayer = null;
		Owner.ControllingPlayer = null;
		Owner.SupportingPlayer = null;
		Owner.NotSupportingPlayer = null;
		Owner.ApplyTacticToWaitingPlayers ("D");

		if(Owner.SupportingPlayer)
		{
			// The as cast yields null for a supporter that is not an IAFieldPlayer, and such a
			// supporter is left alone.
			IAFieldPlayer SPlayer = Owner.SupportingPlayer as IAFieldPlayer;
			
			if(SPlayer != null)
				SPlayer.IA_ST_Machine.SetState(SPlayer.gotoHomeState);	
		}

	}
	
	public override void OnActivateStateMachine(Team Owner)
	{
	}
	
	public override void OnDisactivateStateMachine(Team Owner)
	{
	
	}
	
	//Update the FSM
	public override void OnUpdate(Team Owner)
	{
		

		
	}

	public override void OnFixedUpdate(Team Owner)
	{
		

	}
	
	public override void OnFinish(Team Owner, BaseState<Team> toState)
		
	{
		
	}
}
