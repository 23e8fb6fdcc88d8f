using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;



public class InviteToFriendsMgr : SystemWindow
{
    protected Animator UserInDataBaseWin;
    protected Animator UserNotInDataBaseWin;
    public static bool ShowOneTime = false;
    public int MaxInvitations = 20;
    public GameObject item;
    public Transform ScrollContent;
    FacebookAPI facebook;
    protected BehaviourCallbacks UnityBehaviour;
    public List<UnityEngine.UI.Button> MyButtons;
    public int CurrentInvitations;
    bool isInDataBase = false;
    protected bool abandone = false;

    protected List<UnityEngine.UI.Button> buttons = new List<UnityEngine.UI.Button>();
    void Update()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            animator.SetBool("Enter",false);
        }
    }

    protected override void Start()
    {
        base.Start();
        UserInDataBaseWin = GameObject.FindObjectOfType<UserInDataBaseWin>().GetComponent<Animator>();
        UserNotInDataBaseWin = GameObject.FindObjectOfType<NewUserWin>().GetComponent<Animator>();
        animator = GetComponent<Animator>();
        facebook = GameObject.FindObjectOfType<FacebookAPI>();
        facebook.OnLogged += Facebook_OnLogged;
        facebook.OnSignIn += Facebook_OnSignIn;
        facebook.OnLoggOut += Facebook_OnLoggOut;
        facebook.OnError += Facebook_OnError;
        facebook.OnCancelIn += Facebook_OnCancelIn;
        facebook.OnTryLog += Facebook_OnTryLog;

        UserInDataBaseWin.GetComponent<SystemWindow>().OnHiddenEvent += OnHidden;
        UserNotInDataBaseWin.GetComponent<SystemWindow>().OnHiddenEvent += OnHidden;
    }

    private void Facebook_OnTryLog(FacebookAPI api)
    {
        BlockButtons();
    }

    protected void OnHidden(SystemWindow sw)
    {
        Debug.Log("Hidden Window:" + sw.gameObject.name + "Shown" + Shown);
        if (Shown)
        {
            Shown = false;
            InviteToFriends();
        }
    }
    protected override void OnHidden()
    {
        Debug.Log("OnHidden Overrided");
        PrepareToShowFacebook();
    }
    void Facebook_OnCancelIn(FacebookAPI api)
    {
        Debug.Log("Facebook OnCancelIn");
        PrepareToShowFacebook();
    }

    void Facebook_OnError(FacebookAPI api, string error)
    {
        Debug.Log("Facebook Error");
        PrepareToShowFacebook();
        StopAllCoroutines();


        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME ||
            BaseScene.game_context == BaseScene.GAMECONTEXT.GC_MENU||
            BaseScene.game_context == BaseScene.GAMECONTEXT.CG_MAIN_MENU)
        {
            OnServerError("Facebook Connection Fail", null);
        }
    }

    void Facebook_OnLoggOut(FacebookAPI api)
    {
        Debug.Log("Facebook LogOut");
    }


    public void OnCloseSession(object data)
    {
        Debug.Log("Cerrada la sesion");
    }

    void Facebook_OnSignIn(FacebookAPI api)
    {
        Debug.Log("Sign In:" +BaseScene.game_context);
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.CG_MAIN_MENU)
        {
            Debug.Log("Blocking Buttons");
            BlockButtons();
        }
    }
    void BlockButtons()
    {
        if(buttons.Count == 0)
        {
            Button[] allButtons = FindObjectsOfType<Button>();
            buttons.Clear();

            foreach (Button b in allButtons)
            {
                if (MyButtons.IndexOf(b) < 0 && b.tag != "Unblockable")
                {                                      
                    buttons.Add(b);
                    b.interactable = false;
                }
            }
        }
    }
    public void ResetCallbacks()
    {
        facebook.OnLogged -= Facebook_OnLogged1;
        facebook.OnLogged -= Facebook_OnLogged;
        facebook.OnSignIn -= Facebook_OnSignIn;
        facebook.OnLogged += Facebook_OnLogged;
        facebook.OnSignIn += Facebook_OnSignIn;        
    }

    public void Show()
    {
        Shown = false;
        if (facebook != null && !ShowOneTime)
        {
            if(string.IsNullOrEmpty(facebook.data.user.id))
            {
                facebook.DoLogOut();
            }
            facebook.OnLogged -= Facebook_OnLogged;
            facebook.OnSignIn -= Facebook_OnSignIn;
            facebook.OnLogged += Facebook_OnLogged1;
            facebook.DoLoggingIn();            
            
            foreach (Button b in buttons)
            {
                if (b != null)
                {
                    b.interactable = true;
                }
            }

            ShowOneTime = true;
        }
    }

    void Facebook_OnLogged1(FacebookAPI api)
    {
        CloudPHPServerMgr.StartSession(this, facebook.data.user, OnStartSession, OnServerError, null);
        Debug.Log("Facebook OnLogged1");

        Shown = false;
    }

    void PrepareToShowFacebook()
    {
        foreach(Button b in buttons)
        {
            if(b != null)
            {
                b.interactable = true;
            }
        }
        buttons.Clear();
        Clear();
    }
    void Clear()
    {
        InviteItem[] ItemsToDelete = ScrollContent.GetComponentsInChildren<InviteItem>();
        for (int i = 0; i < ItemsToDelete.Length; i++)
        {
            Destroy(ItemsToDelete[i].gameObject);
        }
    }
    void OnDestroy()
    {
        if (UserInDataBaseWin != null)
        {
            UserInDataBaseWin.GetComponent<SystemWindow>().OnHiddenEvent -= OnHidden;
        }
        if (UserNotInDataBaseWin != null)
        {
            UserNotInDataBaseWin.GetComponent<SystemWindow>().OnHiddenEvent -= OnHidden;
        }
        if (facebook != null)
        {
            facebook.OnLoggOut -= Facebook_OnLoggOut;
            facebook.OnSignIn -= Facebook_OnSignIn;
            facebook.OnLogged -= Facebook_OnLogged;
            facebook.OnRefreshData -= Facebook_OnRefreshData;
            facebook.OnError -= Facebook_OnError;
        }
        if(abandone)
        {
#if !UNITY_2018_1_OR_NEWER
            Application.LoadLevel("LoadingAssetBundles");
#else
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingAssetBundles");
#endif
        }
    }
    void Facebook_OnLogged(FacebookAPI api)
    {
        Debug.Log("Facebook_OnLogged:"+BaseScene.game_context);
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.CG_MAIN_MENU)
        {
            Debug.Log("Logeando en facebook");            
            if(string.IsNullOrEmpty(api.data.user.id))
            {
                Debug.Log("Error");
            }
            else
            {
                CloudPHPServerMgr.ExistUser(this, api.data.user, OnExistUserDelegate, OnServerErrorObject, null);
                CloudPHPServerMgr.StartSession(this, api.data.user, OnStartSession, OnServerError, null);
            }      
            
        }
    }

    bool pressedOption = false;
    public void OnStartSession(bool moreSessions, object data)
    {
        Debug.Log("More Sessions:" + moreSessions);
        CheckSessionMgr cm = GameObject.FindObjectOfType<CheckSessionMgr>();
        if(cm != null)
        {
            cm.enabled = true;
        }
    }
    void InviteToFriends()
    {
        Clear();
        animator.SetBool("Enter",false);        
        PrepareToShowFacebook();
    }
    bool Shown = false;
    public void OnExistUserDelegate(bool yes, object data)
    {        
        Debug.Log("OnExistUserDelegate:Mostrando ventana");
        Shown = true;
        isInDataBase = yes;
        if (yes)
        {            
            pressedOption = false;
            UserInDataBaseWin.SetBool("Enter", true);            
            Debug.Log("User InDataBase");
        }
        else
        {
            pressedOption = false;
            UserNotInDataBaseWin.SetBool("Enter", true);            
            Debug.Log("User Not InDataBase");
        }
    }
    void CommonExit()
    {
        if (isInDataBase)
            UserInDataBaseWin.SetBool("Enter", false);
        else
            UserNotInDataBaseWin.SetBool("Enter", false);
    }

    public static void OnServerError(string errorSMS, object data)
    {
        Debug.Log("Error con el servidor:" + errorSMS);
        ServerFailWindow sfw = GameObject.FindObjectOfType<ServerFailWindow>();
        sfw.Show();
    }

    public void OnServerErrorObject(string errorSMS, object data)
    {
        Debug.Log("OnServerErrorObject");
        if (this != null)
        {
            Debug.Log("OnServerErrorObject PrepareToShowFacebook");

            if (facebook.logged)
            {
                facebook.DoLoggingOut();
            }
            PrepareToShowFacebook();
        }
        
        OnServerError(errorSMS, data);
    }

    public void OnPressCloudData()
    {
        if (!pressedOption)
        {
            pressedOption = true;
            CloudPHPServerMgr.GetSaveGameData(this, facebook.data.user, OnGetSaveGameData, OnServerErrorObject, null);
            CommonExit();
        }
    }
    public void OnPressClearAndStart()
    {
        if (!pressedOption)
        {
            pressedOption = true;
            StoryModeData.Singleton.ResetStory();
            if (isInDataBase)
                CloudPHPServerMgr.WriteGameData(this, facebook.data.user, StoryModeData.Singleton.GetSaveString(), UserInventory.Singleton.GetSavedString(), OnWriteSaveGameData, OnServerErrorObject, null);
            else
                CloudPHPServerMgr.CreateUser(this, facebook.data.user, StoryModeData.Singleton.GetSaveString(), UserInventory.Singleton.GetSavedString(), OnCreateUser, OnServerErrorObject, null);
            CommonExit();
        }
    }
    public void OnPressUseLocalData()
    {
        if (!pressedOption)
        {
            pressedOption = true;
            if (isInDataBase)
                CloudPHPServerMgr.WriteGameData(this, facebook.data.user, StoryModeData.Singleton.GetSaveString(), string.Empty, OnWriteSaveGameData, OnServerErrorObject, null);
            else
                CloudPHPServerMgr.CreateUser(this, facebook.data.user, StoryModeData.Singleton.GetSaveString(), null, OnCreateUser, OnServerErrorObject, null);
            CommonExit();
        }
    }
    void CheckConsistency()
    {
        bool allReady = true;
        List<int> players = StoryModeData.Singleton.UnblockedPlayers;
        foreach (int id in players)
        {
            PlayerDataJSON pd = SetupFiles.PlayersDataBase.data[id];
            string[] tok = pd.PlayerPrefab.Split('/');
            string find = "AssetBundles/" + tok[0].ToLower() + "_models";                    
            if (!System.IO.File.Exists(Application.persistentDataPath+"/" + find))
            {                
                allReady = false;
                break;
            }
            find = "AssetBundles/" + tok[0].ToLower() + "_scene";
            if (!System.IO.File.Exists(Application.persistentDataPath + "/" + find) && find!= "AssetBundles/present_scene")
            {                
                allReady = false;
                break;
            }
        }

        if (!allReady)
        {
            abandone = true;            
            PlayerPrefs.SetInt("IncompleteDownload", 1);
            SetupFiles.LocalizationAssetBundle.Unload(true);
            GameObject.Destroy(SetupFiles.LocalizationAssetBundle);
            SetupFiles.LocalizationAssetBundle = null;
            AssetBundleLoaderMgr.RemoveAllBundles();
            DestroyImmediate(Singletons.singletons.gameObject);
            Singletons.singletons = null;                      
            SystemWindow.CurrentWindowNumberInUse = 0;
        }
    }
    public void OnGetSaveGameData(string saveGameData, string extra, object data)
    {
        StoryModeData sd = JsonUtility.FromJson<StoryModeData>(saveGameData);
        if (sd != null)
        {
            StoryModeData.Singleton = sd;
            Singletons.singletons.personalData = sd;
            CheckConsistency();
        }
    }
    public void OnCreateUser(bool created, object data)
    {
        Debug.Log("Creado con exito:" + created);
    }
    public void OnWriteSaveGameData(bool wrote, object data)
    {
        Debug.Log("Escrita partida con exito:" + wrote);
    }
    public void OnPressInvite()
    {
        animator.SetBool("Enter", false);
        InviteItem[] items = GetComponentsInChildren<InviteItem>();
        List<string> inviteIds = new List<string>();
        foreach (InviteItem item in items)
        {
            if (item.IsChecked())
            {
                inviteIds.Add(item.user.id);
            }
        }

        facebook.InviteToFriends("Come to play with us!!!", "Soccer", inviteIds);
        facebook.OnRefreshData += Facebook_OnRefreshData;
    }
    public void OnPressClose()
    {
        animator.SetBool("Enter", false);
    }
    void Facebook_OnRefreshData(FacebookAPI.QUERY_TYPE type, FacebookAPI api, FacebookGameData data)
    {
        Debug.Log("Facebook_OnRefreshData:" + type);
        switch (type)
        {
            case FacebookAPI.QUERY_TYPE.GET_INVITABLE_LIST:
                OnGetTaggeableFriends();
                break;
            case FacebookAPI.QUERY_TYPE.SEND_REQUEST:
                bool validRequest = true;
                if (!string.IsNullOrEmpty(StoryModeData.Singleton.LastRewardReceived))
                {
                    DateTime last = DateTime.Parse(StoryModeData.Singleton.LastRewardReceived);
                    validRequest = DateTime.Now.Subtract(last).Days >= 1;
                }
                Debug.Log("validRequest:" + validRequest);
                FriendSelectorResponse answer = JsonUtility.FromJson<FriendSelectorResponse>(api.text);
                if (answer != null && answer.to.Count >= 5 && validRequest)
                {
                    StoryModeData.Singleton.LastRewardReceived = DateTime.Now.ToString();
                    UserInventory.Singleton.InventoryData.VirtualMoney++;
                    UserInventory.Singleton.Save();
                }

                break;
        }
        api.OnRefreshData -= Facebook_OnRefreshData;
    }

    protected void OnGetTaggeableFriends()
    {
        Debug.Log("Lista de amigos obtenida:" + facebook.data.invitableFriends.Count);
        if (facebook.data.invitableFriends.Count == 0)
        {
            animator.SetBool("Enter", false);
            PrepareToShowFacebook();
            return;
        }
        foreach (User user in facebook.data.invitableFriends)
        {            
            GameObject ItemObject = Instantiate(item);
            ItemObject.SetActive(true);
            InviteItem Invitem = ItemObject.GetComponent<InviteItem>();
            Invitem.Toggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                if(Invitem.Toggle.isOn)
                {
                    CurrentInvitations++;
                    if(CurrentInvitations > MaxInvitations)
                    {
                        Invitem.Toggle.isOn = false;
                    }
                }
                else
                {
                    CurrentInvitations--;
                }
            });
            Invitem.ParentTransform = ScrollContent.parent.GetComponent<RectTransform>();
            ItemObject.transform.SetParent(ScrollContent);
            ItemObject.transform.localPosition = Vector3.zero;
            ItemObject.transform.localScale = Vector3.one;
            ItemObject.transform.localRotation = Quaternion.identity;
            Invitem.SetInfo(user.name, false, user);
        }

        ShowOneTime = true;
        animator.SetBool("Enter", true);
    }
    void OnTogleChanged(bool value)
    {

    }
   
}
