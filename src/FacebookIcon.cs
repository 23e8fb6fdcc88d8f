using UnityEngine;

/// <summary>
/// Shows the disconnect object only while the FacebookAPI found at start reports a login.
/// </summary>
public class FacebookIcon : MonoBehaviour
{
    public GameObject Disconnect;

    private FacebookAPI facebook;

    // Use this for initialization
    private void Start()
    {
        facebook = FindObjectOfType<FacebookAPI>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (facebook != null)
        {
            Disconnect.active = facebook.logged;
        }
    }
}
