/*
 * AI state for IAPlayer whose lifecycle hooks are all empty. Its only logic is GetPos, which gives
 * a point on the horizontal plane at distance units from the origin, turned offsetGrade degrees
 * about Y from the +X axis.
 */
using UnityEngine;

public class C_IA_Behaviour : BaseState<IAPlayer>
{

    public float offsetGrade;

    public float CurrentMaxTime;
    public float timer;
    protected float MaxTime1 = 4.0f;
    protected float MaxTime2 = 8.0f;
    public float distance = 7.0f;

    Vector3 homePosition;

    IAPlayer Owner;
    public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
    {
    }

    public Vector3 GetPos()
    {
        // For example, an offsetGrade of 90 turns Vector3.right into (0,0,-1), so with distance 7
        // the result is (0,0,-7).
        return (Quaternion.Euler(0,offsetGrade,0) * Vector3.right) * distance;
    }

    public override void OnActivateStateMachine(IAPlayer Owner)
    {
    }

    public override void OnDisactivateStateMachine(IAPlayer Owner)
    {
    }

    public override void OnUpdate(IAPlayer Owner)
    {

    }

    public override void OnFixedUpdate(IAPlayer Owner)
    {
    }

    public override void OnFinish(IAPlayer Owner, BaseState<IAPlayer> toState)
    {
    }
}
