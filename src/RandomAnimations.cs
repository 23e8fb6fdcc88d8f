/*
 * Loops a character between idle and action. Idle lowers the Speed parameter to minSpeed, sets the
 * ball flags, waits ten seconds, then flips slide and starts RunAndShoot. RunAndShoot speeds up to
 * 1, fires Slide or Action3 and restarts Idle, so slides and shots alternate.
 */
using UnityEngine;
using System.Collections;

public class RandomAnimations : MonoBehaviour 
{
	public Animator animator;
	public float speed;
	public bool slide = false;
	public float minSpeed = 0.1f;
	// Use this for initialization
	void Start () 
	{
		animator.SetFloat ("Speed", minSpeed);
		StartCoroutine (Idle ());
	}

	private IEnumerator Idle()
	{
		while (speed > minSpeed && !slide) 
		{
			// Decays by 0.3 per second, e.g. from 1 to 0.1 takes 3 s. The loop is skipped while
			// the field slide is true.
			speed -=0.3f * Time.deltaTime;
			speed = Mathf.Clamp (speed, minSpeed, 1f);
			animator.SetFloat ("Speed", speed);
			yield return null;
		}
		animator.SetBool ("ControllingBall", true);
		animator.SetBool ("IsGoalKeeper", false);
		animator.SetBool ("IsInArea", false);
		yield return new WaitForSeconds( 10 );

		slide = !slide;
		StartCoroutine (RunAndShoot (slide));
	}

	private IEnumerator RunAndShoot(bool slide)
	{
		animator.SetBool ("ControllingBall", !slide);
		animator.SetBool ("IsGoalKeeper", false);
		animator.SetBool ("IsInArea", false);
	
		while (speed < 1) 
		{
			speed +=0.5f * Time.deltaTime;
			speed = Mathf.Clamp (speed, minSpeed, 1f);
			animator.SetFloat ("Speed", speed);
			yield return null;
		}

		yield return new WaitForSeconds( 2.35f );

		animator.SetTrigger( slide? "Slide": "Action3" );


		if (slide) {
			yield return new WaitForSeconds (1f);
			// After a slide, speed drops to minSpeed; after a shot it is set to 0.5, so the next
			// Idle decays from there.
			speed = minSpeed;
			animator.SetFloat ("Speed", speed);
		} else {
			yield return new WaitForSeconds(.7f);
			speed = .5f;
			animator.SetFloat ("Speed", speed);
		}


		StartCoroutine (Idle ());
		
	}
}
