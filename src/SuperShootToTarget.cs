/*
 * Runs special "super" shots. SpecialFunctions holds body-motion routines with the same signature
 * as SuperShootToTargetCallback, for use in SuperShootData.OnSuperShoot. SuperShootToTarget picks
 * the animation through the SuperShootType integer and hooks callbacks on data.AnimationId. Each
 * update runs the data's own routine, then releases the ball past data.LaunchBallTime with the
 * Intensity velocity. OnBegin saves the body's kinematic flag and OnFinish puts it back, which
 * undoes the freeze these routines apply.
 */
using UnityEngine;

public static class SpecialFunctions {
    public static void QuietSuperShoot( SuperShootToTarget superShoot, BasePlayer Owner, BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        // Sets the body kinematic on every update, so the shooter stays in place until OnFinish
        // restores the saved flag.
        Owner.Body.isKinematic = true;
    }

    public static void OverheadKick( SuperShootToTarget superShoot, BasePlayer Owner, BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

        // Slows from 5 units forward to a stop over the first quarter of the clip. At
        // normalizedTime 0.125 the speed is 2.5. From about 0.2475 the body turns kinematic.
        float normalize = stateInfo.normalizedTime / 0.25f;

        Owner.Body.velocity = Vector3.Lerp( Owner.transform.forward * 5f, Vector3.zero, normalize );

        if ( normalize >= 0.99f ) {
            Owner.Body.isKinematic = true;
        }
    }

    public static void AdvanceTumble( SuperShootToTarget superShoot, BasePlayer Owner, BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

        // Nothing moves before 0.21 of the clip. At 0.21 the speed is 0.79 times 5, which is 3.95.
        // It then falls over the rest of the clip and turns kinematic from 0.99.
        if ( stateInfo.normalizedTime >= 0.21f ) {

            float normalize = stateInfo.normalizedTime / 1f;

            Owner.Body.velocity = Vector3.Lerp( Owner.transform.forward * 5f, Vector3.zero, normalize );

            if ( normalize >= 0.99f ) {
                Owner.Body.isKinematic = true;
            }
        }
    }
}

public class SuperShootToTarget : BaseState<BasePlayer> {

    /// <summary>
    /// The signature shared by SpecialFunctions and data.OnSuperShoot. It passes the state and
    /// player along with the animator callback arguments.
    /// </summary>
    public delegate void SuperShootToTargetCallback( SuperShootToTarget superShoot, BasePlayer Owner, BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex );

    public Vector3 Intensity = Vector3.zero;
    public BaseState<BasePlayer> NextState;
    /// <summary>
    /// Supplies Id, AnimationId, LaunchBallTime and OnSuperShoot. It must be set before OnBegin,
    /// which reads it straight away.
    /// </summary>
    public SuperShootData data;

    private BasePlayer Owner;
    private int oldState;
    /// <summary>
    /// The body's kinematic flag at OnBegin, restored in OnFinish.
    /// </summary>
    private bool isKinematic;

    public SuperShootToTarget( ) {
    }

    public override void OnBegin( BasePlayer Owner, BaseState<BasePlayer> fromState ) {

        this.Owner = Owner;

        if ( Owner.record != null ) {
            Owner.record.ManageTrigger( "SuperShoot" );
        }

        if ( Owner.MyTeam != null ) {
            Owner.MyTeam.ShowInfo( false, false );
        }

        Owner.ShowInfo( false, false );

        Owner.Animator.SetTrigger( "SuperShoot" );

        // The integer parameter chooses which super-shoot animation the SuperShoot trigger leads
        // to.
        Owner.Animator.SetInteger( "SuperShootType", data.Id );
        Debug.Log( " EXECUTING SUPER SHOOT INDEX" + data.Id );

        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, data.AnimationId, AnimationUpdate );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_EXIT, data.AnimationId, AnimationFinish );

        oldState = Owner.Steering.GetStatus( );
        // Saved before any special routine can change it.
        isKinematic = Owner.Body.isKinematic;
    }

    public void AnimationUpdate( BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

        // The special routine runs on every update, before the release check, so body motion goes
        // on after the ball is gone.
        if ( data.OnSuperShoot != null ) {
            data.OnSuperShoot( this, Owner, bh, animator, stateInfo, layerIndex );
        }

        // The release needs the clip past LaunchBallTime while the ball is still owned, so it
        // happens once.
        if ( stateInfo.normalizedTime > data.LaunchBallTime && Owner.Ball.Owner == Owner ) {

            Owner.Ball.source.clip = Owner.bg.ShootAudio;

            Owner.Ball.source.Play( );

            Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorShootAnimId, null );

            Owner.Ball.SetOwner( null );
            Owner.Ball.IgnoreCollisionWith( Owner, true, true );

            Owner.Ball.Body.velocity = Vector3.zero;

            Owner.Ball.BallSTMachine.SetState( Owner.Ball.FreeState );

            // Zeroed again after the switch to FreeState, so the ball's launch velocity equals
            // Intensity.
            Owner.Ball.Body.velocity = Vector3.zero;
            Owner.Ball.Body.AddForce( Intensity, ForceMode.VelocityChange );

            Owner.ControllingBall = false;
        }
    }

    public void AnimationFinish( BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, data.AnimationId, null );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_EXIT, data.AnimationId, null );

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

            // Collision with the shooter comes back on when another player holds the ball, and the
            // state ends.
            Owner.Ball.IgnoreCollisionWith( Owner, false, false );

            Owner.BasePlayerStateMachine.SetState( null );
        }
    }

    public override void OnFixedUpdate( BasePlayer Owner ) {
    }

    public override void OnFinish( BasePlayer Owner, BaseState<BasePlayer> toState ) {
        // Puts back the kinematic flag saved in OnBegin, undoing any freeze from the special
        // routines.
        Owner.Body.isKinematic = isKinematic;

        if ( Owner.MyTeam != null ) {
            Owner.MyTeam.ShowInfo( true, false );
        }

        Owner.ShowInfo( true, true );

        Owner.Animator.ResetTrigger( "SuperShoot" );

        // Clears both callbacks in case the state ends before the exit callback ran.
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, data.AnimationId, null );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_EXIT, data.AnimationId, null );

        Owner.Steering.RestoreStatus( oldState );
    }
}
