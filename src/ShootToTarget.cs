/*
 * Plays the shoot animation and launches the ball with a preset Intensity. OnBegin fires Action3,
 * registers update and exit callbacks on the shoot clip, saves the steering status and hides
 * player and team info. AnimationUpdate releases the ball once the clip passes
 * NormalizedTimeToShoot while this player still holds it. AnimationFinish clears both callbacks,
 * leaves the state and restores steering. OnUpdate leaves early when another player takes the
 * ball. OnFinish shows the info again and undoes the trigger, callbacks and steering.
 */
using UnityEngine;

public class ShootToTarget : BaseState<BasePlayer> {

    /// <summary>
    /// The launch velocity, added with VelocityChange, so its size is the ball's speed straight
    /// after the kick.
    /// </summary>
    public Vector3 Intensity = Vector3.zero;
    public BaseState<BasePlayer> NextState;

    private BasePlayer Owner;
    /// <summary>
    /// The steering status from before the shot. It is restored by AnimationFinish and again by
    /// OnFinish.
    /// </summary>
    private int oldState;

    public ShootToTarget( ) {
    }

    public override void OnBegin( BasePlayer Owner, BaseState<BasePlayer> fromState ) {
        this.Owner = Owner;

        if ( Owner.record != null ) {
            Owner.record.ManageTrigger( "Action3" );
        }

        Owner.Animator.SetTrigger( "Action3" );

        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorShootAnimId, AnimationUpdate );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_EXIT, Owner.AnimatorShootAnimId, AnimationFinish );

        oldState = Owner.Steering.GetStatus( );
        Owner.ShowInfo( false, false );

        if ( Owner.MyTeam != null ) {
            Owner.MyTeam.ShowInfo( false, false );
        }
    }

    public void AnimationUpdate( BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        // Two checks must pass: the clip must be past its release point and the ball must still be
        // owned. Once SetOwner(null) runs, the release cannot happen again.
        if ( stateInfo.normalizedTime > Owner.NormalizedTimeToShoot && Owner.Ball.Owner == Owner ) {

            Owner.Ball.source.clip = Owner.bg.ShootAudio;

            Owner.Ball.source.Play( );

            Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorShootAnimId, null );

            Owner.Ball.SetOwner( null );
            Owner.Ball.IgnoreCollisionWith( Owner, true, true );

            Owner.Ball.Body.velocity = Vector3.zero;

            Owner.Ball.BallSTMachine.SetState( Owner.Ball.FreeState );

            // Velocity is zeroed again after the ball enters FreeState, so the launch speed equals
            // Intensity whatever the state change left.
            Owner.Ball.Body.velocity = Vector3.zero;
            Owner.Ball.Body.AddForce( Intensity, ForceMode.VelocityChange );

            Owner.ControllingBall = false;
        }
    }

    public void AnimationFinish( BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorShootAnimId, null );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_EXIT, Owner.AnimatorShootAnimId, null );

        Owner.BasePlayerStateMachine.SetState( null );

        Owner.Steering.RestoreStatus( oldState );
    }

    public override void OnActivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnDisactivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnUpdate( BasePlayer Owner ) {

        Owner.Steering.DisactivateAll( );

        if ( Owner.Ball.Owner != null && Owner.Ball.Owner != Owner ) {

            // Turns collision back on between the ball and the shooter when someone else has the
            // ball, then leaves the state.
            Owner.Ball.IgnoreCollisionWith( Owner, false, false );

            Owner.BasePlayerStateMachine.SetState( null );
        }
    }

    public override void OnFixedUpdate( BasePlayer Owner ) {
    }

    public override void OnFinish( BasePlayer Owner, BaseState<BasePlayer> toState ) {

        if ( Owner.MyTeam != null ) {
            Owner.MyTeam.ShowInfo( true, false );
        }

        // The player's info is shown with both flags true, and the team's with the second flag
        // false.
        Owner.ShowInfo( true, true );

        Owner.Animator.ResetTrigger( "Action3" );

        // Clears both callbacks in case the state ends before the exit callback ran.
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorShootAnimId, null );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_EXIT, Owner.AnimatorShootAnimId, null );

        Owner.Steering.RestoreStatus( oldState );
    }
}
