/*
 * Keeps the Input Manager names for the eight ACTION slots, stores them as JSON in PlayerPrefs and
 * lets the player rebind each slot from a settings screen. Pressing an entry starts a coroutine
 * that scans numbered gamepad axes and buttons each frame until one passes a threshold. The found
 * name is then swapped with any slot already using it, saved, shown in the label and pushed to the
 * EventSystem's StandaloneInputModule. Update suspends UI navigation during a scan and cancels the
 * scan when the selection changes. InputMgr reads the static InputMap to call Input.GetAxis by
 * slot.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Wrapper that lets JsonUtility serialize the list; the 8 is only an initial capacity, and the
/// list starts empty.
/// </summary>
[Serializable]
public class InputInfo
{
    public List<string> InputMapping = new List<string>(8);

}
public class MyInputScript : MonoBehaviour
{
    /// <summary>
    /// Enum values index InputMapping and texts, so this order must match the eight stored entries.
    /// </summary>
    public enum ACTION { X_AXIS, Y_AXIS, B_SHOOT, B_PASS, B_POWERUP, B_LPOWERUP, B_RPOWERUP, B_SETTINGS }

    public List<Text> texts = new List<Text>();
    ACTION currentAction;

    bool scanMode;
    bool axisMode;
    /// <summary>
    /// Static and shared by every instance; loading from PlayerPrefs replaces the whole object.
    /// </summary>
    public static InputInfo InputMap = new InputInfo();

    Transform targetTransform;
    EventSystem system;

    LocalizationMgr mgr;

    /// <summary>
    /// Eight empty slots are filled before loading. A saved mapping then replaces InputMap
    /// entirely; otherwise SetDefaultInput writes into these slots.
    /// </summary>
    void Start()
    {
        mgr = FindObjectOfType<LocalizationMgr>();
        system = EventSystem.current;
        InputMap.InputMapping.Clear();

        for (int i = 0; i < 8; i++)
        {
            InputMap.InputMapping.Add(string.Empty);
        }

        RescueInputFromPlayerPrefs();

        AssignCurrentValues();
    }

    public void AssignCurrentValues()
    {
        for (int i = 0; i < 8; i++)
        {
            texts[i].text = InputMap.InputMapping[i];
        }
    }

    GameObject last;

    public static void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteKey("InputMapping");
    }

    public static void SaveInputOnPlayerPrefs()
    {

        string jsondata = JsonUtility.ToJson(InputMap);
        PlayerPrefs.SetString("InputMapping", jsondata);
    }

    public static void RescueInputFromPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("InputMapping"))
        {
            string jsondata = PlayerPrefs.GetString("InputMapping");
            InputMap = JsonUtility.FromJson<InputInfo>(jsondata);
        }
        else
        {
            SetDefaultInput();
        }
    }

    /// <summary>
    /// Deletes the saved key, ensures eight slots exist and writes the default names.
    /// </summary>
    public static void SetDefaultInput()
    {
        ClearPlayerPrefs();
        if (InputMap.InputMapping.Count < 8)
        {
            InputMap.InputMapping.Clear();
            for (int i = 0; i < 8; i++)
            {
                InputMap.InputMapping.Add(string.Empty);
            }
        }

        InputMap.InputMapping[(int)ACTION.X_AXIS] = "Horizontal";
        InputMap.InputMapping[(int)ACTION.Y_AXIS] = "Vertical";
        InputMap.InputMapping[(int)ACTION.B_SHOOT] = "Fire1";
        InputMap.InputMapping[(int)ACTION.B_PASS] = "Fire2";
        InputMap.InputMapping[(int)ACTION.B_POWERUP] = "Fire3";
        InputMap.InputMapping[(int)ACTION.B_LPOWERUP] = "Fire6";
        InputMap.InputMapping[(int)ACTION.B_RPOWERUP] = "Fire7";
        InputMap.InputMapping[(int)ACTION.B_SETTINGS] = "Submit";

    }

    /// <summary>
    /// Does not save, so the defaults persist only once a later rebinding calls
    /// SaveInputOnPlayerPrefs.
    /// </summary>
    public void ResetToDefault()
    {
        SetDefaultInput();
        AssignCurrentValues();
        UpdateInput();
    }
    /// <summary>
    /// Checks GamePadAxis 0 to 26 in order and returns the first whose absolute value exceeds 0.5,
    /// or the sentinel "Empty". These names must exist in the Input Manager, since Input.GetAxis
    /// throws for unknown names.
    /// </summary>
    public string ScanAxis()
    {
        for (int i = 0; i < 27; ++i)
        {
            string axis = "GamePadAxis " + i;
            float val = Mathf.Abs(Input.GetAxis(axis));
            if (val > 0.5f)
                return axis;
        }

        return "Empty";
    }
    /// <summary>
    /// Same scan over GamePadButton 0 to 18 with a lower 0.1 threshold.
    /// </summary>
    string ScanButton()
    {
        var timescale = Time.timeScale;
        for (int i = 0; i < 19; ++i)
        {
            string axis = "GamePadButton " + i;
            float val = Mathf.Abs(Input.GetAxis(axis));
            if (val > 0.1f)
            {
                Time.timeScale = timescale;
                return axis;
            }

        }
        Time.timeScale = timescale;
        return "Empty";
    }

    /// <summary>
    /// Ends the scan loop and the coroutine, leaving the current binding unchanged.
    /// </summary>
    void Stop()
    {
        scanMode = false;
        StopAllCoroutines();
    }

    /// <summary>
    /// Each handler is ignored while a scan runs. Only the two axis slots restrict scanning to
    /// axes; button slots try buttons first and then fall back to axes.
    /// </summary>
    public void OnPressXAxis(Transform t)
    {
        if (scanMode)
            return;

        targetTransform = t;
        currentAction = ACTION.X_AXIS;
        axisMode = true;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }

    public void OnPressYAxis(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.Y_AXIS;
        axisMode = true;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }

    public void OnPressShoot(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_SHOOT;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }

    public void OnPressPass(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_PASS;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }

    public void OnPressPowerUp(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_POWERUP;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressLPower(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_LPOWERUP;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressRPower(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_RPOWERUP;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }
    public void OnPressSettings(Transform t)
    {
        if (scanMode)
            return;
        targetTransform = t;
        currentAction = ACTION.B_SETTINGS;
        axisMode = false;
        scanMode = true;
        StartCoroutine(WaitToUserInput());
    }

    IEnumerator WaitToUserInput()
    {
        // Scanning starts after 0.25 s of real time, so input still held from activating the entry
        // is not read at once, and a zero timeScale does not stall the wait.
        yield return new WaitForSecondsRealtime(0.25f);
        var Text = targetTransform.GetComponent<Text>();
        // One scan per frame until a name is found or Stop clears scanMode; until then the label
        // shows the localized prompt.
        while (scanMode)
        {
            string input = "Empty";
            if (axisMode)
                input = ScanAxis();
            else
            {
                input = ScanButton();
                if (input == "Empty")
                    input = ScanAxis();
            }

            if (input != "Empty")
            {
                // Must run before the slot is overwritten, because the clashing slot receives this
                // slot's old name.
                CheckCoincidence((int)currentAction, input);
                InputMap.InputMapping[(int)currentAction] = input;
                UpdateInput();
                if (targetTransform != null)
                {
                    Text.text = input;
                }

                SaveInputOnPlayerPrefs();
                scanMode = false;
            }
            else
            {
                Text.text = mgr.GetLocalizatedKey("BInsertKey");
            }

            yield return null;
        }
    }

    /// <summary>
    /// Gives the first other slot holding value this slot's current name, so a rebind becomes a
    /// swap. Example: with Shoot = GamePadButton 0 and Pass = GamePadButton 1, binding Shoot to
    /// GamePadButton 1 sets Pass to GamePadButton 0 and updates its label.
    /// </summary>
    void CheckCoincidence(int currentAction, string value)
    {
        int string2change = -1;
        for (int i = 0; i < InputMap.InputMapping.Count; i++)
        {
            if (i != currentAction && InputMap.InputMapping[i] == value)
            {
                string2change = i;
                break;
            }
        }

        if (string2change != -1)
        {
            InputMap.InputMapping[string2change] = InputMap.InputMapping[currentAction];
            texts[string2change].text = InputMap.InputMapping[string2change];
        }
    }

    /// <summary>
    /// Lets UI navigation, submit and cancel follow the X, Y, Shoot and Pass bindings; an "Empty"
    /// slot keeps the module's previous name.
    /// </summary>
    void UpdateInput()
    {
        var m = this.system.GetComponent<StandaloneInputModule>();
        m.horizontalAxis = InputMap.InputMapping[(int)ACTION.X_AXIS]!="Empty"?InputMap.InputMapping[(int)ACTION.X_AXIS]:m.horizontalAxis;
        m.verticalAxis = InputMap.InputMapping[(int)ACTION.Y_AXIS] != "Empty" ? InputMap.InputMapping[(int)ACTION.Y_AXIS] : m.verticalAxis;
        m.submitButton = InputMap.InputMapping[(int)ACTION.B_SHOOT] != "Empty" ? InputMap.InputMapping[(int)ACTION.B_SHOOT] : m.submitButton;
        m.cancelButton = InputMap.InputMapping[(int)ACTION.B_PASS] != "Empty" ? InputMap.InputMapping[(int)ACTION.B_PASS] : m.cancelButton;
    }

    void Update()
    {
        if (system == null)
        {
            system = EventSystem.current;
            return;
        }
        // Navigation is off during a scan so the input being captured does not also move the UI
        // selection.
        system.sendNavigationEvents = !scanMode;
       var _last = system.currentSelectedGameObject;
        // Selecting a different, non-null object cancels a running scan; clearing the selection
        // does not.
        if (_last!=last&& _last!=null)
        {
            Stop();
        }
        last = _last;
    }

    /// <summary>
    /// Builds Input Manager asset YAML defining GamePadAxis 0 to 27 as joystick axes (type 2, axis
    /// i, dead zone 0.1) and GamePadButton 0 to 19 bound to joystick button i. The buttons use
    /// gravity and sensitivity 1000 so their value reaches 0 or 1 almost at once. These are the
    /// names ScanAxis and ScanButton read. The text overwrites a fixed file path.
    /// </summary>
    void GenerateInputFile()
    {
        string text = "%YAML 1.1\n%TAG !u! tag:unity3d.com,2011:\n--- !u!13 &1\nInputManager:\n" +
           "   m_ObjectHideFlags: 0\n   serializedVersion: 2\n   m_Axes:\n";

        for (int i = 0; i < 28; i++)
        {
            text = text + "   - serializedVersion: 3\n" +
                          "     m_Name: GamePadAxis " + i + "\n" +
                          "     descriptiveName:\n" +
                          "     descriptiveNegativeName:\n" +
                          "     negativeButton:\n" +
                          "     positiveButton:\n" +
                          "     altNegativeButton:\n" +
                          "     altPositiveButton:\n" +
                          "     gravity: 0\n" +
                          "     dead: 0.1\n" +
                          "     sensitivity: 1\n" +
                          "     snap: 0\n" +
                          "     invert: 0\n" +
                          "     type: 2\n" +
                          "     axis: " + i + "\n" +

                          "     joyNum: 0\n";
        }

        for (int i = 0; i < 20; i++)
        {

            text = text + "   - serializedVersion: 3\n" +
                           "     m_Name: GamePadButton " + i + "\n" +
                           "     descriptiveName:\n" +
                           "     descriptiveNegativeName:\n" +
                           "     negativeButton:\n" +
                           "     positiveButton:  joystick button " + i + "\n" +
                           "     altNegativeButton:\n" +
                           "     altPositiveButton:\n" +
                           "     gravity: 1000\n" +
                           "     dead: 0.001\n" +
                           "     sensitivity: 1000\n" +
                           "     snap: 0\n" +
                           "     invert: 0\n" +
                           "     type: 0\n" +
                           "     axis: 0\n" +

                           "     joyNum: 0\n";
        }

        File.WriteAllText("C:/test/InputManager.asset", text);
    }
}
