/*
 * Plays a pass animation and, at a set point in the clip, releases the ball toward PassPosition.
 * OnBegin fires the trigger, registers AnimationUpdate on the pass, long-pass and optional
 * hand-pass clips, saves the steering status and names Target as the team's receiver.
 * AnimationUpdate waits until the playing clip passes that player's threshold. It then unregisters
 * itself, frees the ball, computes a scaled force and sends Target into its intercept state.
 * OnUpdate ends the state when another player takes the ball, or when the ball sits still for over
 * a second. Target, PassPosition, type, PassPrecision and IsKickOff are only read here, never set.
 */
using System.Collections;
using UnityEngine;

public class PassToTarget : BaseState<BasePlayer> {

    public enum PASS_TYPE {
        LOW,
        HIGH
    }

    /// <summary>
    /// When true, the precision-based scale is replaced by a full scale of 1.
    /// </summary>
    public bool IsKickOff = false;
    public PASS_TYPE type = PASS_TYPE.LOW;
    public BasePlayer Target;

    public BaseState<BasePlayer> NextState;

    protected int SteeringStatus;
    private BasePlayer Owner;

    public Vector3 PassPosition = Vector3.zero;

    /// <summary>
    /// Lowers the pass scale by (1 - PassPrecision) * 0.2. At 0 the drop is 0.2, and at 1 there is
    /// none.
    /// </summary>
    public float PassPrecision = 0;
    /// <summary>
    /// Seconds the ball has been still, unowned and closer to the passer than to the target. Past 1
    /// second, OnUpdate ends the state.
    /// </summary>
    float timeWith0Velocity = 0;

    public PassToTarget( ) {
    }

