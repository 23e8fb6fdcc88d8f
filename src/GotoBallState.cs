/*
 * Chooses each frame whether an AI player keeps chasing the ball, dribbles, waits, tends goal or
 * goes home. When the rival keeper holds the ball in its area, the player roams to random points
 * just outside that area. When the ball is loose or held by a rival, it runs to a point half a
 * second ahead of the ball and may slide at the carrier. The keeper-holding condition is stored at
 * the end of each frame so a change can be detected on the next one.
 */
using UnityEngine;

public class GotoBallState : BaseState<IAPlayer> 
{
  /// <summary>
  /// Holds the previous frame's value of whether the rival keeper holds the ball in its area; a
  /// change forces a new roaming point.
  /// </summary>
  private bool lastGoalKeeperControlBallAndInArea;

  public GotoBallState()
  {

  }

  public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
  {
    Owner.Steering.WallAvoidanceOn();
    Owner.Steering.ObstacleAvoidanceOn();
    Owner.Steering.SeparationOff();
    Owner.Steering.PursuitOff();
    Owner.Steering.SeekOff();
    Owner.Steering.ArriveOn();
  }

  public override void OnActivateStateMachine(IAPlayer Owner)
  {

  }

  public override void OnDisactivateStateMachine(IAPlayer Owner)
  {

  }

