/*
 * Runs a pause-and-confirm quit window. Init is reached from Escape in Update or from
 * ManualActivation. It pauses the game by zeroing Time.timeScale and picks an event system: the
 * current one, the screen manager's, or its own fallback. It then remaps that system's submit and
 * cancel inputs to the shoot and pass actions and remembers the selected object. Answering no
 * hides the window; once hiding finishes, the time scale is restored and Reactivate puts the saved
 * button names back and reselects the remembered object. The activated flag blocks a second Init
 * while the window is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class QuitGame :  SystemWindow
{
    public List<Renderer> anotherWindows;
    public bool shown = false;
    public bool activated = false;

    public GameObject SelectedOnShow;
    public LoadingScreen loading;

    public EventSystem MyOwnSystem;

    public string submitButton;
    public string cancelButton;

    protected override void Awake()
    {
        base.Awake();
        activated = false;
    }
    void OnDestroy()
    {
    }

    /// <summary>
    /// Time scale in effect before Init paused the game; it is restored by either answer.
    /// </summary>
    public float oldTimeScale = 1;
    public void Init()
    {
        NetworkTransmitter networkTransmitter = FindObjectOfType<NetworkTransmitter>();

        if(networkTransmitter != null)
        {
            networkTransmitter.CmdOnCancel();
        }

        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.PAUSE_GAME);

        EventSystem mySystem = EventSystem.current;

        // The screen manager's system is used only when no current system exists, a UI screen is
        // open, and that system is enabled.
        if (mySystem == null && UIScreen.GetCurrentWindowNumber() != 0)
        {
            ScreenManager screenManager = FindObjectOfType<ScreenManager>();

            if (mySystem == null && screenManager != null && screenManager.system != null && screenManager.system.enabled)
            {
                mySystem = screenManager.system;
            }
        }

        if (mySystem == null)
        {
            mySystem = MyOwnSystem;
            // The window's own event system is switched on only in this fallback; Reactivate
            // switches it off again.
            MyOwnSystem.gameObject.SetActive(true);
        }

        oldTimeScale = Time.timeScale;
        Time.timeScale = 0;

        if (mySystem != null)
        {
            StandaloneInputModule alternativeInput = mySystem.GetComponent<StandaloneInputModule>();
            // The previous button names are saved before the remap so Reactivate can restore them.
            // The activated flag keeps Update from calling Init again and overwriting them with
            // the remapped names.
            submitButton = alternativeInput.submitButton;
            cancelButton = alternativeInput.cancelButton;

            alternativeInput.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            alternativeInput.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];

            SelectedOnShow = mySystem.currentSelectedGameObject;
        }

        if (SelectedOnShow != null)
        {
            Debug.Log("Button:" + SelectedOnShow.name);
        }

        activated = true;

        if (animator != null)
            animator.SetBool("Enter", true);
    }

    public void Reactivate()
    {
        if (MyOwnSystem.gameObject.activeInHierarchy)
        {
            CancelNextSMS = true;
            MyOwnSystem.gameObject.SetActive(false);
        }

        EventSystem mySystem = EventSystem.current;
        // When a UI screen is open and nothing was selected at Init, that screen's start option
        // becomes the object to reselect.
        if (UIScreen.GetCurrentWindowNumber() != 0 && SelectedOnShow == null)
        {
            ScreenManager screenManager = FindObjectOfType<ScreenManager>();
            if (screenManager != null && screenManager.currentScreen != null)
            {
                SelectedOnShow = screenManager.currentScreen.StartOption;
            }

            if (mySystem == null)
            {
                mySystem = screenManager.system;
            }
        }
       

        if (mySystem != null)
        {
            StandaloneInputModule alternativeInput = mySystem.GetComponent<StandaloneInputModule>();

            alternativeInput.submitButton = submitButton;
            alternativeInput.cancelButton = cancelButton;
        }

        if (SelectedOnShow != null && !MyOwnSystem.gameObject.activeInHierarchy && mySystem != null)
        {
            if(EventSystem.current != mySystem)
            {
                EventSystem.current = mySystem;
            }

            // The system is enabled just long enough to apply the selection, then returned to its
            // previous enabled state.
            bool activatedOld = mySystem.enabled;
            mySystem.enabled = true;
            mySystem.SetSelectedGameObject(SelectedOnShow);

            Button b = SelectedOnShow.GetComponent<Button>();

            if(b != null)
            {
                b.Select();
                // Calling OnSelect directly also puts the button into its selected visual state.
                b.OnSelect(null);
            }
            mySystem.enabled = activatedOld;
        }
    }
    public void OnPressYes()
    {
        Time.timeScale = oldTimeScale;
        activated = false;
        Application.Quit();

        Reactivate();
        Hide();
    }

    public void OnPressNo()
    {
        // The resume work waits until hiding completes; the handler detaches itself when it runs.
        OnHiddenEvent += QuitGame_OnHiddenEvent;
        Hide();
    }

    private void QuitGame_OnHiddenEvent(SystemWindow sw)
    {
        OnHiddenEvent -= QuitGame_OnHiddenEvent;
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME);
        Time.timeScale = oldTimeScale;
        activated = false;
        Reactivate();
    }

    public void ManualActivation()
    {
        activated = true;
        Init();
    }

    void Update()
    {
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME ||
             BaseScene.game_context == BaseScene.GAMECONTEXT.GC_MENU ||
             BaseScene.game_context == BaseScene.GAMECONTEXT.CG_MAIN_MENU ||
             BaseScene.game_context == BaseScene.GAMECONTEXT.GC_INTRO)
        {
            // Requires the loading screen to have loaded and exited, and Escape to go down this
            // frame, so the window opens once per press.
            if(!activated && loading.HasLoaded && loading.hasExited && Input.anyKey && Input.GetKeyDown(KeyCode.Escape))
            {
                activated = true;

                Init();
            }
        }
    }

    public void Show()
    {
        if(!shown)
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
