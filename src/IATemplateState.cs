/*
 * Defines an IAPlayer state whose begin, update, fixed-update, finish and machine activation hooks
 * all have empty bodies, so while it is current it changes neither steering nor state.
 */
using UnityEngine;

public class IATemplateState : BaseState<IAPlayer>
{
    #region Variables

    #endregion

    #region Main Methods

    public override void OnBegin(IAPlayer Owner, BaseState<IAPlayer> fromState)
    {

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

    #endregion

    #region Methods

    #endregion
}
