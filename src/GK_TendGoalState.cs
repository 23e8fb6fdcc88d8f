/*
 * Keeps the goalkeeper interposed between the ball and its goal centre, with a factor that grows
 * with the ball's x distance up to AreaDistance. It switches to intercepting once the ball is
 * within half the goal-to-goal distance, or to putting the ball in play if it controls the ball.
 */
using UnityEngine;

public class GK_TendGoalState : BaseState<IAPlayer> 
{
  public GK_TendGoalState()
  {

  }

  public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
  {
  }

  public override void OnActivateStateMachine(IAPlayer Owner)
  {

  }

  public override void OnDisactivateStateMachine(IAPlayer Owner)
  {

  }

  public override void OnUpdate(IAPlayer Owner)
  {
    if (!Owner.BasePlayerStateMachine.IsState(null))
      return;
    Owner.Steering.DisactivateAll();
    Owner.Steering.SetTarget(Owner.Ball.transform.position);
    float ballDistance = Owner.GetBallDistanceInX();
    // Example: AreaDistance 10, ball 30 away and goals 60 apart give 10 / 60 ≈ 0.17; the factor
    // never goes above AreaDistance / DistanceBetweenGoals.
    float factor = Mathf.Min(Owner.MyTeam.AreaDistance, ballDistance) / Owner.MyTeam.Field.DistanceBetweenGoals;
    Owner.Steering.InterposeOn(factor, Owner.MyTeam.MyGoal.Center.transform);

    if (ballDistance < Owner.MyTeam.Field.DistanceBetweenGoals * 0.5f)
    {
      Owner.IA_ST_Machine.SetState(Owner.GKInterceptTheBallState);
    }

    else if (Owner.ControllingBall)
    {
      Owner.IA_ST_Machine.SetState(Owner.GKPutBallInPlay);
    }
  }

  public override void OnFixedUpdate(IAPlayer Owner)
  {
    
  }

  public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
  {
    // Interpose is turned off on exit so that the next state does not keep it running.
    Owner.Steering.InterposeOff();
  }
}
