/*
 * Holds an AI player in place between moves and decides when it should act. Steering is switched
 * off on entry and on exit. While play is on and the base player machine is idle, each update sets
 * separation from the ball owner, sends goalkeepers to tend goal and ball controllers to dribble,
 * and wanders in attack or otherwise faces the ball. Distance-to-home checks then choose between
 * going home and going to the ball.
 */
using UnityEngine;

public class WaitState : BaseState<IAPlayer>
{
    #region Variables
    #endregion

    #region Main Methods

    public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
    {
        Owner.Steering.DisactivateAll();
    }

    public override void OnActivateStateMachine(IAPlayer Owner)
    {

    }

    public override void OnDisactivateStateMachine(IAPlayer Owner)
    {

    }

    public override void OnUpdate(IAPlayer Owner)
    {
        // Stopped play always sends the player home, before any other check.
        if (!Owner.MyTeam.Field.GameOn)
        {
            Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
            return;
        }
        if (!Owner.BasePlayerStateMachine.IsState(null)) return;

        if (Owner.MyTeam.Field.GameOn)
        {
            if (Owner.MyTeam.HasPossesion)
            {
                Owner.Steering.SeparationOn();
                if (Owner.Steering.SeparationMembers.IndexOf(Owner.Ball.owner) < 0)
                {
                    Owner.Steering.SeparationMembers.Clear();
                    Owner.Steering.SeparationMembers.Add(Owner.Ball.owner);
                }
            }
            else
            {
                Owner.Steering.SeparationOff();
            }

            if (Owner.IsGoalKeeper)
            {
                Owner.IA_ST_Machine.SetState(Owner.GKTendGoalState);
                return;
            }
            if (Owner.ControllingBall)
            {
                Owner.IA_ST_Machine.SetState(Owner.DribblingState);
                return;
            }
            if (Owner.MyTeam.TeamStateMachine.IsState(Owner.MyTeam.AttackState))
            {
                if (!(Owner is IAGoalKeeper || Owner is IAGoalKeeper))
                    Owner.Steering.WanderOn();
            }
            else
            {
                if (Owner.MyTeam.TeamStateMachine.IsState(Owner.MyTeam.DefenseState))
                {
                    // In defense, when the team's own goalkeeper holds the ball, a player within 6
                    // units of home (squared distance under 36) wanders and one farther away heads
                    // home; either way the update ends.
                    if (Owner.Ball.Owner != null && Owner.Ball.Owner.IsGoalKeeper && Owner.MyTeam == Owner.Ball.Owner.MyTeam)
                    {
                        if ((Owner.transform.position - Owner.HomeRegion.transform.position).sqrMagnitude < 36)
                            Owner.Steering.WanderOn();
                        else
                            Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);

                        return;
                    }
                }

                Owner.LookAtBall(5 * Time.deltaTime);
            }

            float homeMagnitude = (Owner.transform.position - Owner.HomeRegion.transform.position).magnitude;

            // The first matching branch wins: for example, a non-receiving player 3 units from
            // home has squared distance 9, which is over 1, so it goes home. In defense, a player
            // near home that is the closest in front of the ball goes to it.
            if ((Owner.transform.position - Owner.HomeRegion.transform.position).sqrMagnitude > 1 && Owner != Owner.MyTeam.ReceivingPlayer)
                Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
            else if (Owner.MyTeam.TeamStateMachine.IsState(Owner.MyTeam.DefenseState) && homeMagnitude > 5 && Owner.MyTeam.ClosestPlayerInFrontOfBall != Owner)
                Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
            else if (Owner.MyTeam.TeamStateMachine.IsState(Owner.MyTeam.DefenseState) && Owner.MyTeam.ClosestPlayerInFrontOfBall == Owner)
                Owner.IA_ST_Machine.SetState(Owner.gotoBallState);
        }
        else
        {
            Owner.Steering.WanderOff();
        }
    }

    public override void OnFixedUpdate(IAPlayer Owner)
    {

    }

    public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
    {
        Owner.Steering.DisactivateAll();
    }

    #endregion

    #region Methods

    #endregion
}
