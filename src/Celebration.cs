/*
 * Plays a celebration animation for a player and, while it runs, holds the player still and turns
 * it toward the camera. OnBegin fires the animator trigger and registers AnimationUpdate and
 * AnimationFinish as per-frame and exit callbacks for the animation hashed in data.AnimationId.
 * The Owner field stores the player so those callbacks can reach it. On exit the callbacks are
 * unregistered, the state machine is cleared and the saved steering status restored. OnFinish
 * repeats the cleanup when the state is left another way.
 */
using UnityEngine;

public class Celebration : BaseState<BasePlayer> {

    //-------------------------------------------------
    // Properties
    public CelebrationData data;
    public BaseState<BasePlayer> NextState;
    private BasePlayer Owner;
    private int oldState;
    private bool isKinematic;

    //--------------------------------------------------
    // Callback functions

    public override void OnBegin(BasePlayer Owner, BaseState<BasePlayer> fromState) {

        this.Owner = Owner;

        // record is optional; when present it is also told about the trigger.
        if (Owner.record != null) {
            Owner.record.ManageTrigger("Celebrate");
        }

        Owner.Animator.SetInteger("CelebrationType", data.Id);
        Owner.Animator.SetTrigger("Celebrate");
        // The player component is off during the celebration and is turned back on afterwards only
        // in RECORD game mode.
        Owner.enabled = false;
        Owner.AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, data.AnimationId, AnimationUpdate);
        Owner.AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_EXIT, data.AnimationId, AnimationFinish);
        // Restored in AnimationFinish once the animation exits.
        oldState = Owner.Steering.GetStatus();
        isKinematic = Owner.Body.isKinematic;
    }

    public void AnimationUpdate(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Owner.Body.velocity = Vector3.zero;
        // A celebrating player that still holds the ball releases it, and the ball then ignores
        // collisions with that player.
        if (Owner.Ball.owner == Owner) {
            Owner.Ball.SetOwner(null);
            Owner.Ball.IgnoreCollisionWith (Owner, true, true);
        }

        Vector3 toCamera = Camera.main.transform.position - Owner.transform.position;
        // Zeroing y keeps the turn horizontal. Lerp by Time.deltaTime moves the forward vector a
        // fraction of the way each frame instead of snapping.
        toCamera.y = 0;
        Owner.transform.forward = Vector3.Lerp(Owner.transform.forward, toCamera, Time.deltaTime);

    }

    public void AnimationFinish(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Owner.enabled = Game.Game_Mode == Game.Game_Modes.RECORD ? true : false;

        // Callbacks are removed before the state change, so this animation stops driving the
        // player once the state is left.
        Owner.AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, data.AnimationId, null);
        Owner.AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_EXIT, data.AnimationId, null);

        Owner.BasePlayerStateMachine.SetState(null);
        Owner.Steering.RestoreStatus(oldState);
    }

    public override void OnActivateStateMachine(BasePlayer Owner) {}

    public override void OnDisactivateStateMachine(BasePlayer Owner) {}

    public override void OnUpdate(BasePlayer Owner) {

    }

    public override void OnFixedUpdate(BasePlayer Owner) {}

    public override void OnFinish(BasePlayer Owner, BaseState<BasePlayer> toState) {
        Owner.enabled = Game.Game_Mode == Game.Game_Modes.RECORD ? true : false;
        Owner.Animator.ResetTrigger("Celebrate");
        Owner.AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, data.AnimationId, null);
        Owner.AnimatorStMachine.SetEventCallback(BehaviourCallbacks.EVENT.ON_EXIT, data.AnimationId, null);
    }
}
