/*
 * Defines a state for BasePlayer rather than IAPlayer whose every hook is empty, so while it is
 * current its machine's updates do nothing and this state triggers no transition.
 */
using UnityEngine;

public class StupidIAState : BaseState<BasePlayer>
{
    #region Variables

    #endregion

    #region Main Methods

    public override void OnBegin(BasePlayer Owner, BaseState<BasePlayer> fromState)
    {

    }

    public override void OnActivateStateMachine(BasePlayer Owner)
    {

    }

    public override void OnDisactivateStateMachine(BasePlayer Owner)
    {

    }

    public override void OnUpdate(BasePlayer Owner)
    {

    }

    public override void OnFixedUpdate(BasePlayer Owner)
    {

    }

    public override void OnFinish(BasePlayer Owner, BaseState<BasePlayer> toState)
    {
    }

    #endregion

    #region Methods

    #endregion
}
