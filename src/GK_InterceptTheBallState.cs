/*
 * Places the AI goalkeeper while the ball is within half the goal-to-goal distance along x.
 * Farther out, it hands back to tending goal; once it controls the ball, it hands over to putting
 * the ball in play. When a shot is flying, the ball is loose, or the keeper is shooting, and the
 * ball heads toward the goal, the keeper arrives where that heading crosses the goal line, clamped
 * inside the posts. Otherwise it follows the ball's x, scaled toward the centre.
 */
using UnityEngine;

public class GK_InterceptTheBallState : BaseState<IAPlayer> 
{
    bool Shooted;

  public GK_InterceptTheBallState()
  {

  }

  public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
  {
    Owner.Steering.DisactivateAll();
    Owner.Steering.ArriveOn();
    Shooted = false;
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
    Owner.Steering.ArriveOn();

    if (Owner.GetBallDistanceInX() >= Owner.MyTeam.Field.DistanceBetweenGoals * 0.5f)
    {
      Owner.IA_ST_Machine.SetState(Owner.GKTendGoalState);
      return;
    }

    // The aim point is the ball's planar position 0.1 seconds ahead, or 10 units along the
    // carrier's facing when someone holds the ball.
    Vector3 target = Owner.Ball.GetPlanarFuturePosition(0.1f);
    if (Owner.Ball.Owner)
    {
      target = Owner.Ball.transform.position + 10 * Owner.Ball.Owner.transform.forward;
    }

    Vector3 goalPoint = Vector3.zero;

    Vector3 goalPosition = Owner.MyTeam.MyGoal.Center.transform.position;
    Owner.Steering.ArriveOn();

    Vector3 directionBall = target - Owner.Ball.transform.position;
    // A negative dot product means the ball is heading against the goal's forward axis, that is,
    // toward this goal.
    float dotBall = Vector3.Dot(Owner.MyTeam.MyGoal.transform.forward, directionBall);

    // Recomputed every frame: the ball counts as shot only if no teammate holds it and no rival is
    // about to receive it.
    Shooted = Owner.Ball.Shooted() && !Owner.MyTeam.HasPossesion && Owner.MyTeam.OpponentTeam.ReceivingPlayer == null;

    bool intercepting = false;

    if (Shooted || Owner.Ball.Owner == null || Owner.BasePlayerStateMachine.IsState(Owner.ShootToTarget))
    {
      // Vision.Intersect crosses the ball's heading with a line through the goal centre along
      // world x and writes the crossing into goalPoint.
      if(dotBall < 0 && Vision.Intersect(Owner.Ball.transform.position, target, goalPosition, goalPosition + Vector3.right, ref goalPoint))
      {
        Shooted = true;

        Vector3 localTarget = target - Owner.Ball.transform.position;
        localTarget.y = 0;

        Vector3 tendTarget = Owner.MyTeam.MyGoal.transform.position + 1.5f * Owner.MyTeam.MyGoal.transform.forward;
        goalPoint.z = Mathf.Clamp(goalPoint.z, tendTarget.z, tendTarget.z + 0.5f * Owner.MyTeam.MyGoal.transform.forward.z);
        // x is held within the posts. Example: a crossing at x -5 with the post at x 3 becomes -3.
        goalPoint.x = Mathf.Sign(goalPoint.x) * Mathf.Min(Mathf.Abs(goalPoint.x), Mathf.Abs(Owner.MyTeam.MyGoal.PostLeft.transform.position.x));

        Owner.Steering.SetTarget(goalPoint);
        intercepting = true;
      }
    }

    if (!intercepting)
    {
      target = Owner.Ball.transform.position;
      Vector3 forwardA = Owner.transform.forward;
      // The keeper briefly faces the goal's forward axis to measure the ball in a goal-aligned
      // frame, then gets its facing back. A negative local z makes the keeper follow the ball's z;
      // otherwise it holds 1.5 units in front of the goal.
      Owner.transform.forward = Owner.MyTeam.MyGoal.transform.forward;
      Vector3 localPos = Owner.transform.InverseTransformPoint(Owner.Ball.transform.position);
      Owner.transform.forward = forwardA;

      bool isWinning = Owner.MyTeam != null && Owner.MyTeam.OpponentTeam != null && Owner.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA && (Owner.MyTeam.GoalsScored - Owner.MyTeam.OpponentTeam.GoalsScored >= 2);
      // Parses as (Control < 0.6 and an AI-controlled team) or isWinning. Such keepers copy the
      // ball's x, clamped within the posts.
      if (Owner.Control < 0.6f && Owner.MyTeam != null && Owner.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA || isWinning)
      {
        float axisX = Mathf.Sign(target.x) * Mathf.Min(Mathf.Abs(target.x), Mathf.Abs(Owner.MyTeam.MyGoal.PostLeft.transform.position.x));
        Owner.Steering.SetTarget(new Vector3(axisX, 0, localPos.z < 0 ? Owner.Ball.transform.position.z : Owner.MyTeam.MyGoal.transform.position.z + 1.5f * Owner.MyTeam.MyGoal.transform.forward.z));
        goalPoint = Owner.Steering.Target();
      }
      else
      {
        float ballX = Mathf.Abs(target.x);
        float sign = Mathf.Sign(target.x);
        float postX = Mathf.Abs(Owner.MyTeam.MyGoal.PostLeft.transform.position.x);

        float tendX = Mathf.Max(postX, 8.2f - 2 * (1 - Owner.Control));
        // The ball's x is scaled by postX / tendX. Example: postX 3, Control 1 gives tendX 8.2,
        // and a ball at x 6 maps to about 2.2; Control 0.6 gives tendX 7.4 and about 2.4.
        float axisX = sign * (ballX * postX) / tendX;

        axisX = Mathf.Sign(axisX) * Mathf.Min(Mathf.Abs(axisX), Mathf.Abs(Owner.MyTeam.MyGoal.PostLeft.transform.position.x));

        Owner.Steering.SetTarget(new Vector3(axisX, 0, localPos.z < 0 ? Owner.Ball.transform.position.z : Owner.MyTeam.MyGoal.transform.position.z + 1.5f * Owner.MyTeam.MyGoal.transform.forward.z));
        goalPoint = Owner.Steering.Target();
      }
    }

    if (Owner.ControllingBall)
    {
      Owner.IA_ST_Machine.SetState(Owner.GKPutBallInPlay);
      return;
    }
  }

  public override void OnFixedUpdate(IAPlayer Owner)
  {
    
  }

  public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
  {
  }
}
