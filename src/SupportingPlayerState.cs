/*
 * Moves the team's supporting player to the team's best support spot and, when a pass to it looks
 * good, asks for one. Updates leave for home when play stops, when the team loses the ball or when
 * another player is the supporter, and leave for dribbling once this player controls the ball.
 * About every 0.1 seconds the pass check runs, and a successful one sends a PassMeSMS through the
 * team mail and then returns home. Finishing clears the team's SupportingPlayer if it still points
 * at this player.
 */
using UnityEngine;

public class SupportingPlayerState : BaseState<IAPlayer>
{
    #region Variables

    private PassMeSMS passMeSms;

    private float time;
    #endregion

    #region Main Methods

    public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
    {
        Owner.Steering.ArriveOn();
        Owner.Steering.WallAvoidanceOn();
        Owner.Steering.ObstacleAvoidanceOn();
        Owner.Steering.SeparationOn();
        
        // Separation is kept from the current ball owner only; the list is rebuilt on each entry
        // and any earlier pass request is cleared.
        Owner.Steering.SeparationMembers.Clear();
        Owner.Steering.SeparationMembers.Add(Owner.Ball.owner);
        passMeSms = null;
    }

    public override void OnActivateStateMachine(IAPlayer Owner)
    {

    }

    public override void OnDisactivateStateMachine(IAPlayer Owner)
    {

    }

    public override void OnUpdate(IAPlayer Owner)
    {
        if (!Owner.MyTeam.Field.GameOn)
        {
            Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
            return;
        }

        // Nothing happens while the base player machine is running a state of its own.
        if (!Owner.BasePlayerStateMachine.IsState(null)) return;

        if (Owner.MyTeam.BestSupportSpot == null) return;

        Owner.Steering.SetTarget(Owner.MyTeam.BestSupportSpot.transform.position);

        if (Owner.ControllingBall)
        {
            Owner.IA_ST_Machine.SetState(Owner.DribblingState);
            return;
        }
        else if (!Owner.MyTeam.HasPossesion)
        {
            Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
            return;
        }

        // Players are matched by transform, so only the player the team chose as supporter stays
        // in this state.
        if (Owner.MyTeam.SupportingPlayer == null || Owner.MyTeam.SupportingPlayer.transform != Owner.transform)
        {
            Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
            return;
        }

        time += Time.deltaTime;

        // The check is throttled: deltaTime accumulates until it reaches 0.1 s and then resets, so
        // at 60 fps it runs about every sixth frame.
        if (time < .1f) return;
        else time = 0;

        Vector3 a = Vector3.zero;
        // ownerCanShoot: the ball owner has a shot of its own, so no pass is asked for.
        bool ownerCanShoot = Owner.Ball.Owner != null && Owner.Ball.Owner.MyTeam.CanShootToGoal(Owner.Ball.Owner.transform.position, .5f, ref a);
        // waitingAtSpot: already at the support spot and the owner cannot shoot.
        bool waitingAtSpot = Owner.Ball.Owner != null && Owner.Steering.AtTarget() && !ownerCanShoot;
        // hasOpenShot: this player has a shot and both it and the owner have no enemy within 2 units;
        // Owner.EnemiesByDistance is indexed without a count check.
        bool hasOpenShot = Owner.Ball.Owner != null && !ownerCanShoot && Owner.MyTeam.CanShootToGoal(Owner.transform.position, .5f, ref a) && !Owner.IsThreatened && Owner.Ball.Owner.EnemiesByDistance.Count > 0 && Owner.Ball.Owner.EnemiesByDistance[0].distance > 2 && Owner.EnemiesByDistance[0].distance > 2;

        // Both of this player's colliders are off only during the CanPass check and are turned
        // back on along the sending path and the fall-through alike.
        Owner.Collider.enabled = false;
        Owner.FeetsCollider.enabled = false;

        if (waitingAtSpot || hasOpenShot)
        {
            // The pass lane runs from the owner to the spot WhereIWillStay predicts, not to this
            // player's current position.
            if (Owner.MyTeam.CanPass(Owner.Ball.Owner.transform.position, Owner.WhereIWillStay(Owner.PassPrediction, Owner.Ball.Owner),
                Owner.RadiusRayToPass, Owner.EnemyDistanceInPassPosition
            , false)
            && passMeSms == null)
            {
                Owner.Collider.enabled = true;
                Owner.FeetsCollider.enabled = true;
                if (passMeSms == null)
                {
                    passMeSms = new PassMeSMS(Owner.transform, Owner);
                }

                Owner.MyTeam.Mail.SendSMS(passMeSms);
                Owner.IA_ST_Machine.SetState(Owner.gotoHomeState);
                return;
            }
        }

        Owner.Collider.enabled = true;
        Owner.FeetsCollider.enabled = true;
    }

    public override void OnFixedUpdate(IAPlayer Owner)
    {

    }

    public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
    {
        if (Owner.MyTeam.SupportingPlayer != null && Owner.MyTeam.SupportingPlayer.transform == Owner.transform)
            Owner.MyTeam.SupportingPlayer = null;
    }

    #endregion

    #region Methods

    #endregion
}
