/*
 * Empty state that FreezeThePatnersGame uses as a marker: while it is current, a freeze is checked
 * against the first pending pair. The game returns to it after every judged partner freeze.
 */
using UnityEngine;

public class FTPG_UserInteractionState : BaseState<FreezeThePatnersGame>
{
    public FTPG_UserInteractionState()
    { 
    
    }

    public override void OnBegin(FreezeThePatnersGame Owner, BaseState<FreezeThePatnersGame> fromState)
    {
        
    }

    public override void OnUpdate(FreezeThePatnersGame Owner)
    {
    }

    public override void OnFixedUpdate(FreezeThePatnersGame Owner)
    {
    }

    public override void OnFinish(FreezeThePatnersGame Owner, BaseState<FreezeThePatnersGame> toState)
    { 
    
    }

    public override void OnDisactivateStateMachine(FreezeThePatnersGame Owner)
    {
    }

    public override void OnActivateStateMachine(FreezeThePatnersGame Owner)
    { 
      
    }
}
