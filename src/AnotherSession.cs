/*
 * A window that, once Init runs, forces the listed other windows' Enter flag false every frame
 * while activated, so none stays open over it. OK loads the main menu, logs out through the
 * FacebookAPI component if one exists, and requests quit.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnotherSession : SystemWindow
{
    public List<Animator> anotherWindows;

    public bool activated = false;

    protected override void Awake()
    {
        base.Awake();

        activated = false;
    }

    public void Init()
    {
        activated = true;
        if (animator != null)
        {
            animator.SetBool("Enter", true);
        }

        foreach (Animator a in anotherWindows)
        {
            a.SetBool("Enter", false);
        }
    }

    public void OnPressOK()
    {
        LoadingScreen loadingScreen = FindObjectOfType<LoadingScreen>();
        loadingScreen.Load("MainMenu", false);

        FacebookAPI fb = FindObjectOfType<FacebookAPI>();
        if (fb != null)
        {
            fb.DoLoggingOut();
        }

        Application.Quit();
        animator.SetBool("Enter", false);
    }

    private void Update()
    {
       
        // Repeated each frame so windows opened after Init are closed again.
        if(activated)
        {
            foreach (Animator a in anotherWindows)
            {
                a.SetBool("Enter", false);
            }
        }
    }
}
