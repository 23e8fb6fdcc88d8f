/*
 * Animates a localized loading label with trailing dots while the animator is in its shown state.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingControl : MonoBehaviour
{
	public Animator animator;
	private BehaviourCallbacks bc;
	private LocalizationStringId localization;
	public Text text;
	private float time = 0;
	private float ndots = 0;
	private LocalizationMgr mgr = null;
	private bool Upd = false;

	void Start ()
	{
		animator = GetComponent<Animator> ();
		bc = animator.GetBehaviour <BehaviourCallbacks> ();
		// Both callbacks use the ON_ENTER event and differ only by state hash. Entering the
		// OnEnter state starts the dots, and entering OnHidden stops them.
		bc.SetEventCallback (BehaviourCallbacks.EVENT.ON_ENTER, 
                           Animator.StringToHash ("OnEnter"), OnEnter);

		bc.SetEventCallback (BehaviourCallbacks.EVENT.ON_ENTER, 
                              Animator.StringToHash ("OnHidden"), OnHidden);

		localization = GetComponentInChildren <LocalizationStringId> ();
	}

	public void OnHidden (BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Upd = false;
	}
	
	public void OnEnter (BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		time = 0.0f;
		ndots = 0;
		Upd = true;
	}

	void LateUpdate ()
	{
		if (Upd) {
			text.text = localization.mgr.GetLocalizatedKey (localization.Id);
			for (int i = 0; i < ndots; ++i) {
				text.text += ".";
			}

			time += Time.deltaTime;

			// A dot is added every 0.25 seconds and the count wraps from 3 back to 0, so the label
			// cycles through zero to three dots about once a second.
			if (time > 0.25f) {
				ndots++;
				if (ndots > 3) {
					ndots = 0;
				} else {
				}
				time = 0;
			}
		}
	}
}
