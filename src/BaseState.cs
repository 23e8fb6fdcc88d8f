/// <summary>
/// State for StateMachine; T is the owner passed to every callback so one state instance can serve
/// several owners.
/// </summary>
public abstract class BaseState<T>
{	
	protected BaseState() { }

	///<summary>
	/// Use to execute something when state changes
	///</summary>
	public abstract void OnBegin(T  Owner, BaseState<T> fromState);
	public abstract void OnUpdate(T Owner);
	public abstract void OnFixedUpdate(T Owner);
	///<summary>
	/// Use to execute something when state finish
	///</summary>
	public abstract void OnFinish(T Owner,BaseState<T> toState);
	/// <summary>
	/// Called by StateMachine.Enabled on the current state when the machine is switched off; the
	/// next method is its counterpart for switching back on.
	/// </summary>
	public abstract void OnDisactivateStateMachine(T Owner);
	public abstract void OnActivateStateMachine(T Owner);
}
