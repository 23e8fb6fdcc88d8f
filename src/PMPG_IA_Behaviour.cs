/*
 * Moves an AI teammate around a circle centred on the origin, one waypoint at a time. It passes
 * the ball low to the game's player whenever the AI holds it and its base state is empty. OnBegin
 * stores the owner and sets the steering behaviours. GetPos yields each waypoint and advances the
 * angle, and OnUpdate asks for the next waypoint on arrival.
 */
using UnityEngine;

public class PMPG_IA_Behaviour : BaseState<IAPlayer> {

    public float offsetGrade;

    private Vector3 target;

    public float distance = 7.0f;
    public float sign = 1.0f;
    public float currentEuler;
    public float step = 15;

    private IAPlayer Owner;

    public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState) {
        this.Owner = Owner;
        Owner.Steering.ObstacleAvoidanceOn();
        Owner.Steering.ArriveOn();
        Owner.Steering.WallAvoidanceOn();
        Owner.Steering.ObstacleAvoidanceOn();
        Owner.Steering.PursuitOff();
        Owner.Steering.SeekOff();
        NextWayPoint();
    }

    public Vector3 GetPos() {
        // Example: offsetGrade 90, currentEuler 0 and distance 4.5 give (0, 0, -4.5). With sign 1
        // and step 15 the angle then becomes 15, so a full lap takes 24 waypoints.
        target = Quaternion.Euler(0, currentEuler + offsetGrade, 0) * Vector3.right * distance;
        currentEuler += sign * step;
        return target;
    }

    private void NextWayPoint() {
        GetPos();
        // Uses the Owner field stored by OnBegin, so OnBegin must run before OnUpdate can reach
        // this.
        Owner.Steering.SetTarget(target);
    }

    public override void OnActivateStateMachine(IAPlayer Owner) {
    }
    public override void OnDisactivateStateMachine(IAPlayer Owner) {
    }
    public override void OnUpdate(IAPlayer Owner) {
        if (Owner.ControllingBall && Owner.BasePlayerStateMachine.IsState(null)) {
            var g = Owner.bg as PassMePleaseGame;
            // Relies on Owner.bg being a PassMePleaseGame, because the as cast yields null for any
            // other type.
            Owner.PassTo(g.player, g.player.transform.position, PassToTarget.PASS_TYPE.LOW, false);
        } else {
            if (Owner.Steering.AtTarget()) {
                NextWayPoint();
            }
        }
    }
    public override void OnFixedUpdate(IAPlayer Owner) {
    }
    public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState) {
    }
}
