/*
 * Runs a slide tackle driven by the Slide animation. OnBegin saves and switches off steering,
 * fires the trigger and registers update and exit callbacks on the slide clip. It also plays the
 * attack sound and sets a 0.75-second timer. The update callback pushes the body forward at force
 * and slows it to a stop over the first 40% of the clip. The exit callback leaves the state,
 * restores steering and aims the player where it looks. OnUpdate leaves the state by hash and
 * timer checks. OnFinish unregisters both callbacks.
 */
using UnityEngine;

public class Sliding : BaseState<BasePlayer> {
    /// <summary>
    /// The starting slide speed along the player's forward axis, fed into Body.velocity.
    /// </summary>
    public float force;
    protected int SteeringStatus;
    bool OneAnimUpdate;
    private BasePlayer owner;
    private bool finished;
    bool DisactivateSteering;

    /// <summary>
    /// The 2-second initializer is replaced by 0.75 on every OnBegin.
    /// </summary>
    private float timer = 2F;

    public override void OnBegin( BasePlayer Owner, BaseState<BasePlayer> fromState ) {
        SteeringStatus = Owner.Steering.GetStatus( );
        Owner.Steering.DisactivateAll( );

        if ( Owner.record != null ) {
            Owner.record.ManageTrigger( "Slide" );
        }

        Owner.Animator.SetTrigger( "Slide" );

        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorSlideId, OnSlideAnimationUpdate );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_EXIT, Owner.AnimatorSlideId, OnSlideAnimationFinish );

        owner = Owner;

        OneAnimUpdate = false;
        finished = false;
        DisactivateSteering = false;

        Owner.source.clip = Owner.bg.AttackAudio;
        Owner.source.Play( );
        timer = 0.75f;
    }

    public void OnSlideAnimationFinish( BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        owner.BasePlayerStateMachine.SetState( null );
        owner.Steering.RestoreStatus( SteeringStatus );
        owner.SetTargetWhereYouLookAt( );

        DisactivateSteering = true;
    }

    public void OnSlideAnimationUpdate( BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

        // Vector3.Lerp clamps t to 0..1, so at normalizedTime 0.2 the speed is half of force, and
        // from 0.4 on it is zero.
        float normalize = stateInfo.normalizedTime / 0.4f;

        owner.Body.velocity = Vector3.Lerp( owner.transform.forward * force, Vector3.zero, normalize );

        OneAnimUpdate = true;
        DisactivateSteering = true;
    }

    public override void OnActivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnDisactivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnUpdate( BasePlayer Owner ) {

        timer -= Time.deltaTime;

        Owner.Steering.DisactivateAll( );

        // Compares the full-path nameHash on layer 0 with AnimatorSlideId and leaves the state on
        // a match.
        if ( Owner.Animator.GetCurrentAnimatorStateInfo( 0 ).nameHash == Owner.AnimatorSlideId ) {
            Owner.BasePlayerStateMachine.SetState( null );
        }

        // Because && binds tighter than ||, this reads as (timer done and controlling the ball and
        // not on the slide clip) or finished.
        if ( timer <= 0 && Owner.ControllingBall && owner.Animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash != Owner.AnimatorSlideId || finished ) {
            Owner.BasePlayerStateMachine.SetState( null );
            return;
        }
    }

    public override void OnFixedUpdate( BasePlayer Owner ) {
    }

    public override void OnFinish( BasePlayer Owner, BaseState<BasePlayer> toState ) {
        // Unregisters both slide callbacks, so later runs of the slide clip no longer reach this
        // state.
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorSlideId, null );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_EXIT, Owner.AnimatorSlideId, null );
    }
}
