/*
 * Asks whether to allow downloads, passes the answer to the download setup and then enables the
 * Singletons component. Init pauses the game, picks an event system, swaps its submit and cancel
 * buttons for the shoot and pass inputs and remembers the selected object. On Yes or No the window
 * hides; its hidden callback then resumes the game and calls Reactivate, which puts the input
 * buttons and selection back. ManualActivation adds version files to the download list before
 * running Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NewUpdates : SystemWindow
{
    public Singletons singletons;
    public System.Collections.Generic.List<Renderer> anotherWindows;
    public bool shown = false;
    public bool activated;
    public GameObject SelectedOnShow;
    public EventSystem MyOwnSystem;
    public string submitButton;
    public string cancelButton;
    public Text text;
    public float oldTimeScale = 1.0f;

    protected override void Awake()
    {
        base.Awake();
        activated = false;
    }

    void OnDestroy()
    {

    }

    public void Init()
    {
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.PAUSE_GAME);

        // The event system is chosen in order: the current one, then the screen manager's enabled
        // system when a window is open, then this window's own, which is switched on.
        EventSystem sys = EventSystem.current;
        if (sys == null
            && UIScreen.GetCurrentWindowNumber() != 0)
        {
            ScreenManager screenManager = FindObjectOfType<ScreenManager>();

            if (sys == null && screenManager != null
            && screenManager.system != null && screenManager.system.enabled)
                sys = screenManager.system;
        }

        if (sys == null)
        {
            sys = MyOwnSystem;
            sys.gameObject.SetActive(true);
        }

        oldTimeScale = Time.timeScale;

        if (sys != null)
        {
            StandaloneInputModule module = sys.GetComponent<StandaloneInputModule>();
            // The module's button names are saved so Reactivate can restore them after the window
            // closes.
            submitButton = module.submitButton;
            cancelButton = module.cancelButton;
            module.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            module.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];
            // Remembered so focus can return to it when the window closes.
            SelectedOnShow = sys.currentSelectedGameObject;
        }

        if (SelectedOnShow != null)
            Debug.Log("Button:" + SelectedOnShow.name);
        activated = true;
        if (animator != null)
            animator.SetBool("Enter", true);
    }

    public void Reactivate()
    {

        // If this window's own event system was used, its button names are restored and it is
        // switched off, with CancelNextSMS set first.
        if (MyOwnSystem.gameObject.activeInHierarchy)
        {
            CancelNextSMS = true;
            StandaloneInputModule ownModule = MyOwnSystem.GetComponent<StandaloneInputModule>();
            ownModule.submitButton = submitButton;
            ownModule.cancelButton = cancelButton;
            MyOwnSystem.gameObject.SetActive(false);
        }

        EventSystem sys = EventSystem.current;
        // With a window open and nothing remembered, focus falls back to the current screen's
        // StartOption.
        if (UIScreen.GetCurrentWindowNumber() != 0 && SelectedOnShow == null)
        {
            ScreenManager screenManager = FindObjectOfType<ScreenManager>();

            if (screenManager != null && screenManager.currentScreen != null)
                SelectedOnShow = screenManager.currentScreen.StartOption;
            if (sys == null && screenManager != null)
                sys = screenManager.system;
        }



        if (sys != null)
        {
            StandaloneInputModule module = sys.GetComponent<StandaloneInputModule>();
            module.submitButton = submitButton;
            module.cancelButton = cancelButton;
        }

        if (SelectedOnShow != null && !MyOwnSystem.gameObject.activeInHierarchy && sys!=null)
        {

            if (EventSystem.current != sys)
            {
                EventSystem.current = sys;
            }

            // The system is enabled only while the selection is set, then returned to its earlier
            // state; calling OnSelect also gives the button its selected look.
            bool state = sys.enabled;
            sys.enabled = true;

            sys.SetSelectedGameObject(SelectedOnShow);
            Button but = SelectedOnShow.GetComponent<Button>();
            if (but != null)
            {
                but.Select();
                but.OnSelect(null);
            }
            sys.enabled = state;
        }
    }

    public void OnPressYes()
    {
        singletons.setupFiles.AllowDownloads = true;
        // The hidden callback is added only now, so it runs after the hide animation that an
        // answer starts.
        OnHiddenEvent += new Callback(Window_OnHiddenEvent);
        singletons.enabled = true;
        Hide();
    }

    public void OnPressNo()
    {
        singletons.setupFiles.AllowDownloads = false;
        OnHiddenEvent += new Callback(Window_OnHiddenEvent);
        singletons.enabled = true;
        Hide();
    }

    void Window_OnHiddenEvent(SystemWindow sw)
    {
        // Unsubscribing first means each answer resumes the game and restores input only once.
        OnHiddenEvent -= Window_OnHiddenEvent;
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME);
        activated = false;
        Reactivate();
    }

    public void ManualActivation(System.Collections.Generic.List<VersionFile> files)
    {
        // The given files join the update manager's file list before the window shows.
        singletons.setupFiles.mgr.files.AddRange(files.ToArray());
        activated = true;
        Init();
    }

    public void Show()
    {
        // Opens the window only on the first call; later calls do nothing.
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
