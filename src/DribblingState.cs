/*
 * Runs an AI player who has the ball. Each frame it leaves for the home state when play stops,
 * possession or control is lost, or a pass goes through; otherwise it tries shots and passes, then
 * moves toward a target. The target starts at the rival goal centre. Once reached, it is replaced
 * by a random spot from the last 30% of the team's support spots. Close to goal, running out of
 * targets or taking too long forces a shot or pass. MakeShoot changes the shared
 * Vision.visionAngle only for its own check and then restores it.
 */
using UnityEngine;

public class DribblingState : BaseState<IAPlayer> 
{
    public Transform target;
    
    int numTargets;
   /// <summary>
   /// Advances only while the player is within 8 units of the rival goal along its local z, and
   /// resets after each forced attempt.
   /// </summary>
   float timer = 0;
   float MaxTime = 2;
   /// <summary>
   /// Counts the target arrivals still allowed; UpdateTarget lowers it, and once it reaches 0 every
   /// frame near goal forces an attempt.
   /// </summary>
   int maxTargets = 2;
    /// <summary>
    /// Marks the edge of a threat so that the 50% pass roll happens once per threat, not on every
    /// threatened frame.
    /// </summary>
    bool inThreathening;
    bool nextIsSupportPoint;

  public DribblingState()
  {

  }

  public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
  {
    maxTargets = 2;
   
    Owner.Steering.ArriveOn();
    Owner.Steering.WallAvoidanceOn();
    Owner.Steering.ObstacleAvoidanceOn();
    Owner.Steering.SeparationOff();
    Owner.Steering.PursuitOff();
    Owner.Steering.SeekOff();
    target = Owner.MyTeam.OpponentTeam.MyGoal.Center;
    timer = 0;
    nextIsSupportPoint = true;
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
   
    // Acts only when the base player state machine holds no state.
    if (!Owner.BasePlayerStateMachine.IsState(null))
      return;

    Owner.Steering.ArriveIsOn();
    Vector3 localPosition = Owner.MyTeam.OpponentTeam.MyGoal.transform.InverseTransformPoint(Owner.transform.position);
    // The distance is the absolute local z from the rival goal, so only depth toward the goal
    // counts.
    float distanceToGoal = Mathf.Abs(localPosition.z);

    if (!Owner.MyTeam.HasPossesion)
    {
      Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
      return;
    }

    if (!Owner.ControllingBall)
    {
      Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
      return;
    }

    if (Owner.MyTeam != null && Owner.MyTeam.NextIsSuperShoot)      
      MakeShoot(Owner, true);

    else if (distanceToGoal < Owner.MinDistToShootToGoal)
    {
        // Inside the minimum shooting distance a shot is tried first, and a pass only if no shot
        // is taken. A pass ends the state; a shot does not.
        if (MakeShoot(Owner));
        else if (Owner.PassToBestPlayer(true))
        {
            Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
            return;
        }
    }
    else if (Owner.IsThreatened)
    {
        if (Owner.PassToBestPlayer(false))
        {
            Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
            return;
        }
    }


    // True when the player is nearer the goal than the rival keeper along the goal's forward axis.
    bool insideGoal = Owner.MyTeam.OpponentTeam.MyGoal.transform.InverseTransformPoint(Owner.transform.position).z < Owner.MyTeam.OpponentTeam.MyGoal.transform.InverseTransformPoint(Owner.MyTeam.OpponentTeam.GoalKeeper.transform.position).z;

    if (Owner.IsThreatened && !inThreathening)
    {
      float passRoll = Random.RandomRange(0f, 1f);
      if (passRoll > 0.5f)
        Owner.PassToBestPlayer(false);
      inThreathening = true;
    }
    else if (inThreathening && !Owner.IsThreatened)
    {
      inThreathening = false;
    }

    // && binds tighter than ||. A shot is tried between the min and max distances, when the player
    // is past the keeper, or for a super shot within 20 units.
    if ((distanceToGoal < Owner.MaxDistToShootToGoal && 
      distanceToGoal > Owner.MinDistToShootToGoal ||
       insideGoal ||
      Owner.MyTeam.NextIsSuperShoot && distanceToGoal < 20))
    {
      MakeShoot(Owner);
    }

    if (
      Owner.MyTeam != null &&
      Owner.MyTeam.OpponentTeam != null &&
      Owner.MyTeam.OpponentTeam.MyGoal != null)
    {
      if (Owner.MyTeam.OpponentTeam.MyGoal.transform.InverseTransformPoint(Owner.transform.position).z < 8)
      {
        timer += Time.deltaTime;
        // Example: with MaxTime 2 and deltaTime 0.02, about 100 frames within the 8-unit band
        // trigger a forced attempt.
        if (timer > MaxTime || maxTargets <= 0)
        {
          maxTargets = 0;
          // A forced shot accepts any angle. If no shot is possible, a pass is tried, and a
          // successful pass retargets steering to the rival team's transform.
          if (!MakeShoot(Owner, true))
            if (Owner.PassToBestPlayer(true))
              Owner.Steering.SetTarget(Owner.MyTeam.OpponentTeam.transform.position);
          timer = 0;
        }
      }
    }


    UpdateTarget(Owner);

    Owner.Steering.SetTarget(target.transform.position);

  }

