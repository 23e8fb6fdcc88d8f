/*
 * Shows a modal error window for failed server downloads, reachable through the static Serverfail
 * reference set in Awake. Init localizes the error key into the text and pauses the game. It then
 * picks the current event system, the screen manager's, or its own, and remaps that system's
 * submit and cancel inputs. OK restarts from the LoadingAssetBundles scene: it unloads named asset
 * bundles with their loaded assets, clears the loader's references, destroys the singletons object
 * and this window, and loads that scene alone. Quit exits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ServerFailDownloadingWindow : SystemWindow
{
    public List<Renderer> anotherWindows;
    public bool shown = false;
    public bool activated = false;

    public GameObject SelectedOnShow;
    public LoadingScreen loading;
    public EventSystem MyOwnSystem;

    public string submitButton;
    public string cancelButton;

    public static ServerFailDownloadingWindow Serverfail;

    OnRecoverInternetConnectionMgr recover;
    protected override void Awake()
    {
        // Each instance overwrites the static reference when it wakes, so it points at the latest
        // one.
        Serverfail = this;
        base.Awake();
        activated = false;
    }

    public Text text;

    public float oldTimeScale = 1;
    public void Init(string error)
    {
        LocalizationMgr localization = FindObjectOfType<LocalizationMgr>();

        if(localization != null)
        {
            // Without a LocalizationMgr the text keeps its previous content.
            text.text = localization.GetLocalizatedKey(error);
        }

        EventSystem mySystem = EventSystem.current;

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
            MyOwnSystem.gameObject.SetActive(true);
        }

        oldTimeScale = Time.timeScale;
        Time.timeScale = 0;

        if (mySystem != null)
        {
            StandaloneInputModule alternativeInput = mySystem.GetComponent<StandaloneInputModule>();
            submitButton = alternativeInput.submitButton;
            cancelButton = alternativeInput.cancelButton;

            alternativeInput.submitButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT];
            alternativeInput.cancelButton = MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_PASS];

            SelectedOnShow = mySystem.currentSelectedGameObject;
        }

        activated = true;

        if (animator != null)
            animator.SetBool("Enter", true);
    }

    void OnDestroy()
    {
    }

    public void OnPressOk()
    {
        // Resets the time scale to 1 rather than to the saved value, ahead of the scene reload.
        Time.timeScale = 1;

        AssetBundle[] assets = Resources.FindObjectsOfTypeAll<AssetBundle>();
        for(int i = 0; i < assets.Length; i++)
        {
            // Unnamed bundles are left loaded.
            if (string.IsNullOrEmpty(assets[i].name))
                continue;

            // Unload(true) also destroys the assets already loaded from the bundle.
            assets[i].Unload(true);

            Destroy(assets[i]);
        }

        AssetBundleLoaderMgr loaderMgr = FindObjectOfType<AssetBundleLoaderMgr>();
        if (loaderMgr)
        {
            loaderMgr.CleanReferences();
        }

        activated = false;
        animator.SetBool("Enter", false);

        // Detaching from the parent first means destroying the singletons object cannot take this
        // window with it.
        transform.parent = null;
        Destroy(Singletons.singletons.gameObject);
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("LoadingAssetBundles", UnityEngine.SceneManagement.LoadSceneMode.Single);
        Destroy(this.gameObject);
    }

    public void OnPressQuit()
    {
        Application.Quit();
    }
}
