using UnityEngine;

/// <summary>
/// Asks a user already in the database which save to keep; closes as soon as the device reports no
/// internet connection.
/// </summary>
public class UserInDataBaseWin : SystemWindow {

    void Update()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            animator.SetBool("Enter", false);
        }
    }
}
