/*
 * Pauses the game and gives UI input to a window until it is hidden. Show runs Init at once, or
 * waits in a coroutine until the loading screen has both loaded and exited. Init picks an event
 * system, saves the time scale and sets it to 0, swaps the input module's submit and cancel
 * buttons for two entries of the game's input map, and remembers the selected object. Hide
 * restores the time scale, and Reactivate puts back the saved buttons and selection, so Init must
 * run before Hide. The shown flag blocks a second Init and is cleared only by a
 * connection-recovery event or OnRecoveredConexionWithServer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerFailWindow : SystemWindow
{
    public List<Renderer> anotherWindows;

    /// <summary>
    /// Set after Init runs from Show or WaitToFinishLoad. Hide does not clear it, so a later Show
    /// does nothing until a recovery callback resets it.
    /// </summary>
    public bool shown = false;

    private OnRecoverInternetConnectionMgr recover;

    /// <summary>
    /// True from the end of Init until Hide.
    /// </summary>
    public bool activated = false;

    /// <summary>
    /// Object selected when the window opened, which Reactivate selects again. If it is null there
    /// while a UI window is open, the current screen's StartOption is used instead.
    /// </summary>
    public GameObject SelectedOnShow;

    public LoadingScreen loading;

    /// <summary>
    /// Backup event system that Init turns on when no usable one exists and Reactivate turns off
    /// again.
    /// </summary>
    public UnityEngine.EventSystems.EventSystem MyOwnSystem;

    /// <summary>
    /// Button names saved from the input module in Init and written back in Reactivate.
    /// </summary>
    public string submitButton;

    public string cancelButton;

    /// <summary>
    /// Time scale saved just before Init sets it to 0. Hide puts it back, for example 1 → 0 → 1.
    /// </summary>
    public float oldTimeScale = 1f;

    /// <summary>
    /// Points at the most recently awakened instance.
    /// </summary>
    public static ServerFailWindow Serverfail;

    protected override void Awake()
    {
        Serverfail = this;
        base.Awake();
        this.activated = false;
        this.recover = UnityEngine.Object.FindObjectOfType<OnRecoverInternetConnectionMgr>();
        // A recovery event from the scene's connection manager clears shown, so the next Show can
        // run Init again.
        this.recover.OnRecoverConnection += new OnRecoverInternetConnectionMgr.Callback(this.Recover_OnRecoverConnection);
        this.OnHiddenEvent += new SystemWindow.Callback(this.ServerFailWindow_OnHiddenEvent);
    }

    private void ServerFailWindow_OnHiddenEvent(SystemWindow sw)
    {
    }

    public void Init()
    {
        // Picks an event system in this order: the current one. If there is none and a UI window
        // is open, the ScreenManager's system, or MyOwnSystem when that one is disabled. If no
        // window is open, MyOwnSystem.
        UnityEngine.EventSystems.EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
        if (eventSystem == null)
        {
            if (UIScreen.GetCurrentWindowNumber() != 0)
            {
                ScreenManager screenManager = UnityEngine.Object.FindObjectOfType<ScreenManager>();
                if (eventSystem == null)
                {
                    eventSystem = screenManager.system;
                }
                if (!eventSystem.enabled)
                {
                    eventSystem = this.MyOwnSystem;
                    eventSystem.gameObject.SetActive(true);
                }
            }
            else
            {
                eventSystem = this.MyOwnSystem;
                eventSystem.gameObject.SetActive(true);
            }
        }
        // Saved before pausing so that Hide can restore it. Because shown prevents a second Init
        // without a recovery, the saved value is not overwritten with 0.
        this.oldTimeScale = Time.timeScale;
        Time.timeScale = 0f;
        if (eventSystem != null)
        {
            UnityEngine.EventSystems.StandaloneInputModule inputModule = eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            this.submitButton = inputModule.submitButton;
            this.cancelButton = inputModule.cancelButton;
            // Submit and cancel now follow the shoot and pass inputs of the game's mapping. The
            // original names were saved on the lines above for Reactivate.
            inputModule.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            inputModule.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];
            this.SelectedOnShow = eventSystem.currentSelectedGameObject;
        }
        if (this.SelectedOnShow != null)
        {
            Debug.Log("Button:" + this.SelectedOnShow.name);
        }
        this.activated = true;
        if (this.animator != null)
        {
            // Setting the animator's Enter flag to true drives its enter state. Hide sets it back
            // to false.
            this.animator.SetBool("Enter", true);
        }
    }

    private void OnDestroy()
    {
        // Removing with a new delegate works because delegates compare equal by target and method.
        this.OnHiddenEvent -= new SystemWindow.Callback(this.ServerFailWindow_OnHiddenEvent);
        if (this.recover != null)
        {
            this.recover.OnRecoverConnection -= new OnRecoverInternetConnectionMgr.Callback(this.Recover_OnRecoverConnection);
        }
    }

    private void Recover_OnRecoverConnection(OnRecoverInternetConnectionMgr onRecover)
    {
        this.shown = false;
    }

    public void OnRecoveredConexionWithServer()
    {
        this.shown = false;
    }

    public void Reactivate()
    {
        // Turns off the backup event system that Init may have enabled, and sets the inherited
        // CancelNextSMS flag when it does.
        if (this.MyOwnSystem.gameObject.activeInHierarchy)
        {
            this.CancelNextSMS = true;
            this.MyOwnSystem.gameObject.SetActive(false);
        }
        UnityEngine.EventSystems.EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
        // The StartOption fallback applies only while a UI window is open and Init saved no
        // selection. In that case the ScreenManager's system also stands in when no current event
        // system exists.
        if (UIScreen.GetCurrentWindowNumber() != 0 && this.SelectedOnShow == null)
        {
            ScreenManager screenManager = UnityEngine.Object.FindObjectOfType<ScreenManager>();
            if (screenManager != null && screenManager.currentScreen != null)
            {
                this.SelectedOnShow = screenManager.currentScreen.StartOption;
            }
            if (eventSystem == null)
            {
                eventSystem = screenManager.system;
            }
        }
        if (eventSystem != null)
        {
            UnityEngine.EventSystems.StandaloneInputModule inputModule = eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            // Restores the button names that Init captured.
            inputModule.submitButton = this.submitButton;
            inputModule.cancelButton = this.cancelButton;
        }
        // The selection is restored only through the scene's event system. MyOwnSystem was
        // switched off above, so it cannot be the target.
        if (this.SelectedOnShow != null && !this.MyOwnSystem.gameObject.activeInHierarchy && eventSystem != null)
        {
            if (UnityEngine.EventSystems.EventSystem.current != eventSystem)
            {
                UnityEngine.EventSystems.EventSystem.current = eventSystem;
            }
            // Enabled is forced on only for the selection calls and then set back to its earlier
            // value. A disabled system is therefore still disabled afterward.
            bool enabled = eventSystem.enabled;
            eventSystem.enabled = true;
            eventSystem.SetSelectedGameObject(this.SelectedOnShow);
            UnityEngine.UI.Button button = this.SelectedOnShow.GetComponent<UnityEngine.UI.Button>();
            if (button != null)
            {
                button.Select();
                // Calls OnSelect directly so the button's selected state is applied now.
                button.OnSelect(null);
            }
            eventSystem.enabled = enabled;
        }
    }

    public void Show()
    {
        if (!this.shown)
        {
            // While loading is unfinished, each call starts another waiting coroutine. The shown
            // check after the wait lets only the first one to resume run Init.
            if (!this.loading.HasLoaded || !this.loading.hasExited)
            {
                base.StartCoroutine(this.WaitToFinishLoad());
            }
            else
            {
                this.Init();
                this.shown = true;
            }
        }
    }

    private IEnumerator WaitToFinishLoad()
    {
        while (!this.loading.HasLoaded || !this.loading.hasExited)
        {
            // Polls once per frame at the end of the frame. This does not depend on
            // Time.timeScale, so it still advances while the game is paused.
            yield return new WaitForEndOfFrame();
        }
        // Another path may already have shown the window while this coroutine was waiting.
        if (this.shown)
        {
            yield break;
        }
        this.Init();
        this.shown = true;
        yield break;
    }

    public void Hide()
    {
        // Undoes Init in reverse: time scale, active flag, the animator's Enter flag, and then
        // input and selection through Reactivate.
        Time.timeScale = this.oldTimeScale;
        this.activated = false;
        this.animator.SetBool("Enter", false);
        this.Reactivate();
    }
}
