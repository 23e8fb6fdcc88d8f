using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class LoadingScreen:MonoBehaviour
{
    public delegate void OnFinishLoading(LoadingScreen screen);
    public event OnFinishLoading OnFinish;


    public UnityShop shop;
    public AudioSource source;
    public AudioSource pressStart;
    public string AudioPress = "Sounds/Pato/UI/Drok1";
    public string AudioBlinking = "Sounds/Pato/UI/Drok1";


    public Animator anim;
    BehaviourCallbacks UnityBehaviour;

    public Text loadingText;
    public Camera cam;
    public string sceneName = string.Empty;
    public int maxTips = 3;
    public int HelpTips = 5;
    int initialHelpTip = 1;
    int initialKnowTip = 1;
    public GameObject canvas;
    FalseStereoscopicVision vision;
    public GameObject loadingBar;
    AudioListener listener;

    public Text TipsTitle;
    public Text TipsContent;
    public Text PressAnyKey;
    LocalizationMgr localization;
    public bool HasLoaded = true;
    BaseScene MainScene;
    Image img;
    public bool hasExited;

    bool showAds;

    int menuCounter;
    int gameCounter;

    // Use this for initialization
    public void Awake()
    {
        initialKnowTip = Random.Range(1, maxTips + 1);
        initialHelpTip = Random.Range(1, HelpTips + 1);


        localization = FindObjectOfType<LocalizationMgr>();
        UnityBehaviour = anim.GetBehaviour<BehaviourCallbacks>();
        if (source == null)
        {
            source = GetComponent<AudioSource>();
        }

        if (pressStart == null)
        {
            pressStart = GetComponent<AudioSource>();
        }
      

        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnHidden"), OnHidden);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("OnIdle"), OnIdleStarted);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("OnIdle"), OnIdle);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("OnEnter"), OnEnter);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("OnExit"), OnExit);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_ENTER, Animator.StringToHash("WaitingToUser"), OnWTUEnter);
        UnityBehaviour.SetEventCallback(BehaviourCallbacks.EVENT.ON_UPDATE, Animator.StringToHash("WaitingToUser"), OnWTUUpdate);

        img = loadingBar.GetComponent<Image>();
        listener = GetComponentInChildren<AudioListener>();
        vision = GetComponentInChildren<FalseStereoscopicVision>(true);
        cam = GetComponentInChildren<Camera>(true);
        canvas.SetActive(false);
        cam.enabled = false;
    }

    public void OnWTUEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        PressAnyKey.text = localization.GetLocalizatedKey("waitingToUserInteraction");
        if (pressStart && pressStart.clip == null)
        {
            pressStart.clip = Resources.Load<AudioClip>(AudioBlinking);
            pressStart.Play();
        }

    }

    public void OnWTUUpdate(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Input.anyKeyDown || Input.GetMouseButtonDown(0))
        {
            if (MainScene != null)
            {
                source.clip = Resources.Load<AudioClip>(AudioPress);
                if (pressStart != null)
                {
                    pressStart.Stop();
                    pressStart.clip = null;
                }
                source.Play();
                anim.SetBool("waitToUser", false);
                MainScene.Activate(true);
                listener.enabled = false;
                MainScene = null;

                InputMgr[] inputs = FindObjectsOfType<InputMgr>();
                foreach(var i in inputs)
                {
                    i.ignoreInput = true;
                }
               
            }
        }
    }

    void StopSound()
    {
        if (source.clip != null)
        {
            source.Stop();
            source.clip = null;
        }
    }

    public void OnHidden(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Invoke("StopSound", 2f);

        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME || BaseScene.game_context == BaseScene.GAMECONTEXT.GC_MENU)
        {
            if (!showAds)
            {
                if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME)
                {
                }else if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_MENU)
                {
                }

                showAds = true;
            }
        }


        cam.enabled = false;
        canvas.SetActive(false);
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        if (OnFinish != null)
            OnFinish(this);

        hasExited = true;

        InputMgr[] inputs = FindObjectsOfType<InputMgr>();
        foreach (var i in inputs)
        {
            i.ignoreInput = false;
        }
    }

    void UpdateCommon()
    {
    }

    public void OnIdle(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (HasLoaded)
        {
            anim.SetBool("Enter", false);
        }
    }

    public void OnIdleStarted(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        StartCoroutine(LoadScene());
    }

    public void OnEnter(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public void OnExit(BehaviourCallbacks bh, Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public void PrepareTip(string scene)
    {
        if (localization == null) return;

        bool haveToKnow = scene == "Match" || scene == "Training";

        int numTip = 0;

        if (haveToKnow)
        {
            initialKnowTip++;
            if (initialKnowTip > (maxTips))
            {
                initialKnowTip = 1;
            }
            numTip = initialKnowTip;
        }
        else
        {
            initialHelpTip++;
            if (initialHelpTip > (HelpTips))
            {
                initialHelpTip = 1;
            }
            numTip = initialHelpTip;
        }

        string tipKey = "Tip";

        if (scene == "Match" || scene == "Training")
        {
            tipKey = System.IO.Path.GetFileNameWithoutExtension(GameSetup.Map);
            TipsTitle.text = localization.GetLocalizatedKey("Doyouknow");
        }
        else
        {
            TipsTitle.text = localization.GetLocalizatedKey("Tip");
        }

        string beforecomplete = tipKey + numTip;
        TipsContent.text = localization.GetLocalizatedKey(beforecomplete);

        if (TipsContent.text == "Not exist in Localization")
        {
            TipsTitle.text = localization.GetLocalizatedKey("Tip");
            tipKey = "Tip" + numTip;
            TipsContent.text = localization.GetLocalizatedKey(tipKey);
        }
    }

    public void Load(string SceneName, bool waitToUser = false)
    {
        showAds = false;

        if (!hasExited) return;

        {

            FacebookAPI api = FindObjectOfType<FacebookAPI>();

            //Esto significa que está con el login de facebook
            if(api != null && api.logged)
            {
                //Ha jugado una partida más
                CloudPHPServerMgr.WriteScoreData(api, api.data.user, StoryModeData.Singleton.LastWonLevel + 2);
            }

        }

        hasExited = false;

        img.fillAmount = 0f;

#if !UNITY_IPHONE
        Application.backgroundLoadingPriority = ThreadPriority.Low;
#endif
        anim.SetBool("waitToUser", waitToUser);

        PrepareTip(SceneName);
        HasLoaded = false;
        StopAllCoroutines();

        sceneName = SceneName;

        if (listener != null)
        {
            AudioListener[] ams = FindObjectsOfType<AudioListener>();
            foreach(AudioListener am in ams)
            {
                am.enabled = false;
            }

            listener.enabled = true;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        canvas.SetActive(true);

        string loadingtext = localization.GetLocalizatedKey("Loading");

        loadingText.text = loadingtext;


        GameSetup setup = FindObjectOfType<GameSetup>();

        if (setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
        {
            cam.enabled = false;
            vision.enabled = true;
        }
        else
        {
            cam.enabled = true;
            vision.enabled = false;
        }

        anim.SetBool("Enter", true);
    }

    IEnumerator LoadField(string ambient)
    {
        if (!AssetBundleLoaderMgr.bundles.ContainsKey(ambient))
        {
            yield return StartCoroutine(AssetBundleLoaderMgr.LoadBundleAsync(ambient));
        }

        string[] scenes = AssetBundleLoaderMgr.bundles[ambient].GetAllScenePaths();
        foreach (string scene in scenes)
        {
            SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
        }
    }

    public IEnumerator LoadScene()
    {
        string loadingtext = localization.GetLocalizatedKey("Loading");

        StereoscopicVision st = FindObjectOfType<StereoscopicVision>();

        if (st != null)
        {
            Destroy(st.gameObject);
        }

        BaseScene bs = FindObjectOfType<BaseScene>();

        if (bs != null)
        {
            Destroy(bs.gameObject);
        }

        yield return new WaitForEndOfFrame();

        AssetBundleLoaderMgr.RemoveAllBundlesExceptAudios();

        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        bool additive = false;
        if (sceneName == "Match" || sceneName == "Training" || sceneName == "MultiplayerMatch")
        {
            //Vamos a cargar el escenario + sus entorno
            string[] strings = GameSetup.Map.Split('/');
            string ambient = strings[0].ToLower();
            ambient += "_scene";

            yield return StartCoroutine(LoadField(ambient));

            additive = true;
        }
        AsyncOperation async = null;
        if (additive)
        {
            async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }
        else async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);

        bool waitToUser = anim.GetBool("waitToUser");

        int count = 0;

        string add = string.Empty;

        float timer = 0.25f;
        bool yetMuted = false;
        while (!async.isDone)
        {
            timer -= 3f *Time.deltaTime;
            loadingText.text = loadingtext + add;
            img.fillAmount = async.progress;

            if (!yetMuted)
            {
                AudioListener[] listeners = FindObjectsOfType<AudioListener>();

                if (listeners.Length > 1)
                {
                    if (listener != null)
                        listener.enabled = false;
                }
                yetMuted = true;
            }
            yield return new WaitForEndOfFrame();

            if (timer < 0f)
            {
                timer = 0.25f + timer;
                add += ".";
                count++;
                if (count == 4)
                {
                    count = 0;
                    add = string.Empty;
                }
            }
        }

        img.fillAmount = 1f;

        if (listener != null)
        {
            listener.enabled = false;
        }

        if (waitToUser)
        {
            listener.enabled = true;
        }

       
        GameObject[] mainObjects = SceneManager.GetSceneByName(sceneName).GetRootGameObjects();


        foreach (GameObject go in mainObjects)
        {
            BaseScene s = go.GetComponentInChildren<BaseScene>(true);

            if (s != null)
            {
                MainScene = s;
                break;
            }
        }

        for (int i = 0; i < 5;i++)
        {
            yield return new WaitForEndOfFrame();
        }

        HasLoaded = true;
    }
}
