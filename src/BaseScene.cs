/*
 * Sets up each scene. Awake can stop screen sleep, logs scene timing, makes sure a MessageBox
 * exists and disables the listed scene content. If no Singletons object exists, Awake instantiates
 * the "Intro" resource and gives it Activate, so the content is enabled once loading reports done.
 * Start publishes the scene's context to a static field and starts a background-music cycle, which
 * the audio-finished callback keeps going. Update keeps controller navigation working: when an
 * axis moves and nothing is selected, it restores the last usable button. OnDestroy restores the
 * sleep timeout, logs the time spent in the scene and detaches the audio callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(MessageBox))]
public class BaseScene : MonoBehaviour
{
    public MessageBox Mail;

    public List<GameObject> GameObjectToActivate = new List<GameObject>();
    public List<MonoBehaviour> monosToActivate = new List<MonoBehaviour>();

    public enum GAMECONTEXT
    {
        GC_LOADING_BUNDLES,
        GC_INTRO,
        GC_MENU,
        CG_MAIN_MENU,
        GC_GAME
    };
    public GAMECONTEXT gameContext;
    /// <summary>
    /// A static copy of gameContext, set in Start, so other code can read the current scene's
    /// context without a reference to it. It holds the value of whichever scene started last.
    /// </summary>
    public static GAMECONTEXT game_context;

    public bool CanSleepScreen = true;
    public List<string> BackgroundMusicStr = new List<string>();
    public Button initialButton;
    public AudioClip BackgroundMusic;
    public int currentIndex;
    public EventSystem system;

    protected AudioCrossFade crossFade;
    public bool AutoSelectButton = true;

    public GameObject lastSelection;
    private GameObject lastSelected;
    private Button currentButton;


    private void Awake()
    {
        if (CanSleepScreen == false)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        Scene curScene = SceneManager.GetActiveScene();

        Singletons.LogTiming("Unity Scene:", 0, curScene.name, curScene.name + "_Timer");
        Singletons.LogScreen("Unity Scene:" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        crossFade = FindObjectOfType<AudioCrossFade>();

        Mail = GetComponent<MessageBox>();
        if (Mail == null)
        {
            Mail = gameObject.AddComponent<MessageBox>();
        }

        //start all modules disabled
        Activate(false);

        //load all assets
        var singletons = FindObjectOfType<Singletons>();
        // onLoaded is hooked only when this Awake itself created the Singletons object; if one
        // already existed, Awake leaves the listed content disabled.
        if (singletons == null)
        {
            Instantiate(Resources.Load("Intro"));
            singletons = FindObjectOfType<Singletons>();
            if (singletons != null)
            {
                singletons.onLoaded = Activate;
            }
        }

        if (initialButton != null)
        {

            EventSystem eventSystem = FindObjectOfType<EventSystem>();
            eventSystem.SetSelectedGameObject(initialButton.gameObject);
        }
    }

    /// <summary>
    /// Null lists and destroyed or empty entries are skipped. GameObjects are toggled with
    /// SetActive, and behaviours through enabled.
    /// </summary>
    public void Activate(bool yes)
    {
        //activate the scene content
        if (GameObjectToActivate != null)
        {
            foreach (GameObject i in GameObjectToActivate)
            {
                if (i != null)
                    i.SetActive(yes);
            }
        }

        //activate the scene content
        if (monosToActivate != null)
        {
            foreach (MonoBehaviour i in monosToActivate)
            {
                if (i != null)
                    i.enabled = yes;
            }
        }
    }

    // Use this for initialization
    private void Start()
    {
        game_context = gameContext;

        // PlayNext increments before playing, so with 3 tracks a random 2 becomes 3, wraps to 0,
        // and track 0 plays first. With an empty list, the range is 0 to 0 and nothing plays.
        currentIndex = Random.RandomRange(0, BackgroundMusicStr.Count);
        PlayNext();
    }

    /// <summary>
    /// The callback removes itself before PlayNext registers it again, so each track holds one
    /// subscription. `this != null` uses Unity's equality to skip a destroyed scene.
    /// </summary>
    public void AudioCallback(AudioCrossFade mgr)
    {

        mgr.onAudioFinishCallback -= AudioCallback;
        if (this != null)
        {
            PlayNext();
        }
    }

    public void RemoveAudioCallback()
    {
        if (crossFade != null)
            crossFade.onAudioFinishCallback -= AudioCallback;
    }

    private void PlayNext()
    {
        // Story mode never starts or continues the music cycle.
        if (GameSetup.GameMode == GameSetup.GAME_MODE.STORY_MODE)
            return;

        ++currentIndex;

        if (currentIndex >= BackgroundMusicStr.Count)
            currentIndex = 0;

        // This check is false only when the list is empty, since the wrap above keeps the index in
        // range otherwise.
        if (currentIndex < BackgroundMusicStr.Count)
        {
            AssetBundleLoaderMgr.PlayAudio(BackgroundMusic, BackgroundMusicStr[currentIndex], AudioCallback);
        }
    }

    /// <summary>
    /// A parameterless overload, so it can be assigned to Singletons.onLoaded.
    /// </summary>
    private void Activate()
    {
        Activate(true);
    }

    private void OnDestroy()
    {
        if (CanSleepScreen == false)
        {
            Screen.sleepTimeout = Singletons.ScreenSleepTime;
        }
        Singletons.LogTiming("Unity Scene:", (long)(Time.timeSinceLevelLoad * 1000), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_Timer");

        if (crossFade != null)
            crossFade.onAudioFinishCallback -= AudioCallback;
    }

    void Update()
    {
        if (AutoSelectButton == false)
            return;

        if (system == null)
        {
            system = UnityEngine.EventSystems.EventSystem.current;
        }

        if (system == null)
            return;

        // Axes 0 and 1 of the input mapping are read as horizontal and vertical; any magnitude
        // over 0.1 counts as controller navigation.
        float h = Mathf.Abs(Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.X_AXIS]));
        float v = Mathf.Abs(Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.Y_AXIS]));

        // currentButton is set only on the frame the selection changes to a new object. So the
        // remembered selection is updated only on changes to an enabled, interactable Button.
        if (system.currentSelectedGameObject != null && system.currentSelectedGameObject != lastSelected)
        {
            currentButton = system.currentSelectedGameObject.GetComponent<Button>();
        }
        else
        {
            currentButton = null;
        }

        lastSelected = system.currentSelectedGameObject;


        // Seeds the remembered selection with the initial button, if it can be used.
        if (lastSelection == null && initialButton != null && initialButton.enabled && initialButton.interactable)
        {
            lastSelection = initialButton.gameObject;
        }

        if (v > 0.1f || h > 0.1f)
        {
            // Once the selection has been cleared, for example by a click on empty space, any axis
            // input restores the last usable button.
            if (system.currentSelectedGameObject == null && lastSelection != null)
            {
                Button temp = lastSelection.GetComponent<Button>();
                if (temp.enabled && temp.interactable)
                    system.SetSelectedGameObject(lastSelection);
            }
        }

        if (currentButton != null && currentButton.enabled && currentButton.interactable)
        {
            lastSelection = system.currentSelectedGameObject;
        }
    }
}
