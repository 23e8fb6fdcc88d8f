using UnityEngine;

public class CrossMarketing : MonoBehaviour
{
    public string id = "com.FenvilinGames.BasketParadox";

    public void Awake()
    {

        Debug.Log("Application Id:" + Application.identifier);
    }


	public void OnCrossMarketing()
    {
        // The market URL scheme only opens on devices with a store that handles it.
        Application.OpenURL("market://details?id=" + id);
        Singletons.LogEvent("MainMenu", "Cross Marketing","Android");
    }
}
