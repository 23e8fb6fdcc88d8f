/*
 * Moves a player to TargetPosition to meet the ball, then turns it toward the ball on arrival.
 * OnBegin saves the steering status and switches to arrive with obstacle and wall avoidance. Each
 * OnUpdate exits early during a slide and drops out when frozen. It ends the state once anyone
 * owns the ball, counting a completed pass for the receiver. If the ball looks unreachable, it
 * sets PassFailed and seeks the ball directly.
 */
using UnityEngine;

//--------------------------------------------------
// Class
public class InterceptTheBall : BaseState<BasePlayer> {

    //-------------------------------------------------
    // Properties
    public Vector3 TargetPosition = Vector3.zero;
    protected int SteeringStatus;

    private float lastDistanceToBall;
    private Quaternion ToBallRotation;
    private Quaternion InitialRotation;
    private float timer;

    public bool PassFailed;

    //--------------------------------------------------
    // Callback functions

    public override void OnBegin(BasePlayer Owner, BaseState<BasePlayer> fromState) {
        SteeringStatus = Owner.Steering.GetStatus();
        Owner.Steering.DisactivateAll();
        Owner.Steering.SeekOff();
        Owner.Steering.ArriveOn();
        Owner.Steering.ObstacleAvoidanceOn();
        Owner.Steering.WallAvoidanceOn();

        Vector3 toPreTarget = TargetPosition - Owner.transform.position;

        // Aims one collider radius short along the approach, so the player's edge rather than
        // centre reaches the target. Example: radius 0.5 and target 4 ahead gives an aim point 3.5
        // ahead.
        Owner.Steering.SetTarget(TargetPosition - toPreTarget.normalized * Owner.Collider.radius);
        // Squared distance from the target to the ball; OnUpdate compares each frame's value with
        // the last to see whether the ball is moving away.
        lastDistanceToBall = (TargetPosition - Owner.Ball.transform.position).sqrMagnitude;
        InitialRotation = Owner.transform.rotation;

        Vector3 toball = Owner.Ball.transform.position - Owner.transform.position;
        toball.y = 0;
        ToBallRotation = Quaternion.LookRotation(toball.normalized, Vector3.up);

        if (Quaternion.Dot(Owner.transform.rotation, ToBallRotation) < 1)
            ToBallRotation = new Quaternion(-ToBallRotation.x, -ToBallRotation.y, -ToBallRotation.z, -ToBallRotation.w);
        
        timer = 0;

        PassFailed = false;

    }

    public override void OnActivateStateMachine(BasePlayer Owner) {}

    public override void OnDisactivateStateMachine(BasePlayer Owner) {}

    public override void OnUpdate(BasePlayer Owner) {


        if (Owner.BasePlayerStateMachine.IsState(Owner.SlidingState))
            return;

        // A frozen player abandons the interception. If it was the receiver, ReceivingPlayer is
        // cleared, and a pass counts only if it already holds the ball.
        if (Owner.IsFrozen) {
            Owner.BasePlayerStateMachine.SetState(null);
            if (Owner.MyTeam.ReceivingPlayer == Owner) {
                if (Owner.Ball.Owner == Owner)
                    Owner.MyTeam.teamStadistics.Passes++;

                Owner.MyTeam.ReceivingPlayer = null;
            }
            return;
        }


        Vector3 toball = Owner.Ball.transform.position - TargetPosition;
        toball.y = 0;
        float distanceToBallsq = toball.sqrMagnitude;
        Vector3 toTarget = TargetPosition - Owner.transform.position;
        // The threshold is squared: 0.5 means within about 0.71.
        bool arrive = toTarget.sqrMagnitude < 0.5f;

        // Until arrival the start rotation tracks the current one, so the turn toward the ball
        // starts from the pose held on arriving.
        if(!arrive) {
            InitialRotation = Owner.transform.rotation;
        }

        //if someone owns the ball immediatly disables this state
        if(Owner.Ball.Owner != null) {
            if (Owner.MyTeam.ReceivingPlayer == Owner && Owner.Ball.Owner == Owner) {
                Owner.MyTeam.teamStadistics.Passes++;
                Owner.MyTeam.ReceivingPlayer = null;
            }
            Owner.BasePlayerStateMachine.SetState(null);
            Owner.Steering.RestoreStatus(SteeringStatus);
            Owner.SetTargetWhereYouLookAt();
        } 
        
        else {
            //Pass failed
            if (Owner.Ball.LastOwner != null && Mathf.Abs(Owner.Ball.Body.velocity.y) < 0.0001f && (Owner.Ball.LastOwner.transform.position - Owner.Ball.transform.position).sqrMagnitude  > 1) {
                PassFailed = true;
                Owner.Steering.SeekOn();
                Owner.Steering.SetTarget(Owner.Ball.transform.position);
            } 
            
            else {
                // A ball moving farther from the target than last frame is also chased directly.
                if (distanceToBallsq > lastDistanceToBall) {
                    PassFailed = true;
                    Owner.Steering.SeekOn();
                    Owner.Steering.SetTarget(Owner.Ball.transform.position);
                } 
                
                else {
                    if (arrive && !PassFailed) {
                        Owner.Steering.SeekOff();
                        // timer grows at twice real time, so Slerp reaches ToBallRotation after
                        // 0.5 s. Once PassFailed is set, this turn no longer runs.
                        Owner.PhysicGO.transform.rotation = Quaternion.Slerp(InitialRotation, ToBallRotation, timer);
                        Owner.transform.rotation = Owner.PhysicGO.transform.rotation;
                        timer += Time.deltaTime * 2;
                    }
                }
            }
        }

        lastDistanceToBall = distanceToBallsq;
      
    }

    public override void OnFixedUpdate(BasePlayer Owner) {}

    public override void OnFinish(BasePlayer Owner, BaseState<BasePlayer> toState) {
    }

    public void RecoverCollision() {

    }
}
