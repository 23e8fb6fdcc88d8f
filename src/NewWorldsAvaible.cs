/*
 * Asks a yes-or-no question and, on yes, restarts asset loading from scratch. Init pauses the
 * game, picks an event system, swaps its submit and cancel buttons for the shoot and pass inputs
 * and remembers the selected object. Either answer hides the window. The hidden callback then
 * resumes the game and calls Reactivate to restore input and focus. On yes it also unloads the
 * localization bundle, removes all asset bundles, destroys the Singletons object and loads the
 * "LoadingAssetBundles" scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.SceneManagement;

public class NewWorldsAvaible : SystemWindow
{
    public CheckingUpdates checkingUpdates;
    public bool shown = false;
    public bool activated;
    public GameObject SelectedOnShow;
    public EventSystem MyOwnSystem;
    public string submitButton;
    public string cancelButton;
    public Text text;
    /// <summary>
    /// Answer chosen by OnPressYes or OnPressNo, read in the hidden callback after the window
    /// finishes hiding.
    /// </summary>
    bool yes;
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
        // Event system order: the current one, then the screen manager's enabled system when a
        // window is open, then this window's own, switched on here.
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
            // Saved so Reactivate can put the original button names back.
            submitButton = module.submitButton;
            cancelButton = module.cancelButton;
            module.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            module.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];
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

        // When this window's own event system was in use it is switched off, with CancelNextSMS
        // set first.
        if (MyOwnSystem.gameObject.activeInHierarchy)
        {
            CancelNextSMS = true;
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

        if (SelectedOnShow != null && !MyOwnSystem.gameObject.activeInHierarchy && sys != null)
        {

            if (EventSystem.current != sys)
            {
                EventSystem.current = sys;
            }

            // Enabled just while the selection is applied, then returned to its earlier state.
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
        // The hidden callback is added only when an answer is given, so the reload runs after the
        // hide animation.
        OnHiddenEvent += new Callback(Window_OnHiddenEvent);
        yes = true;
        Hide();
    }

    public void OnPressNo()
    {
        yes = false;
        OnHiddenEvent += new Callback(Window_OnHiddenEvent);
        Hide();
    }

    void Window_OnHiddenEvent(SystemWindow sw)
    {
        OnHiddenEvent -= Window_OnHiddenEvent;
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.RESUME_GAME);
        activated = false;
        Reactivate();
        if (yes)
        {
            // Unloading with true also drops every object already loaded from the bundle, before
            // the scene is reloaded.
            SetupFiles.LocalizationAssetBundle.Unload(true);
            Destroy(SetupFiles.LocalizationAssetBundle);
            SetupFiles.LocalizationAssetBundle = null;
            AssetBundleLoaderMgr.RemoveAllBundles();
            Destroy(Singletons.singletons.gameObject);
            SceneManager.LoadScene("LoadingAssetBundles");
        }
        // The component is disabled whatever the answer.
        enabled = false;
    }

    public void ManualActivation()
    {
        activated = true;
        Init();
    }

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
