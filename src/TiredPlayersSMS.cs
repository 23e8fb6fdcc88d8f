/*
 * Drives the animator's "Activate" bool to show an alert when StoryModeData reports a tired
 * player. The tired check runs only once, in Start, and Update merely gates the flag. It clears
 * the flag while ControlScreen is hiding or hidden, or while any system window is open, or, unless
 * IgnoreScreens is set, any UI screen.
 */
using UnityEngine;

public class TiredPlayersSMS : MonoBehaviour {

	public UIScreen ControlScreen;
	public bool IgnoreScreens;

	public Animator animator;

	bool tired;

	
	// Use this for initialization
	void Start ()
	{
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		tired = StoryModeData.Singleton.SomePlayerTired();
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
		
		bool noWindowOpen = SystemWindow.GetCurrentWindowNumber() == 0;
		
		noWindowOpen = noWindowOpen && ((!IgnoreScreens && UIScreen.GetCurrentWindowNumber() == 0) || IgnoreScreens);
		if (noWindowOpen)
		{
			animator.SetBool("Activate", tired);
		}
		else
		{
			animator.SetBool("Activate", false);
		}
	}
}
