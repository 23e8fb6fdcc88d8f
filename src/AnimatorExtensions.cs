/*
 * Extension helpers on Animator that read the active state, put parameters back to their defaults
 * and run callbacks tied to state changes. Each of the three CallMe entry points builds an
 * iterator, wraps it in a ManagedCoroutine, starts it on the given MonoBehaviour and returns the
 * wrapper. The iterators check the layer's current state info once per frame. When their condition
 * is met they call the callback with the animator and userData. ResetAnimator clears the
 * parameters before it plays the requested state.
 */
using UnityEngine;
using System.Collections;

public static class AnimatorExtensions
{    
    /// <summary>
    /// A state that the layer is moving into wins over the current one. Time is the fractional part
    /// of normalizedTime, so a looping state at 2.3 reports 0.3.
    /// </summary>
    public static void GetCurrentState(this Animator animator, int layer, ref float time, ref int name)
    {
        var info = animator.GetNextAnimatorStateInfo(layer);
        // A zero shortNameHash from GetNextAnimatorStateInfo means no transition is under way, so
        // the current state is used.
        if (info.shortNameHash == 0)
        {
            info = animator.GetCurrentAnimatorStateInfo(layer);
        }
        name = info.shortNameHash;
        time = info.normalizedTime % 1.0f;
    }

	public static void ResetParameters(this Animator animator){
		// Triggers are cleared, while int, float and bool parameters take the default values
		// declared in the controller. Any other type is left alone.
		foreach (var parameter in animator.parameters){
			switch (parameter.type){
				case AnimatorControllerParameterType.Trigger: 
					animator.ResetTrigger (parameter.name); break;
				case AnimatorControllerParameterType.Int: 
					animator.SetInteger(parameter.name, parameter.defaultInt); break;
				case AnimatorControllerParameterType.Float: 
					animator.SetFloat(parameter.name, parameter.defaultFloat); break;
				case AnimatorControllerParameterType.Bool: 
					animator.SetBool(parameter.name, parameter.defaultBool); break;
				default: break;
			}
		}
	}
	
	public static void ResetAnimator(this Animator animator, string initialState, int layer){
		// Parameters are reset first so that leftover values do not carry into the state that is
		// played.
		ResetParameters (animator);
		animator.Play (initialState, layer);
	}
	public delegate void AnimatorCallback(Animator animator, UnityEngine.Object obj);
	public static ManagedCoroutine CallMeWhenFinishState(this Animator animator, MonoBehaviour mono, int layer, string StateName, AnimatorCallback callback = null, UnityEngine.Object userData = null){
		var coroutine 	= CallMeWhenFinishStateCoroutine(animator,layer,StateName,callback, userData);
		var managed 	= new ManagedCoroutine (coroutine);
		mono.StartCoroutine (managed.Start());
		return managed;
	}
	public static ManagedCoroutine CallMeWhenFinishStateWaiting(this Animator animator, MonoBehaviour mono, int layer, string StateName, AnimatorCallback callback = null, UnityEngine.Object userData = null)
	{
		var coroutine 	= WaitAndCallMeWhenFinishStateCoroutine(animator, layer, StateName, callback, userData);
		var managed 	= new ManagedCoroutine(coroutine);
		mono.StartCoroutine (managed.Start());
		return managed;
	}
	public static ManagedCoroutine CallMeAtStateTime(this Animator animator, MonoBehaviour mono, int layer, string StateName, float normalizedTime, AnimatorCallback callback = null, UnityEngine.Object userData = null)
	{
		var coroutine 	= CallMeAtStateTimeCoroutine(animator, layer, StateName, normalizedTime, callback, userData);
		var managed 	= new ManagedCoroutine(coroutine);
		mono.StartCoroutine (managed.Start());
		return managed;
	}
	/// <summary>
	/// The callback runs at the first check where the layer is not in StateName. If the layer is
	/// not in that state when polling begins, it runs without waiting.
	/// </summary>
	public static IEnumerator CallMeWhenFinishStateCoroutine(Animator animator, int layer, string StateName, AnimatorCallback callback, UnityEngine.Object userData){
		while (animator.GetCurrentAnimatorStateInfo(layer).IsName(StateName)) { yield return null; }
		if (callback != null) callback (animator, userData);
	}
	/// <summary>
	/// The first loop waits for StateName to be entered, so this works when called before the
	/// transition into it. If the state is never entered, the callback never runs.
	/// </summary>
	public static IEnumerator WaitAndCallMeWhenFinishStateCoroutine(Animator animator, int layer, string StateName, AnimatorCallback callback, UnityEngine.Object userData){
		while (!animator.GetCurrentAnimatorStateInfo (layer).IsName (StateName)) {
			yield return null;		
		}
		while (animator.GetCurrentAnimatorStateInfo(layer).IsName(StateName)) { yield return null; }
		if (callback != null) callback (animator, userData);
	}
	/// <summary>
	/// lastTime stays 0, so for a positive time the loop ends on the first frame where
	/// normalizedTime &gt;= time (time 0.5 fires when normalizedTime reaches 0.5). With time &lt;=
	/// 0 it ends only when the state is left, and leaving the state early also runs the callback.
	/// </summary>
	public static IEnumerator CallMeAtStateTimeCoroutine(Animator animator, int layer, string StateName, float time, AnimatorCallback callback, UnityEngine.Object userData){
		float lastTime = 0;
		while (animator.GetCurrentAnimatorStateInfo(layer).IsName(StateName)) 
		{ 
			float currentTime = animator.GetCurrentAnimatorStateInfo(layer).normalizedTime;
			if (lastTime < time && currentTime >= time) break;
            yield return null; 
		}
		if (callback != null) callback(animator, userData);
	}
}
