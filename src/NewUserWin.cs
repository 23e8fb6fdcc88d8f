/*
 * Closes itself whenever the device reports no internet connection, checked every frame.
 */
using UnityEngine;

public class NewUserWin : SystemWindow {

    protected override void Awake()
    {
        base.Awake();
    }

    void Update()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            animator.SetBool("Enter", false);
        }
    }
}