    public override void OnBegin( BasePlayer Owner, BaseState<BasePlayer> fromState ) {

        // Returns before storing Owner, so no animation callback is registered and no pass can
        // happen from this entry.
        if ( Owner == null || Owner.Animator == null || Owner.AnimatorStMachine == null || Owner.Steering == null ) {
            return;
        }

        this.Owner = Owner;

        // Action1 is the low pass and Action2 is the high pass. OnFinish works out the same name
        // again to reset it.
        string _triggerAux = type == PASS_TYPE.LOW ? "Action1" : "Action2";

        if ( Owner.record != null ) {
            Owner.record.ManageTrigger( _triggerAux );
        }

        Owner.Animator.SetTrigger( _triggerAux );

        // Callbacks go on every pass clip, because whichever clip the trigger starts must fire the
        // release.
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorLongPassAnimId, AnimationUpdate );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorPassAnimId, AnimationUpdate );

        if ( !string.IsNullOrEmpty( Owner.AnimatorHandPass ) ) {
            Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorHandPassAnimId, AnimationUpdate );
        }

        // The saved steering status is put back both on the early exit in OnUpdate and in
        // OnFinish.
        SteeringStatus = Owner.Steering.GetStatus( );

        Owner.MyTeam.ReceivingPlayer = Target;

        timeWith0Velocity = 0;
    }

    public void AnimationUpdate( BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

        // Each flag is true only while its own clip is playing and its normalized time has passed
        // that player's release point.
        bool isPassAnim = (stateInfo.shortNameHash == Owner.AnimatorPassAnimId && stateInfo.normalizedTime > Owner.NormalizedTimeToPass);
        bool islongPassAnim = (stateInfo.shortNameHash == Owner.AnimatorLongPassAnimId && stateInfo.normalizedTime > Owner.NormalizedTimeToLongPass);
        bool isHandPassAnim = (stateInfo.shortNameHash == Owner.AnimatorHandPassAnimId && stateInfo.normalizedTime > Owner.NormalizedTimeToHandPass);

        if ( isPassAnim || islongPassAnim || isHandPassAnim ) {

            Owner.Ball.source.clip = Owner.bg.PassAudio;

            Owner.Ball.source.Play( );

            // Unregistering here, before anything else happens to the ball, makes the release run
            // once per pass.
            Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorLongPassAnimId, null );
            Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorPassAnimId, null );

            if ( !string.IsNullOrEmpty( Owner.AnimatorHandPass ) ) {
                Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorHandPassAnimId, null );
            }

            Owner.Ball.SetOwner( null );
            Owner.Ball.IgnoreCollisionWith( Owner, true, true );

            float _randomValue = 0;

            // For example, PassPrecision 0.5 gives fIntensity 0.1. That makes a low scale of 0.75
            // and a high scale of 0.85. PassPrecision 1 gives 0.85 and 0.95.
            float fIntensity = (1f - PassPrecision) * 0.2f;
            float passScale = type == PASS_TYPE.LOW ? 0.85f - fIntensity : 0.95f - fIntensity;

            if ( IsKickOff ) {
                passScale = 1f;
            }

            Vector3 distance = Owner.transform.position - PassPosition;

            float auxKickIntensity = 1f;

            // A squared distance under 36 means the target point is within 6 units. For a foot
            // pass that close, the kick intensity is halved and the scale set to 1.
            if ( distance.sqrMagnitude < 36f && !isHandPassAnim ) {
                auxKickIntensity = 0.5f;
                passScale = 1f;
            }

            // The normalizer is 40 for a stupidTeam, and the distance between goals otherwise.
            float multiply = Owner.MyTeam.stupidTeam ? 40f : Owner.MyTeam.Field.DistanceBetweenGoals;

            // For example, a 30-unit pass with 100 units between goals gives 3. A 4-unit pass
            // gives 0.4, which the 1.2 floor raises to 1.2.
            float dist = (distance.magnitude * 10f / multiply);

            dist = Mathf.Max( 1.2f, dist );

            // Low passes use the kick intensity of 1 or 0.5. High passes use the distance ratio.
            // The result is scaled by passScale.
            Vector3 forceToApply =
                Vision.CalculateShootForce(
                    Owner.Ball.transform.position,
                    ref _randomValue,
                    PassPosition,
                    type == PASS_TYPE.LOW ? auxKickIntensity : dist ) * passScale;

            Owner.Ball.BallSTMachine.SetState( Owner.Ball.FreeState );

            // Velocity is zeroed first, so with VelocityChange the ball's new velocity is exactly
            // forceToApply.
            Owner.Ball.Body.velocity = Vector3.zero;
            Owner.Ball.Body.AddForce( forceToApply, ForceMode.VelocityChange );

            // Gives the receiver the landing point before putting it into its intercept state.
            Target.InterceptTheBallState.TargetPosition = PassPosition;

            Target.BasePlayerStateMachine.SetState( Target.InterceptTheBallState );

            Owner.SetTargetWhereYouLookAt( );
            Owner.ControllingBall = false;
        }
    }

    IEnumerator TestCoroutine( FieldBall ball ) {
        while ( ball.Body.velocity.sqrMagnitude < 0.01f ) {

            yield return null;
        }
    }

    public override void OnActivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnDisactivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnUpdate( BasePlayer Owner ) {

        Owner.Steering.DisactivateAll( );

        // The stillness timer runs only while the ball has no planar motion, has no owner and is
        // nearer the passer than the target. Any other frame resets it to zero.
        if ( Owner.Ball.PlanarVelocity.sqrMagnitude == 0 && Owner.Ball.Owner == null && Owner.DistanceSQRToBall < Target.DistanceSQRToBall ) {
            timeWith0Velocity += Time.deltaTime;
        } else {
            timeWith0Velocity = 0;
        }

        Vector3 _playerBallDir = Owner.transform.position - Owner.Ball.transform.position;
        _playerBallDir.y = 0;

        // Ends the pass when anyone else owns the ball, or when the ball has been left still for
        // over a second.
        if ( ( Owner.Ball.Owner != Owner && Owner.Ball.Owner != null ) || timeWith0Velocity > 1.0f ) {
            Owner.Steering.RestoreStatus( SteeringStatus );
            Owner.BasePlayerStateMachine.SetState( null );

            return;
        }
    }
    public override void OnFixedUpdate( BasePlayer Owner ) {
    }

    public override void OnFinish( BasePlayer Owner, BaseState<BasePlayer> toState ) {

        if ( Owner.AnimatorStMachine == null || Owner.Animator == null ) {
            return;
        }

        // Works out the trigger from type again. This matches the one set in OnBegin as long as
        // type has not changed.
        string auxTrigger = type == PASS_TYPE.LOW ? "Action1" : "Action2";

        Owner.Animator.ResetTrigger( auxTrigger );

        // Clears all pass callbacks in case the state ends before the release point was reached.
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorLongPassAnimId, null );
        Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorPassAnimId, null );

        if ( !string.IsNullOrEmpty( Owner.AnimatorHandPass ) ) {
            Owner.AnimatorStMachine.SetEventCallback( BehaviourCallbacks.EVENT.ON_UPDATE, Owner.AnimatorHandPassAnimId, null );
        }

        Owner.Steering.RestoreStatus( SteeringStatus );
    }

    public void RecoverCollision( ) {
    }
}