  public override void OnUpdate(IAPlayer Owner)
  {
    if (!Owner.MyTeam.Field.GameOn)
    {
      Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
      return;
    }

    if (!Owner.BasePlayerStateMachine.IsState(null))
      return;


    // The team's controlling player does nothing here until it actually has the ball.
    if (Owner == Owner.MyTeam.ControllingPlayer && !Owner.ControllingBall)
      return;

    if (Owner.IsGoalKeeper && Owner.Ball.owner != null && Owner.Ball.owner != Owner)
    {
      Owner.IA_ST_Machine.SetState(Owner.GKTendGoalState);
      return;
    }

    // The chase point is the ball position plus half a second of planar velocity, at height 1.
    // Example: velocity (4, 0, 2) at (10, 0, 5) gives (12, 1, 6).
    Vector3 target = Owner.Ball.PlanarVelocity * 0.5f;
    target.y = 0;
    target += Owner.Ball.transform.position;
    target.y = 1;
   
    
    // When a teammate keeper holds the ball while the team defends, the player switches to
    // waiting; the code below still runs this frame.
    if (Owner != null && Owner.Ball.Owner != null && Owner.MyTeam == Owner.Ball.Owner.MyTeam 
            && Owner.Ball.Owner.IsGoalKeeper 
            && Owner.MyTeam.TeamStateMachine.IsState(Owner.MyTeam.DefenseState))
    {
      Owner.IA_ST_Machine.SetState(Owner.waitState);
    }

    else if (Owner.ControllingBall)
    {
      Owner.IA_ST_Machine.SetState(Owner.DribblingState);
      return;
    }

    else if (Owner.Ball.Owner != null && Owner.Ball.Owner != Owner && Owner.Ball.Owner.MyTeam == Owner.MyTeam && Owner != Owner.MyTeam.ClosestPlayerInFrontOfBall)
    {
      Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
      return;
    }

    else if (Owner.MyTeam.ClosestPlayerInFrontOfBall != null && Owner == Owner.MyTeam.ClosestPlayerInFrontOfBall && Owner.MyTeam.TeamStateMachine.IsState(Owner.MyTeam.DefenseState))
    {
      // The defending closest player gives up the chase once it is more than 7 units from its home
      // region.
      float distAux = (Owner.transform.position - Owner.HomeRegion.transform.position).magnitude;

      if (distAux > 7)
      {
        Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
        return;
      }
    }
    else if (!Owner.IsGoalKeeper && Owner != Owner.MyTeam.ClosestPlayerInFrontOfBall && Owner != Owner.MyTeam.ClosestPlayerToBall && Owner != Owner.MyTeam.ReceivingPlayer)
    {
      Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
      return;
    }
    
    
    bool goalKeeperControlBallAndInArea = Owner.MyTeam.OpponentTeam.GoalKeeper != null && Owner.MyTeam.OpponentTeam.GoalKeeper.ControllingBall && Owner.MyTeam.OpponentTeam.GoalKeeper.IsInArea;
    if (Owner.Ball.Owner != null && goalKeeperControlBallAndInArea && Owner.MyTeam != Owner.Ball.Owner.MyTeam)
    {
      // A new roaming point is chosen on arrival, or on the first frame the keeper starts holding
      // the ball.
      if (Owner.Steering.AtTarget() || lastGoalKeeperControlBallAndInArea != goalKeeperControlBallAndInArea)
      {
        // The integer RandomRange excludes its upper bound, so x ranges from -6 to 5 and z from 1
        // to 4 beyond AreaDistance.
        int axisXTarget = Random.RandomRange(-6, 6);
        int axisZTarget = Random.RandomRange(1, 5);
        Owner.Steering.SetTarget(Owner.MyTeam.OpponentTeam.MyGoal.transform.position + Owner.MyTeam.OpponentTeam.MyGoal.transform.forward * (Owner.MyTeam.AreaDistance + axisZTarget) + Vector3.right * axisXTarget);
        lastGoalKeeperControlBallAndInArea = Owner.MyTeam.OpponentTeam.GoalKeeper.ControllingBall && Owner.MyTeam.OpponentTeam.GoalKeeper.IsInArea;
      }
    }
    else if (Owner.Ball.Owner == null || Owner.Ball.Owner != null && Owner.MyTeam != Owner.Ball.Owner.MyTeam)
    {
      // When the carrier is moving and this player is behind the ball in the ball's frame, the
      // target moves 2 units along the player's right or left, chosen by which side of the ball it
      // is on.
      if (Owner.Ball.Owner && Owner.Ball.PlanarVelocity.sqrMagnitude != 0)
      {
        var localPos = Owner.Ball.transform.InverseTransformPoint(Owner.transform.position);
        if (localPos.z < 0)
        {
          Vector3 a = localPos.x > 0 ? Owner.transform.right : -Owner.transform.right;
          target += 2 * a;
        }
      }

      Owner.Steering.SetTarget(target);

      Vector3 local = Owner.Ball.transform.position - Owner.transform.position;
      local.y = 0;
      float angle = Vector3.Angle(Owner.transform.forward, local);

      bool isInArea = Owner.Ball.Owner != null && (!Owner.Ball.Owner.IsGoalKeeper || (Owner.Ball.Owner.IsGoalKeeper && !((Owner.Ball.Owner as IAGoalKeeper).IsInArea)));

      bool attacking = false;

      // A slide is considered only if the carrier is rival, within the squared attack distance,
      // and either not sliding or frozen.
      if (Owner.Ball.Owner != null)
        if (!Owner.Ball.Owner.BasePlayerStateMachine.IsState(Owner.Ball.Owner.SlidingState) || Owner.Ball.Owner.IsFrozen)
          if (Owner.CanSlide() && Owner.Ball.Owner.MyTeam != Owner.MyTeam && Owner.DistanceSQRToBall < Owner.DistanceSQRToAttackToEnemies)
          {
            attacking = true;
            bool slid = false;

            //Slide Ball carrier (Predict enemy position)
            if (angle <= 50 || Owner.Ball.Owner.IsFrozen)
            {
              Vector3 local2 = Owner.Ball.Owner.transform.InverseTransformPoint(Owner.transform.position);
              if (local2.z > Owner.Collider.radius)
              {
                Owner.Steering.ObstacleAvoidanceOff();

                if (Owner.IsNetPlayer())
                {
                  Owner.NetPlayer.CmdSlide(Owner.ForceToAttackToEnemies, Owner.Ball.GetPlanarFuturePosition(Owner.PredictionToAttackToEnemies));
                }
                else
                {
                  Owner.Slide(Owner.ForceToAttackToEnemies, Owner.Ball.GetPlanarFuturePosition(Owner.PredictionToAttackToEnemies));
                }

                slid = true;
              }
            }

            // If the angle check gave no slide, a carrier near a wall is still slid at.
            if (!slid && Owner.Ball.owner != Owner && Owner.MyTeam != null && Owner.MyTeam.Field != null && Owner.MyTeam.Field.IsNearFromWall(Owner.Ball.owner.transform.position))
            {
              Owner.Steering.ObstacleAvoidanceOff();

              if (Owner.IsNetPlayer())
              {
                 Owner.NetPlayer.CmdSlide(Owner.ForceToAttackToEnemies, Owner.Ball.GetPlanarFuturePosition(Owner.PredictionToAttackToEnemies));
              }
              else
              {
                Owner.Slide(Owner.ForceToAttackToEnemies, Owner.Ball.GetPlanarFuturePosition(Owner.PredictionToAttackToEnemies));
              }
            }
          }

      // Sliding turns obstacle avoidance off, so it is turned back on whenever no attack was
      // attempted this frame.
      if (!attacking)
      {
        Owner.Steering.ObstacleAvoidanceOn();
      }

    }
    else
    {
      Owner.IA_ST_Machine.SetState(Owner.waitState);
    }

    lastGoalKeeperControlBallAndInArea = Owner.MyTeam.OpponentTeam.GoalKeeper != null && Owner.MyTeam.OpponentTeam.GoalKeeper.ControllingBall && Owner.MyTeam.OpponentTeam.GoalKeeper.IsInArea;

  }

  public override void OnFixedUpdate(IAPlayer Owner)
  {
    
  }

  public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
  {

  }
}
