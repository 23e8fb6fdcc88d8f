/*
 * Steers an AI player back to its home region and picks its next state. Entry turns on arrive and
 * both avoidances and turns off pursuit and seek, unless the base player machine is in kick-off,
 * which then takes over alone. Each update keeps separation from the ball owner while the team has
 * the ball and drops steering while play is stopped. Once the base machine is idle, it hands over
 * to dribbling, going to the ball or waiting at home.
 */
using UnityEngine;

public class GotoHomeState : BaseState<IAPlayer>
{
    #region Variables

    private bool LastGameOn;
    #endregion

    #region Main Methods

    public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
    {
        // Kick-off is run by the base player machine, so the AI machine is set to null first and
        // no AI state runs alongside it; kick-off is then set again.
        if (Owner.BasePlayerStateMachine.IsState(Owner.KickOffState))
        {
            Owner.IA_ST_Machine.SetState(null);
            Owner.BasePlayerStateMachine.SetState(Owner.KickOffState);
            return;
        }

        Owner.Steering.ArriveOn();
        Owner.Steering.WallAvoidanceOn();
        Owner.Steering.ObstacleAvoidanceOn();

        Owner.Steering.PursuitOff();
        Owner.Steering.SeekOff();
    }

    public override void OnActivateStateMachine(IAPlayer Owner)
    {

    }

    public override void OnDisactivateStateMachine(IAPlayer Owner)
    {

    }

    public override void OnUpdate(IAPlayer Owner)
    {
        // Returns with no change for a player with no team, a team flagged stupidTeam, or the
        // team's receiving player.
        if (Owner.MyTeam == null || Owner.MyTeam.stupidTeam || Owner == Owner.MyTeam.ReceivingPlayer) return;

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

        if (!Owner.MyTeam.Field.GameOn)
        {
            // Recording false below is what makes the resume check further down fire once and
            // switch these behaviours back on.
            Owner.Steering.ArriveOff();
            Owner.Steering.WallAvoidanceOff();
            Owner.Steering.ObstacleAvoidanceOff();
            LastGameOn = false;
            return;
        }
        if (Owner.Steering.AtTarget() && Owner.IsGoalKeeper)
        {
            Owner.IA_ST_Machine.SetState(Owner.GKTendGoalState);
            return;
        }

        if (Owner.HomeRegion != null)
        {
            Owner.Steering.ArriveOn();
            Owner.Steering.SetTarget(Owner.HomeRegion.transform.position);
        }

        // Only true on the first update after play resumes, since the off branch above records
        // false.
        if (LastGameOn != Owner.MyTeam.Field.GameOn)
        {
            Owner.Steering.ArriveOn();
            Owner.Steering.WallAvoidanceOn();
            Owner.Steering.ObstacleAvoidanceOn();
        }

        LastGameOn = Owner.MyTeam.Field.GameOn;

        if (Owner.BasePlayerStateMachine.IsState(null))
        {
            if (Owner.MyTeam != null)
            {
                Owner.Steering.SetTarget(Owner.HomeRegion.transform.position);

                if (Owner.ControllingBall)
                {
                    Owner.IA_ST_Machine.SetState(Owner.DribblingState);
                    return;
                }
                else if (Owner.MyTeam.ClosestPlayerToBall == Owner && Owner.MyTeam.ClosestPlayerToBall != Owner.Ball.Owner && Owner.MyTeam.ReceivingPlayer != Owner.MyTeam.ClosestPlayerToBall)
                {
                    // The closest player heads for the ball only when it is loose, held by itself
                    // or held by the other team; when a teammate holds it, the method returns and
                    // the player stays in this state.
                    if (Owner.Ball.Owner == null || Owner.Ball.Owner == Owner || Owner.MyTeam != Owner.Ball.owner.MyTeam)
                        Owner.IA_ST_Machine.SetState(Owner.gotoBallState);

                    return;
                }
                else if (Owner.Steering.AtTarget())
                {
                    Owner.IA_ST_Machine.SetState(Owner.waitState);
                    return;
                }
            }
        }
    }

    public override void OnFixedUpdate(IAPlayer Owner)
    {

    }

    public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
    {
    }

    #endregion

    #region Methods

    #endregion
}
