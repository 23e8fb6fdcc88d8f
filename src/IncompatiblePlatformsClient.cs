/*
 * Shows a modal choice window that pauses the game, borrows an EventSystem for navigation and, on
 * a yes answer, drops the loaded bundles and restarts from the asset-bundle loading scene. Init
 * sends PAUSE_GAME, picks an EventSystem, swaps its submit and cancel inputs for the mapped shoot
 * and pass actions, remembers the selection and plays the enter animation. OnYes or OnNo record
 * the answer and call ManualHide, which waits for the hidden event before resuming the game and
 * restoring inputs and focus through Reactivate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IncompatiblePlatformsClient : SystemWindow
{

    public bool shown;
    public bool activated;

    public GameObject SelectedOnShow;
    public EventSystem MyOwnSystem;

    public string submitButton;
    public string cancelButton;

    public Text text;

    /// <summary>
    /// Answer set by OnYes or OnNo and read only once the window reports it is hidden.
    /// </summary>
    private bool yes;

    public float oldTimeScale = 1;

    protected override void Awake()
    {
        base.Awake();
        activated = false;
    }

    private void OnDestroy()
    {
    }

    public void Init(){
        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.PAUSE_GAME);

        EventSystem system = EventSystem.current;
        // The ScreenManager's system is taken only while a UI window is open and that system is
        // enabled; otherwise the window's own EventSystem is switched on below.
        if (system == null && UIScreen.GetCurrentWindowNumber() != 0)
        {
            ScreenManager screenMgr = FindObjectOfType<ScreenManager>();
            //Tratamos de obtener el evento jugando otro evento tiene mas prioridad
            if (system == null && screenMgr != null && screenMgr.system != null && screenMgr.system.enabled){
                system = screenMgr.system;
            }
        }

        if (system == null)
        {
            system = MyOwnSystem;
            system.gameObject.SetActive(true);
        }

        oldTimeScale = Time.timeScale;

        if (system != null)
        {
            StandaloneInputModule modu = system.GetComponent<StandaloneInputModule>();
            // The original axis names are kept in these fields so Reactivate can put them back
            // after the window closes.
            submitButton = modu.submitButton;
            cancelButton = modu.cancelButton;

            modu.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            modu.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];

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
        if (MyOwnSystem.gameObject.activeInHierarchy)
        {
            CancelNextSMS = true;
            MyOwnSystem.gameObject.SetActive(false);
        }
        EventSystem system = EventSystem.current;
        // When nothing was selected at Init and a UI window is open, the current screen's
        // StartOption becomes the object to reselect.
        if (UIScreen.GetCurrentWindowNumber() != 0 && SelectedOnShow == null)
        {
            ScreenManager screenMgr = GameObject.FindObjectOfType<ScreenManager>();
            if (screenMgr != null && screenMgr.currentScreen != null)
            {
                SelectedOnShow = screenMgr.currentScreen.StartOption;
            }

            if (system == null)
            {
                system = screenMgr.system;
            }
        }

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
            // The system is enabled only for the selection calls, and its previous flag is then
            // restored so a disabled system stays disabled.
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
        // Unsubscribing first keeps the handler to one run per ManualHide; otherwise every later
        // hide would run it once for each earlier subscription.
        OnHiddenEvent -= Window_OnHiddenEvent;
        MessageBox.SendEnumSMS(this.transform, ENUMSMS_TYPE.RESUME_GAME);

        activated = false;
        Reactivate();
        if (yes) {
            // Yes path: the localization bundle is unloaded together with its loaded objects, all
            // bundles are removed and the singletons object destroyed before the loading scene
            // starts.
            SetupFiles.LocalizationAssetBundle.Unload(true);
            Destroy(SetupFiles.LocalizationAssetBundle);
            SetupFiles.LocalizationAssetBundle = null;
            AssetBundleLoaderMgr.RemoveAllBundles();
            Destroy(Singletons.singletons.gameObject);
            SceneManager.LoadScene("LoadingAssetBundles");
        }
        this.enabled = false;
    }

    public void ManualActivation()
    {
        activated = true;
        Init();
    }

    public void Show()
    {
        // Hide does not clear shown, so hiding and then calling Show again does not replay the
        // enter animation.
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

    public void OnYes()
    {
        yes = true;
        ManualHide();
    }

    public void OnNo()
    {
        yes = false;
        ManualHide();
    }
}
