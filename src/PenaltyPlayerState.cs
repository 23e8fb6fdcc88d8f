/*
 * Makes an AI penalty taker wait, then shoot. OnBegin stores the player, stops steering and zeroes
 * its velocity. OnUpdate starts a 2-second coroutine the first time the ball belongs to this
 * AI-controlled player on an AI team. The executed flag keeps it to one start. Shoot then builds a
 * random shot force and sends it either through the network command or the local shoot call, with
 * a random super-shoot index.
 */
using System.Collections;
using UnityEngine;

public class PenaltyPlayerState : BaseState<BasePlayer> {
    private bool executed;

    private BasePlayer owner;

    public PenaltyPlayerState( ) {
    }

    public override void OnBegin( BasePlayer Owner, BaseState<BasePlayer> fromState ) {

        owner = Owner;
        executed = false;
        Owner.Steering.DisactivateAll( );

        Owner.Body.velocity = Vector3.zero;
    }

    public override void OnActivateStateMachine( BasePlayer Owner ) {

    }

    public override void OnDisactivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnUpdate( BasePlayer Owner ) {

        // Casts the player stored in OnBegin. A player that is not an IAFieldPlayer never shoots
        // from this state.
        IAFieldPlayer _auxIA = owner as IAFieldPlayer;

        if ( Owner.Ball.Owner != null && Owner.Ball.Owner == Owner && _auxIA != null && _auxIA.control == HumanPlayer.CONTROL_TYPE.IA && _auxIA.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA && !executed ) {

            // The coroutine runs on the player's own component, so its 2-second wait depends on
            // that object and not on this state.
            Owner.StartCoroutine( ShootCoroutine( ) );

            executed = true;
        }
    }

    public override void OnFixedUpdate( BasePlayer Owner ) {
    }

    IEnumerator ShootCoroutine( ) {

        yield return new WaitForSeconds( 2f );

        Shoot( );
    }

    private void Shoot( ) {

        IAPlayer auxIA = owner as IAPlayer;
        // The charge value, between 0.2 and 1, scales both the lift and the forward force.
        float chargeValue = Random.Range( 0.2f, 1f );

        // Lift is the ball's sphere radius plus MaxYForce times charge, with MinYForce as a floor.
        // For example, radius 0.11, MaxYForce 5 and charge 0.5 give 2.61. The owner must be an
        // IAPlayer and the ball collider a SphereCollider.
        float auxYforce = ( owner.Ball.Collider as SphereCollider ).radius + auxIA.MaxYForce * chargeValue;
        auxYforce = Mathf.Max( auxYforce, auxIA.MinYForce );

        // The forward force never drops below 14, whatever the charge gives.
        float auxForce = Mathf.Max( 14f, chargeValue * auxIA.GetFinalShootingForce( ) );

        // The sideways spread is a tenth of the gap between the posts of MyGoal. Posts 7.32 apart
        // allow an offset between -0.732 and 0.732.
        float auxPosPost = ( Mathf.Abs( ( owner.MyTeam.MyGoal.PostLeft.transform.position.x - owner.MyTeam.MyGoal.PostRight.transform.position.x ) ) ) * 0.1f;
        float randomValue = Random.Range( -auxPosPost, auxPosPost );

        // The offset is added to the forward direction before scaling, so the sideways force is
        // randomValue times auxForce.
        Vector3 _shootForce = ( owner.transform.forward + Vector3.right * randomValue ) * auxForce + Vector3.up * auxYforce;

        // Each part is rounded to two decimals, so 3.14159 becomes 3.14.
        _shootForce.x = Mathf.Round( _shootForce.x * 100f ) / 100f;
        _shootForce.y = Mathf.Round( _shootForce.y * 100f ) / 100f;
        _shootForce.z = Mathf.Round( _shootForce.z * 100f ) / 100f;

        int index = 0;
        // Only the index filled by reference is passed on to the shoot calls.
        SuperShootData _randomSuperShoot = owner.GetRandomSuperShoot( ref index );

        if ( owner.IsNetPlayer( ) ) {
            owner.NetPlayer.CmdShoot( _shootForce, owner.MyTeam.NextIsSuperShoot, index );
        } else {
            owner.Shoot( _shootForce, index );
        }
    }

    public override void OnFinish( BasePlayer Owner, BaseState<BasePlayer> toState ) {
    }

    public void RecoverCollision( ) {
    }
}
