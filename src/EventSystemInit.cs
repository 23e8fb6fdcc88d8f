using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemInit : MonoBehaviour
{
    public EventSystem system;

    void Awake()
    {
        Setup();
    }

    private void OnEnable()
    {
        Setup();
    }

    /// <summary>
    /// Called from both Awake and OnEnable so that mappings saved while the object was inactive are
    /// picked up when it comes back.
    /// </summary>
    void Setup()
    {
        if (system == null)
            system = GetComponent<EventSystem>();

        MyInputScript.RescueInputFromPlayerPrefs();
        var info = MyInputScript.InputMap;
        StandaloneInputModule module = system.GetComponent<StandaloneInputModule>();
        if (module != null)
        {
            // An "Empty" slot keeps the module's current axis or button rather than clearing it.
            module.horizontalAxis = info.InputMapping[0] !="Empty"? info.InputMapping[0]: module.horizontalAxis;
            module.verticalAxis= info.InputMapping[1] != "Empty" ? info.InputMapping[1] : module.verticalAxis;
            module.submitButton= info.InputMapping[2] != "Empty" ? info.InputMapping[2] : module.submitButton;
            module.cancelButton= info.InputMapping[3] != "Empty" ? info.InputMapping[3] : module.cancelButton;
        }
    }
}
