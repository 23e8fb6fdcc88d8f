/*
 * Sets the Animator bool Activate when the player has no lives left, but only after time seconds
 * with no window open. Any open system window, or any UI screen unless IgnoreScreens is set,
 * clears Activate and cancels start. Once windows close, a new delayed Activation is scheduled. A
 * hiding or hidden ControlScreen also keeps Activate off.
 */
using UnityEngine;

public class MoreLives : MonoBehaviour
{
    public UIScreen ControlScreen;
    public bool IgnoreScreens;
    public Animator animator;
    bool tired;
    public float time = 9f;
    public bool start;
    private bool invoked;

    private void Start()
    {
        if (animator == null) animator = GetComponent<Animator>();
        tired = false;
        animator.SetBool("Activate", false);
        start = false;
        // Marks the Invoke as pending so Update does not schedule a second one.
        invoked = true;
        Invoke("Activation",time);
    }

    void Activation()
    {
        tired = StoryModeData.Singleton.livesData.nLives == 0;
        start = true;
        invoked = false;
        animator.SetBool("Activate",tired);
    }

    private void Update()
    {
        if (ControlScreen!=null)
        {
            if (ControlScreen.state == UIScreen.STATE.HIDDING || ControlScreen.state == UIScreen.STATE.HIDDEN) {
                animator.SetBool("Activate", false);
                return;
            }
        }

        if (start)
        {
            tired = StoryModeData.Singleton.livesData.nLives == 0;
        }
        else
        {
            tired = false;
        }

        bool noWindowOpen = SystemWindow.GetCurrentWindowNumber() == 0 && ((!IgnoreScreens &&UIScreen.GetCurrentWindowNumber() == 0 ) ||IgnoreScreens);
        if (noWindowOpen)
        {
            if (start)
            {
                animator.SetBool("Activate", tired);
            }
            else if(!invoked)
            {
                invoked = true;
                Invoke("Activation", time);
            }
   
        }
        else
        {
             // Clearing invoked lets the next frame with no window open schedule a fresh delay.
             invoked = false;
            start = false;
            animator.SetBool("Activate",false);
        }
       
    }


}
