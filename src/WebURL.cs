/*
 * Opens the address held in URL through Application.OpenURL when OpenLink is called.
 */
using UnityEngine;

public class WebURL : MonoBehaviour {

    public string URL;

    public void OpenLink()
    {
        Application.OpenURL(URL);
    }
}
