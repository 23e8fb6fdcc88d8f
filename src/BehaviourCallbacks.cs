using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Animator state behaviour that forwards enter, exit and update to callbacks registered per state.
/// </summary>
public class BehaviourCallbacks : StateMachineBehaviour {

	/// <summary>
	/// The event type.
	/// </summary>
	public enum EVENT
	{
		ON_ENTER = 0,
		ON_EXIT = 1,
		ON_UPDATE = 2,
		COUNT = 3
	}

	// A Callback delegate type
	public delegate void BehaviourCallback(BehaviourCallbacks bh,Animator animator, AnimatorStateInfo stateInfo, int layerIndex);

	/// <summary>
	/// Outer key is the event kind; inner key is the state's shortNameHash, so one behaviour can
	/// serve several states.
	/// </summary>
	public Dictionary<EVENT, System.Collections.Generic.Dictionary<int , BehaviourCallback > > Events;

	/// <summary>
	/// Sets the event callback.
	/// </summary>
	/// <param name="evt">Evt.</param>
	/// <param name="AnimationId">Animation identifier.</param>
	/// <param name="callback">Callback.</param>
	public void SetEventCallback(EVENT evt,int AnimationId, BehaviourCallback callback)
	{
		// Inits
		if (Events == null)
			Events = new Dictionary<EVENT, System.Collections.Generic.Dictionary<int , BehaviourCallback > >((int)EVENT.COUNT);
	
		Dictionary<int,BehaviourCallback> RelatedEvent = null;
		if (!Events.ContainsKey(evt))
		{
			RelatedEvent = new Dictionary<int, BehaviourCallback>();
			Events.Add(evt,RelatedEvent);
		}
		else
		{
			RelatedEvent = Events[evt];
		}

		// Registering again for the same event and state replaces the earlier callback; only one
		// is kept.
		if (!RelatedEvent.ContainsKey(AnimationId))
		{
			RelatedEvent.Add(AnimationId,callback);
		}
		else
		{
			RelatedEvent[AnimationId] = callback;
		}
		
	}


	/// <summary>
	/// Executes the event.
	/// </summary>
	/// <param name="evt">Evt.</param>
	private void ExecuteEvent(EVENT evt,Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if ( Events != null && Events.ContainsKey(evt) )
		{
			Dictionary<int,BehaviourCallback> RelatedEvent = Events[evt];
			// Lookup uses shortNameHash, so AnimationId must be registered as
			// Animator.StringToHash of the state name, not the full path.
			if (RelatedEvent.ContainsKey(stateInfo.shortNameHash))
			{
				// A null callback is tolerated and simply skipped.
				if (RelatedEvent[stateInfo.shortNameHash] != null)
					RelatedEvent[stateInfo.shortNameHash](this,animator, stateInfo, layerIndex);
			}
		}
	}
	/// <summary>
	/// Raises the state enter event.
	/// </summary>
	/// <param name="animator">Animator.</param>
	/// <param name="stateInfo">State info.</param>
	/// <param name="layerIndex">Layer index.</param>
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{ 
		ExecuteEvent(EVENT.ON_ENTER,animator, stateInfo, layerIndex);
	}
	/// <summary>
	/// Raises the state exit event.
	/// </summary>
	/// <param name="animator">Animator.</param>
	/// <param name="stateInfo">State info.</param>
	/// <param name="layerIndex">Layer index.</param>
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		ExecuteEvent(EVENT.ON_EXIT,animator, stateInfo, layerIndex); 
	}
	/// <summary>
	/// Raises the state update event.
	/// </summary>
	/// <param name="animator">Animator.</param>
	/// <param name="stateInfo">State info.</param>
	/// <param name="layerIndex">Layer index.</param>
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{ 
		ExecuteEvent(EVENT.ON_UPDATE,animator, stateInfo, layerIndex); 
	}

}
