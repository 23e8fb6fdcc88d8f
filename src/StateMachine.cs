using UnityEngine;

/// <summary>
/// Handle all State machine
/// </summary>
[System.Serializable]
public class StateMachine<T>
{
	/// <summary>
	/// Receives the new state; it fires after the old state finishes and before the new one begins.
	/// </summary>
	public delegate void OnChangeState(BaseState<T> state);
	
	// The state machine calls this delagate when Changing state
	public event OnChangeState onChangeState;

	// Owner object
	public T Owner;

	// State hanle by State Machine
	[SerializeField]
	protected BaseState<T> pCurrentState = null;

	[SerializeField]
	protected bool enabled = true;

	/// <summary>
	/// Setting the value notifies the current state even when it is unchanged, so repeated sets
	/// repeat the callback.
	/// </summary>
	public bool Enabled{
		get { return enabled; }
		set { enabled = value;
			if( pCurrentState != null){
				if(enabled)
					pCurrentState.OnActivateStateMachine(Owner);
				else
					pCurrentState.OnDisactivateStateMachine(Owner);
			}
		}
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="owner">Owner.</param>
	public StateMachine(T owner)
	{
		Owner = owner;
	}

	/// <summary>
	/// Get currentState
	/// </summary>
	/// <returns>The current state.</returns>
	public BaseState<T> GetCurrentState()
	{
		return pCurrentState;
	}

	/// <summary>
	/// Test is State
	/// </summary>
	/// <returns><c>true</c>, if state is the state, <c>false</c> otherwise.</returns>
	/// <param name="state">State.</param>
    public bool IsState(BaseState<T> state)
    {
        return (pCurrentState == state);
    }

    ////////////////////////////////////////////////
	
	/// <summary>
	/// Set the state.
	/// </summary>
	/// <param name="state">State.</param>
	public void SetState(BaseState<T> state)
	{
        // With no owner, state changes are ignored rather than passed to the states.
        if (Owner == null)
            return;
        
        // Setting the same state again does nothing; no Finish or Begin is called.
        if (pCurrentState != state)
		{
			if (pCurrentState != null)
				pCurrentState.OnFinish(Owner,state);

			if (onChangeState != null)
				onChangeState(state);
			
			// Null is allowed and leaves the machine with no state; Update then does nothing.
			if (state != null)
				state.OnBegin(Owner,pCurrentState);

			// Assigned last so OnBegin still receives the previous state as fromState.
			pCurrentState = state;
		}
	}

	
    /// <summary>
    /// Update
    /// </summary>
    public void Update()
    {
        if (Enabled && pCurrentState != null && Owner != null)
        {
            pCurrentState.OnUpdate(Owner);
        }
    }

	/// <summary>
	/// Executre FixedUpdate of the CurrentState
	/// </summary>
    public void FixedUpdate()
    {
		if (Enabled && pCurrentState != null && Owner != null)
        {
            pCurrentState.OnFixedUpdate(Owner);
        }
    }


}
