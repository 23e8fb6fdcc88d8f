/*
 * Drives the attached Animator by hand from a named timer's DeltaTime, fetched lazily through
 * TimeMgr, with Unity's own Animator update switched off in Start.
 */
using UnityEngine;

[RequireComponent (typeof(Animator))]
public class AnimatorByTimerControlled : MonoBehaviour
{
		public string timerName = "Timer1";
		protected Timer timer;
		protected Animator animator;

		// Use this for initialization
		private void Start ()
		{
				if (animator == null) {
						animator = GetComponent<Animator> ();
				}

				animator.enabled = false;
		}
	
		// Update is called once per frame
		private void Update ()
		{
				if (timer == null) {
						timer = TimeMgr.Instance ().GetTimer (timerName);
				}

				animator.Update (timer.DeltaTime);
		}
}
