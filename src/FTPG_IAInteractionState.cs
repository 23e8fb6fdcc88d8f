/*
 * Empty state that FreezeThePatnersGame enters after the user freezes a correct member of the
 * first pending pair. While it is current, the next freeze is judged against that player's partner
 * instead of the pair.
 */
using UnityEngine;

public class FTPG_IAInteractionState : BaseState<FreezeThePatnersGame>
{
    public FTPG_IAInteractionState()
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
