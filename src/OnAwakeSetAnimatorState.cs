/*
 * When awakened, jumps the assigned Animator straight to the named state, and does nothing if no
 * animator is assigned.
 */
using UnityEngine;

public class OnAwakeSetAnimatorState : MonoBehaviour {

	public string animationStateID;
	public Animator animator;

	// Use this for initialization
	void Awake () {

		if (animator != null)
		{
			animator.Play(animationStateID);
		}
	}
	
}
