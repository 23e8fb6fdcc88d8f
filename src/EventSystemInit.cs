/*
 * Copies the player's saved input bindings onto the UI event system's standalone input module, so
 * menu navigation, submit and cancel use the same axes and buttons as the rest of the game. Setup
 * runs from both Awake and OnEnable. A binding stored as "Empty" leaves the module's current name
 * in place.
 */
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

    void Setup()
    {
        // The inspector value wins; only when it is unset is the EventSystem on this same object
        // used.
        if (system == null)
            system = GetComponent<EventSystem>();

        MyInputScript.RescueInputFromPlayerPrefs();
        var info = MyInputScript.InputMap;
        StandaloneInputModule module = system.GetComponent<StandaloneInputModule>();
        // If the event system has no StandaloneInputModule, nothing is remapped.
        if (module != null)
        {
            module.horizontalAxis = info.InputMapping[(int)MyInputScript.ACTION.X_AXIS] !="Empty"? info.InputMapping[(int)MyInputScript.ACTION.X_AXIS]: module.horizontalAxis;
            module.verticalAxis= info.InputMapping[(int)MyInputScript.ACTION.Y_AXIS] != "Empty" ? info.InputMapping[(int)MyInputScript.ACTION.Y_AXIS] : module.verticalAxis;
            module.submitButton= info.InputMapping[(int)MyInputScript.ACTION.B_SHOOT] != "Empty" ? info.InputMapping[(int)MyInputScript.ACTION.B_SHOOT] : module.submitButton;
            module.cancelButton= info.InputMapping[(int)MyInputScript.ACTION.B_PASS] != "Empty" ? info.InputMapping[(int)MyInputScript.ACTION.B_PASS] : module.cancelButton;
        }
    }
}
