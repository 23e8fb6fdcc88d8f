/*
 * Team state with every hook empty: entering it, updating, finishing or toggling the machine does
 * nothing, so while it is current the team machine does no work through it.
 */
using UnityEngine;



public class TeamKickOffState : BaseState<Team>
{
	public TeamKickOffState()
	{
	}

	
	public override void OnBegin(Team Owner, BaseState<Team> fromState)
	{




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
