/*
 * Modal prompt asking whether to allow updates, writing the answer into a CheckingUpdates
 * component. Init pauses the game by message and picks an EventSystem: the current one, then the
 * ScreenManager's, then its own fallback. It saves that input module's submit and cancel axes,
 * remaps them to the shoot and pass actions, and records the selected object. On Yes or No the
 * answer is stored and the window hides. When the hidden event fires, the game resumes and
 * Reactivate restores the saved axes and selection.
 */
using UnityEngine;
using UnityEngine.UI;
using EventSystems = UnityEngine.EventSystems;

public class AskToUserForUpdates : SystemWindow
{
    public CheckingUpdates checkingUpdates;

    public bool shown = false;
    public bool activated = false;

    public GameObject SelectedOnShow;
    public EventSystems.EventSystem MyOwnSystem;

    /// <summary>
    /// Axis names saved by Init and written back by Reactivate, so Reactivate relies on Init having
    /// run first.
    /// </summary>
    public string submitButton;
    public string cancelButton;

    public Text text;
    public float oldTimeScale = 1f;

    protected override void Awake()
    {
        base.Awake();

        activated = false;
    }

    private void OnDestroy()
    {
    }

    public void Init()
    {
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.PAUSE_GAME);

        EventSystems.EventSystem system = EventSystems.EventSystem.current;
        // The ScreenManager's system is only considered when there is no current system and
        // UIScreen reports a non-zero window number.
        if (system == null && UIScreen.GetCurrentWindowNumber() != 0)
        {
            ScreenManager sc = FindObjectOfType<ScreenManager>();
            if (system == null && sc != null && sc.system != null && sc.system.enabled)
            {
                system = sc.system;
            }
        }

        // Last resort: the window's own EventSystem is switched on; Reactivate turns it off again.
        if (system == null)
        {
            system = MyOwnSystem;
            system.gameObject.SetActive(true);
        }


        oldTimeScale = Time.timeScale;

        if (system != null)
        {
            EventSystems.StandaloneInputModule input = system.GetComponent<EventSystems.StandaloneInputModule>();
            submitButton = input.submitButton;
            cancelButton = input.cancelButton;

            // Confirm and cancel now follow the shoot and pass inputs, so the prompt is answered
            // with those buttons.
            input.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            input.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];

            SelectedOnShow = system.currentSelectedGameObject;
        }

        if (SelectedOnShow != null)
            Debug.Log("Button:" + SelectedOnShow.name);

        activated = true;
        if (animator != null)
        {
            animator.SetBool("Enter", true);
        }
    }

    public void Reactivate()
    {
        // Turns off the fallback EventSystem if Init enabled it, so the scene's own system takes
        // over again.
        if(MyOwnSystem.gameObject.activeInHierarchy)
        {
            CancelNextSMS = true;
            MyOwnSystem.gameObject.SetActive(false);
        }

        EventSystems.EventSystem system = EventSystems.EventSystem.current;
        // If nothing was selected when the prompt opened, the current screen's StartOption is used
        // instead.
        if (UIScreen.GetCurrentWindowNumber() != 0 && SelectedOnShow == null)
        {
            ScreenManager sc = FindObjectOfType<ScreenManager>();

            if (sc != null)
                if (sc.currentScreen != null)
                    SelectedOnShow = sc.currentScreen.StartOption;

            if (system == null)
                system = sc.system;
        }

        if (system != null)
        {
            EventSystems.StandaloneInputModule input = system.GetComponent<EventSystems.StandaloneInputModule>();
            input.submitButton = submitButton;
            input.cancelButton = cancelButton;
        }

        // Reselection only happens once the fallback system is off, so it lands in the scene's
        // system.
        if (SelectedOnShow != null && !MyOwnSystem.gameObject.activeInHierarchy && system != null)
        {
            if (EventSystems.EventSystem.current != system)
            {
                EventSystems.EventSystem.current = system;
                
            }

            // The system is enabled just for the selection calls, then its previous enabled state
            // is put back.
            bool oldOption = system.enabled;
            system.enabled = true;
            system.SetSelectedGameObject(SelectedOnShow);

            Button b = SelectedOnShow.GetComponent<Button>();
            if (b != null)
            {
                b.Select();
                // OnSelect is also invoked directly so the button switches to its selected visual
                // state.
                b.OnSelect(null);
            }
            system.enabled = oldOption;
        }
    }

    public void OnPressYes()
    {
        checkingUpdates.wait = false;
        checkingUpdates.allowUpdates = true;
        // The handler removes itself on its first run, so it fires for this hide only.
        OnHiddenEvent += Window_OnHiddenEvent;
        Hide();
    }

    public void OnPressNo()
    {
        checkingUpdates.wait = false;
        checkingUpdates.allowUpdates = false;
        OnHiddenEvent += Window_OnHiddenEvent;
        Hide();
    }

    private void Window_OnHiddenEvent(SystemWindow sw)
    {
        OnHiddenEvent -= Window_OnHiddenEvent;
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME);

        activated = false;
        Reactivate();
    }

    public void ManualActivation()
    {
        activated = true;
        Init();
    }

    /// <summary>
    /// Opens only once per instance; Hide does not clear shown.
    /// </summary>
    public void Show()
    {
        if (!shown)
        {
            animator.SetBool("Enter", true);
            shown = true;
        }
    }

    public void Hide()
    {
        animator.SetBool("Enter", false);
    }
}
