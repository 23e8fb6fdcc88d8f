/*
 * Runs one player's part in a kick-off, one frame at a time. Each update adds frame time and
 * switches steering on or off by team control. If this player owns the ball on a prepared field
 * and is an AI kicker on an AI team, it makes one low pass to a random teammate. If it does not
 * own the ball, the kicker is put at the centre with the ball, and any other player is snapped to
 * its home region, facing the ball. The executed flag is reset in OnBegin, so there is one pass
 * per entry.
 */
using UnityEngine;

public class KickOffState : BaseState<BasePlayer> {

    /// <summary>
    /// Seconds since OnBegin, built from Time.deltaTime. It grows even on frames where a later
    /// early return fires.
    /// </summary>
    public float timeInKickOff;
    /// <summary>
    /// Set once the kick-off pass has been sent, so later updates in the same entry do not pass
    /// again.
    /// </summary>
    bool executed;

    public KickOffState( ) {
    }

    public override void OnBegin( BasePlayer Owner, BaseState<BasePlayer> fromState ) {
        executed = false;
        timeInKickOff = 0;
        // Aims steering at the player's current position, so nothing left from the previous state
        // moves the player.
        Owner.Steering.SetTarget( Owner.transform.position );
    }

    public override void OnActivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnDisactivateStateMachine( BasePlayer Owner ) {
    }

    public override void OnUpdate( BasePlayer Owner ) {

        timeInKickOff += Time.deltaTime;

        // With no team, or with stupidTeam set, the state only counts time.
        if ( Owner.MyTeam == null || Owner.MyTeam.stupidTeam == true ) {
            return;
        }

        // Arrive steering runs only for an AI-controlled team that has a controlling player; in
        // every other case all steering is switched off.
        if ( Owner.MyTeam != null && Owner.MyTeam.ControllingPlayer && Owner.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA ) {
            Owner.Steering.ArriveOn( );
        } else {
            Owner.Steering.DisactivateAll( );
        }

        if ( Owner.Ball == null ) {
            return;
        }

        // The kicker branch. It needs this player to hold the ball and the field to be marked
        // PreparedForKickOff.
        if ( Owner.Ball.Owner != null && Owner.Ball.Owner == Owner && Owner.MyTeam.Field.PreparedForKickOff ) {

            IAFieldPlayer iaKicker = Owner.MyTeam.Field.Ball.Owner as IAFieldPlayer;

            if ( iaKicker != null && iaKicker.control == HumanPlayer.CONTROL_TYPE.IA && iaKicker.MyTeam.TeamControl == Team.TEAM_CONTROL.TC_IA ) {

                // Integer Random.Range leaves out its maximum, so with 11 players the index runs 0
                // to 10.
                BasePlayer _recevingManegaer = iaKicker.MyTeam.Players[Random.Range( 0, iaKicker.MyTeam.Players.Count )];

                // Draws again until the receiver is a teammate other than the kicker.
                while ( _recevingManegaer == Owner ) {
                    _recevingManegaer = iaKicker.MyTeam.Players[Random.Range( 0, iaKicker.MyTeam.Players.Count )];
                }

                if ( !executed ) {
                    if (Owner != null && Owner.MyTeam != null && Owner.MyTeam.Field != null && Owner.MyTeam.Field.rp != null)
                    {
                        Owner.MyTeam.Field.rp.PrepareToRecordAgain();
                    }
                    // Networked players send the pass through CmdPassTo with the receiver's netId.
                    // All others call PassTo on the kicker directly. Both send a low pass to the
                    // receiver's current position.
                    if ( Owner.IsNetPlayer( ) ) {
                        Owner.NetPlayer.CmdPassTo( _recevingManegaer.NetWorkIdentity.netId, _recevingManegaer.transform.position, PassToTarget.PASS_TYPE.LOW, true );
                    } else {
                        iaKicker.PassTo( _recevingManegaer, _recevingManegaer.transform.position, PassToTarget.PASS_TYPE.LOW, true );
                    }

                    iaKicker.CallToStartGameWhenNotHasReceiver( );

                    executed = true;
                }
            }
        } else if ( Owner.Ball.Owner != Owner ) {

            // This player is not the ball owner. The kicker takes the ball at the centre, and
            // everyone else lines up.
            if ( Owner.isKicker ) {
                // Puts the kicker 0.2 units from the origin along its own goal's forward axis,
                // with the ball held 0.2 units up at the origin. Once SetOwner runs, a later
                // update can take the pass branch.
                Owner.transform.position = Vector3.zero + Owner.MyTeam.MyGoal.transform.forward * 0.2f;

                Owner.Ball.Body.velocity = Vector3.zero;

                Owner.Ball.transform.position = Vector3.up * 0.2f;

                Owner.Ball.SetOwner( Owner );
            } else {
                Owner.Steering.DisactivateAll( );

                // Snaps a non-kicker to its home region. For a networked player, the transform
                // data is sent after the move.
                Owner.transform.position = Owner.HomeRegion.transform.position;

                if ( Owner.NetPlayer != null ) {
                    Owner.NetPlayer.Nettrans.SendData( );
                }

                Vector3 _dir = Owner.Ball.transform.position - Owner.transform.position;

                // The vertical part is dropped so the player turns only around the vertical axis
                // to face the ball.
                _dir.y = 0;
                Owner.transform.forward = _dir;

                // Copies the new facing to the physics object and stops the body, so the snap
                // leaves no leftover motion.
                Owner.PhysicGO.transform.rotation = Owner.transform.rotation;

                Owner.Body.velocity = Vector3.zero;
            }
        }
    }

    public override void OnFixedUpdate( BasePlayer Owner ) {
    }

    public override void OnFinish( BasePlayer Owner, BaseState<BasePlayer> toState ) {
        // Clears the kicker flag on leaving, so this player is only placed at the centre again if
        // isKicker is set once more.
        Owner.isKicker = false;
    }

    public void RecoverCollision( ) {
    }
}