  /// <summary>
  /// Returns true when a shot was fired. The vision angle is widened to 360 when forced and
  /// restored on both paths. CanShootToGoal writes the aim point into correctShootTarget.
  /// </summary>
  public bool MakeShoot(IAPlayer Owner, bool force = false)
  {
    bool itShooted = false;
    float previousAngle = Vision.visionAngle;
    Vision.visionAngle = !force ? Owner.AngleToShoot : 360;
    Vector3 correctShootTarget = Vector3.zero;
    if (Owner.CanShoot() && Owner.MyTeam.CanShootToGoal(Owner.MyTeam.OpponentTeam.MyGoal.transform.position, Owner, ref correctShootTarget, Owner.RadiusRayToShoot))
    {
      // The lift is the ball collider radius plus a random amount between MinYForce and MaxYForce.
      // The speed is random from 14 (18 for a super shot) up to GetFinalShootingForce.
      float up = (Owner.Ball.Collider as SphereCollider).radius + Random.Range(Owner.MinYForce, Owner.MaxYForce);
      float forceToShoot = Random.Range(Owner.MyTeam.NextIsSuperShoot ? 18 : 14, Owner.GetFinalShootingForce());
      Vector3 shootVel = (correctShootTarget - Owner.Ball.transform.position).normalized * forceToShoot + Vector3.up * up;
      float timeToShoot = 0;

      // Each component is rounded to two decimals, for example 3.14159 becomes 3.14.
      shootVel.x = Mathf.Round(shootVel.x * 100) / 100;
      shootVel.y = Mathf.Round(shootVel.y * 100) / 100;
      shootVel.z = Mathf.Round(shootVel.z * 100) / 100;

      int superShootIndex = 0;
      SuperShootData superShootRnd = Owner.GetRandomSuperShoot(ref superShootIndex);

      // Network players send the shot as a command; other players shoot locally with the same
      // velocity and super shot index.
      if (Owner.IsNetPlayer())
      {
        Owner.NetPlayer.CmdShoot(shootVel, Owner.MyTeam.NextIsSuperShoot, superShootIndex);

      }
      else
      {
        Owner.Shoot(shootVel, superShootIndex);

      }

      itShooted = true;
    }

    Vision.visionAngle = previousAngle;
    return itShooted;
  }
  
  
  /// <summary>
  /// Runs the same angle and CanShootToGoal checks as MakeShoot, but fires nothing.
  /// </summary>
  public bool TestShoot(IAPlayer Owner, bool force = false)
  {
    bool itShooted = false;
    float previousAngle = Vision.visionAngle;
    Vision.visionAngle = !force ? Owner.AngleToShoot : 360;
    Vector3 correctShootTarget = Vector3.zero;
    if (Owner.CanShoot() && Owner.MyTeam.CanShootToGoal(Owner.MyTeam.OpponentTeam.MyGoal.transform.position, Owner, ref correctShootTarget, Owner.RadiusRayToShoot))
    {
      itShooted = true;
    }

    Vision.visionAngle = previousAngle;
    return itShooted;
  }

  /// <summary>
  /// Arriving uses up a target and clears it. A new one is then drawn from the last 30% of
  /// SupportSpots. Example: Count 10 gives Random.Range(7, 10), which picks index 7, 8 or 9. At
  /// least one support spot is needed.
  /// </summary>
  void UpdateTarget(BasePlayer owner)
  {
    if (owner.Steering.AtTarget())
    {
      maxTargets--;
      target = null;
    }

    if (target == null)
    {
            target = owner.MyTeam.SupportSpots[Random.Range((int)(owner.MyTeam.SupportSpots.Count * 0.7f), owner.MyTeam.SupportSpots.Count)].transform;
    }
  }

  public override void OnFixedUpdate(IAPlayer Owner)
  {
    
  }

  public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
  {
    
  }
}
