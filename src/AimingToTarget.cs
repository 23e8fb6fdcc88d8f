/*
 * Turns a player to face TargetPosition over a short fixed time, then hands control to NextState.
 * OnBegin saves the steering status, levels the target with the player and records the start and
 * goal rotations. Each OnUpdate interpolates between them by elapsed time. Once the time passes,
 * it restores steering, snaps to the goal, retargets and switches state.
 */
using UnityEngine;

//--------------------------------------------------
// Class
public class AimingToTarget : BaseState<BasePlayer> {

    //-------------------------------------------------
    // Properties
    public Vector3 TargetPosition = Vector3.zero;
    public BaseState<BasePlayer> NextState;
    protected int SteeringStatus;

    private Quaternion lookAt;
    private float timer;
    private Quaternion InitialRotation;
    private float InTime;

    //--------------------------------------------------
    // Callback functions

    public override void OnBegin(BasePlayer Owner, BaseState<BasePlayer> fromState) {
        // Saved so it can be restored after the turn; status 0 is applied while turning.
        SteeringStatus = Owner.Steering.GetStatus();
        Owner.Steering.RestoreStatus(0);
        // Matching heights keeps the look direction horizontal, so the player only turns about the
        // vertical axis.
        TargetPosition.y = Owner.transform.position.y;
        lookAt = Quaternion.LookRotation(TargetPosition - Owner.transform.position, Vector3.up);
        // Turn duration in seconds, compared against timer, which accumulates Time.deltaTime.
        InTime = 0.15f;
        InitialRotation = Owner.transform.rotation;
        timer = 0;
    }

    public override void OnActivateStateMachine(BasePlayer Owner) {}

    public override void OnDisactivateStateMachine(BasePlayer Owner) {}

    public override void OnUpdate(BasePlayer Owner) {
        Owner.Steering.DisactivateAll();

        if (timer > InTime) {
            Owner.Steering.RestoreStatus(SteeringStatus);
            // Lerp with t = 1 gives exactly lookAt, removing any remainder left by the last
            // partial step.
            Owner.transform.rotation = Quaternion.Lerp(InitialRotation, lookAt, 1);
            Owner.SetTargetWhereYouLookAt();
            Owner.BasePlayerStateMachine.SetState(NextState);
            // Cleared so a later entry into this state does not reuse this target state.
            NextState = null;
        } else {
            // Example: at timer 0.075 the player is halfway, t = 0.5. The physics object is kept
            // aligned with the visual transform.
            Owner.transform.rotation = Quaternion.Lerp(InitialRotation, lookAt, timer / InTime);
            Owner.PhysicGO.transform.rotation = Owner.transform.rotation;
            timer += Time.deltaTime;
        }
        
    }

    public override void OnFixedUpdate(BasePlayer Owner) {}

    public override void OnFinish(BasePlayer Owner, BaseState<BasePlayer> toState) {
        NextState = null;
    }
}
