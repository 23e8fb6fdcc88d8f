/*
 * Drives the animator's "Activate" flag, which turns on when the user's virtual money is 5 or
 * less, but only after a delay with no window open. Start schedules Activation after time seconds,
 * and Activation sets start, after which Update re-reads the balance every frame. Any open system
 * window, or any UI screen unless IgnoreScreens is set, clears start and the flag. Once windows
 * close, Update schedules Activation again, and invoked keeps a second call from being queued.
 */
using UnityEngine;

public class MoreMoney : MonoBehaviour
{
	public UIScreen ControlScreen;
	public bool IgnoreScreens;

	public Animator animator;

	bool tired;
	public bool start;
	bool invoked;
	public float time = 5f;
	// Use this for initialization
	void Start () {

		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}

		tired = false;
		animator.SetBool("Activate", false);
		start = false;
		invoked = true;
		Invoke ("Activation", time);
	}

	public void Activation()
	{
		tired = UserInventory.Singleton.InventoryData.VirtualMoney <= 5;
		start = true;
		invoked = false;
		animator.SetBool("Activate", tired);
	}

	// Update is called once per frame
	void Update () 
	{
		if (ControlScreen != null)
		{
			if (ControlScreen.state == UIScreen.STATE.HIDDING || ControlScreen.state == UIScreen.STATE.HIDDEN)
			{
				animator.SetBool("Activate", false);
				return;
			}
		}


		if (start)
		{
			tired = UserInventory.Singleton.InventoryData.VirtualMoney <= 5;
		}
		else
		{
			tired = false ;
		}


		bool noWindowOpen = SystemWindow.GetCurrentWindowNumber() == 0;

		noWindowOpen = noWindowOpen && ((!IgnoreScreens && UIScreen.GetCurrentWindowNumber() == 0) || IgnoreScreens);
		if (noWindowOpen)
		{
			if (start)
			{
				animator.SetBool("Activate", tired);
			}
			else if (!invoked)
			{
				invoked = true ;
				Invoke ("Activation", time);
			}
		}
		else
		{
			// Clearing invoked lets the next window-free frame schedule Activation again; any
			// Invoke already pending is not cancelled and will still set start when it fires.
			invoked = false ;
			start = false;
			animator.SetBool("Activate", false);
		}
	}
}
