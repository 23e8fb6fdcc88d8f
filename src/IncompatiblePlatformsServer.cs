/*
 * Shows a notice window that pauses the game while it is up and, once it is closed, resumes play
 * and hands navigation back to the UI. Init sends PAUSE_GAME, takes the current EventSystem, the
 * ScreenManager's enabled one while a window is open, or else its own, swaps submit and cancel for
 * the mapped shoot and pass inputs, records the selection and plays the enter animation. OnExit
 * hides it, and only after the hidden event fires are the game resumed, inputs and focus restored
 * by Reactivate and the component disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IncompatiblePlatformsServer : SystemWindow
{
    public bool shown;
    public bool activated;

    public GameObject SelectedOnShow;
    public EventSystem MyOwnSystem;

    public string submitButton;
    public string cancelButton;

    public Text text;

    public float oldTimeScale = 1;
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
        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.PAUSE_GAME);

        EventSystem system = EventSystem.current;
        if (system == null && UIScreen.GetCurrentWindowNumber() != 0)
        {
            ScreenManager screenMgr = FindObjectOfType<ScreenManager>();
            //Tratamos de obtener el evento jugando otro evento tiene mas prioridad
            if (system == null && screenMgr != null && screenMgr.system != null && screenMgr.system.enabled)
            {
                system = screenMgr.system;
            }
        }

        if (system == null)
        {
            system = MyOwnSystem;
            // The window's own EventSystem is activated only when no other system was found;
            // Reactivate switches it off again.
            system.gameObject.SetActive(true);
        }

        oldTimeScale = Time.timeScale;

        if (system != null)
        {
            StandaloneInputModule modu = system.GetComponent<StandaloneInputModule>();
            submitButton = modu.submitButton;
            cancelButton = modu.cancelButton;

            modu.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            modu.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];

            // The selection made before the window opened is kept so Reactivate can return focus
            // to it.
            SelectedOnShow = system.currentSelectedGameObject;
        }

        if (SelectedOnShow != null)
        {
            Debug.Log("Button:" + SelectedOnShow.name);
        }

        activated = true;

        if (animator != null)
        {
            animator.SetBool("Enter", true);
        }

    }

    public void Reactivate()
    {
        // Deactivating the own system here also lets the later activeInHierarchy check pass, so
        // focus is restored on the borrowed system.
        if (MyOwnSystem.gameObject.activeInHierarchy)
        {
            CancelNextSMS = true;
            MyOwnSystem.gameObject.SetActive(false);
        }
        EventSystem system = EventSystem.current;
        if (UIScreen.GetCurrentWindowNumber() != 0 && SelectedOnShow == null)
        {
            ScreenManager screenMgr = GameObject.FindObjectOfType<ScreenManager>();
            if (screenMgr != null && screenMgr.currentScreen != null)
            {
                // The current screen's StartOption stands in when no selection was recorded at
                // Init.
                SelectedOnShow = screenMgr.currentScreen.StartOption;
            }

            if (system == null)
            {
                system = screenMgr.system;
            }
        }

        // The saved axis names go back onto whichever system is current at this point.
        if (system != null)
        {
            StandaloneInputModule modu = system.GetComponent<StandaloneInputModule>();
            modu.submitButton = submitButton;
            modu.cancelButton = cancelButton;
        }

        if (SelectedOnShow != null && !MyOwnSystem.gameObject.activeInHierarchy && system != null)
        {
            if (EventSystem.current != system)
            {
                EventSystem.current = system;
            }
            // The enabled state is saved and restored so the selection calls do not leave a
            // disabled system running.
            bool systemEnabled = system.enabled;
            system.enabled = true;
            system.SetSelectedGameObject(SelectedOnShow);
            Button b = SelectedOnShow.GetComponent<Button>();
            if (b != null)
            {
                b.Select();
                b.OnSelect(null);
            }
            system.enabled = systemEnabled;
        }

    }

    public void ManualHide()
    {
        OnHiddenEvent += Window_OnHiddenEvent;
        Hide();
    }

    void Window_OnHiddenEvent(SystemWindow sw)
    {
        // Removed before anything else so repeated ManualHide calls do not pile up handlers that
        // would each resume the game.
        OnHiddenEvent -= Window_OnHiddenEvent;
        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.RESUME_GAME);

        activated = false;
        Reactivate();

        this.enabled = false;
    }

    public void ManualActivation()
    {
        activated = true;
        Init();
    }

    public void Show()
    {
        // Hide leaves shown set, so Show plays the enter animation only while shown is still
        // false.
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

    public void OnExit()
    {
        ManualHide();
    }
}
