/*
 * Bends the path of a ball that is in flight with its trail showing, pushing it sideways toward
 * the rival goal post farther from the rival keeper. The state waits for the trail to appear, then
 * returns the player to the home state when the trail ends, when a rival holds the ball with no
 * trail, or when the team loses possession. Each frame it takes the ball's position 0.4 seconds
 * ahead, measures its sideways offset from the chosen post, and feeds that offset to
 * Ball.AddEffect.
 */
using UnityEngine;

public class ControlKinesisBallState : BaseState<IAPlayer> 
{
    private IAGoalKeeper RivalGoalKeeper;
    private Goal RivalGoal;
    /// <summary>
    /// Set once the trail has been seen active; after that, the first frame without a trail ends
    /// the state.
    /// </summary>
    private bool started = false;
    private bool changedDirection = false;
    /// <summary>
    /// OnBegin resets this to null so the post is picked once per entry and stays fixed during the
    /// flight.
    /// </summary>
    private Transform SelectedPost = null;
    private bool right = false;
    private bool lastToRight;
    private bool lastBallInRIght;

  public ControlKinesisBallState()
  {

  }

  public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
  {
    Owner.Steering.DisactivateAll();
    // Each exit path in OnUpdate clears InKinesis before it switches to the home state.
    Owner.MyTeam.InKinesis = true;

    RivalGoalKeeper = Owner.MyTeam.OpponentTeam.GoalKeeper;
    RivalGoal = Owner.MyTeam.OpponentTeam.MyGoal;
    started = false;
    SelectedPost = null;
  }

  public override void OnActivateStateMachine(IAPlayer Owner)
  {

  }

  public override void OnDisactivateStateMachine(IAPlayer Owner)
  {

  }

  public override void OnUpdate(IAPlayer Owner)
  {
        if (Owner.Ball.owner != Owner && Owner.Ball.owner != null && !Owner.Ball.TrailEnabled)
      {
        Owner.MyTeam.InKinesis = false;
        Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
     }
    else
    {
      // Nothing is steered until the trail appears, so entering the state before the ball is
      // struck does nothing.
      if (!started && !Owner.Ball.TrailEnabled)
        return;

      else if (!started && Owner.Ball.TrailEnabled)
      {
        started = true;
      }

      else if (started && !Owner.Ball.TrailEnabled)
      {
        Owner.MyTeam.InKinesis = false;
        Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
        return;
      }
    }

    if (!Owner.MyTeam.HasPossesion)
    {
      Owner.MyTeam.InKinesis = false;
      Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
    }

    Vector3 Target = Owner.Ball.FuturePosition(0.4f);

    Vector3 localPostRight = RivalGoal.PostRight.transform.InverseTransformPoint(RivalGoalKeeper.transform.position);
    Vector3 localPostLeft = RivalGoal.PostLeft.transform.InverseTransformPoint(RivalGoalKeeper.transform.position);
    if (SelectedPost == null)
    {
      // Example: the keeper is 1 unit from the left post and 6 from the right post along each
      // post's local x, so right is true and the far (right) post is the aim.
      right = Mathf.Abs(localPostLeft.x) < Mathf.Abs(localPostRight.x);
      SelectedPost = right ? RivalGoal.PostRight : RivalGoal.PostLeft;
    }

    Target.y = SelectedPost.position.y;

    // The post is shifted for one frame only and then restored, so it does not drift by 1.3 ball
    // radii on every update.
    Vector3 aux = SelectedPost.transform.position;

    SelectedPost.transform.position += right ? -SelectedPost.transform.right * (Owner.Ball.radius * 1.3f) : SelectedPost.transform.right * (Owner.Ball.radius * 1.3f);

    Debug.DrawLine(Owner.Ball.transform.position, SelectedPost.transform.position, Color.red);
    Debug.DrawLine(Target, SelectedPost.transform.position, Color.blue);

    // Only the target's sideways offset in the shifted post's frame is kept. Example: a local x of
    // 2 at deltaTime 0.02 gives 2 × 150 × 0.02 = 6.
    Vector3 localVelocity = SelectedPost.InverseTransformPoint(Target);
    localVelocity.y = 0;
    localVelocity.z = 0;

    Vector3 finalVelocity = localVelocity * 150 * Time.deltaTime;

    Vector3 col = Owner.Ball.Body.velocity;

    // The push is negated for teams that are not on the TS_RIGHT side.
    Owner.Ball.AddEffect(Owner.MyTeam.TeamSide == TeamTactics.TEAM_SIDE.TS_RIGHT ? finalVelocity : -finalVelocity);

    SelectedPost.transform.position = aux;

  }

  public override void OnFixedUpdate(IAPlayer Owner)
  {
    
  }

  public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
  {
  }
}
