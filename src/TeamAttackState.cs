/*
 * Team state whose only action is on entry: it applies tactic "A" to the team's waiting players,
 * and every other hook is empty.
 */
using UnityEngine;



public class TeamAttackState : BaseState<Team>
{
	public TeamAttackState()
	{
	}

	
	public override void OnBegin(Team Owner, BaseState<Team> fromState)
	{

		// Runs once per entry into the state, not per frame.
		Owner.ApplyTacticToWaitingPlayers ("A");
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
