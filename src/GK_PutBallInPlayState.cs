/*
 * Turns the goalkeeper toward the best receiver over half a second, then passes and returns to
 * tending goal. If a different receiver has become best by then, it picks again and turns again.
 * cancelRotation is set in OnBegin and cleared in OnFinish around the turn.
 */
using UnityEngine;

public class GK_PutBallInPlayState : BaseState<IAPlayer> 
{
  public float time;
  Quaternion finalquat;
  Quaternion initial;
  private BasePlayer toPassPlayer;
  private Vector3 toPassPosition;

  public GK_PutBallInPlayState()
  {

  }

  public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
  {
    Owner.Steering.DisactivateAll();
    (Owner as IAGoalKeeper).cancelRotation = true;
    SelectPlayer(Owner);
  }

  void SelectPlayer(IAPlayer Owner)
  {
    initial = Owner.transform.rotation;
    time = 0;
    // toPassPosition is filled by reference; a receiver must come back, because the next line
    // reads its position.
    toPassPlayer = Owner.GetBestPlayerForGoalKeeper(ref toPassPosition, Owner.PassPrediction, Owner.PassCheckRadius);
    Vector3 dir = toPassPlayer.transform.position - Owner.transform.position;
    dir.y = 0;

    finalquat = Quaternion.LookRotation(dir, Vector3.up);

  }

  public override void OnActivateStateMachine(IAPlayer Owner)
  {

  }

  public override void OnDisactivateStateMachine(IAPlayer Owner)
  {

  }

  public override void OnUpdate(IAPlayer Owner)
  {
    // Slerp runs from the facing captured at selection, so choosing again restarts the turn from
    // the current rotation.
    Owner.PhysicGO.transform.rotation = Quaternion.Slerp(initial, finalquat, time);
    Owner.transform.rotation = Owner.PhysicGO.transform.rotation;

    // time rises by 2 per second; at deltaTime 0.02 it passes 1 on the 26th frame.
    time += 2 * Time.deltaTime;
    if (time > 1 && Owner.CanPass() && toPassPlayer != null)
    {
      BasePlayer passPlayer = Owner.GetBestPlayerForGoalKeeper(ref toPassPosition, Owner.PassPrediction, Owner.PassCheckRadius);
      if (passPlayer != toPassPlayer)
      {
        SelectPlayer(Owner);
      }
      else
      {
        // A squared distance of 200 is about 14.1 units; farther receivers get a high pass.
        PassToTarget.PASS_TYPE passType = (toPassPosition - Owner.transform.position).sqrMagnitude > 200 ? PassToTarget.PASS_TYPE.HIGH : PassToTarget.PASS_TYPE.LOW;
        Owner.PassTo(toPassPlayer, toPassPosition, passType);
        toPassPlayer = null;

        Owner.IA_ST_Machine.SetState(Owner.GKTendGoalState);
      }
    }
  }

  public override void OnFixedUpdate(IAPlayer Owner) 
  {
  }

  public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
  {
    (Owner as IAGoalKeeper).cancelRotation = false;
  }
}
