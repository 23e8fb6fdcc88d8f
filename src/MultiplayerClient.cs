/*
 * Client screen for joining a multiplayer match, with two modes switched through
 * OnChangeLevelButton. In automatic mode, discovery runs in intranet mode and the address field is
 * locked. In manual mode, discovery is off and the typed address is used by Connect. Connect and
 * disconnect events are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Networking;

public class MultiplayerClient : UIScreen
{
    LocalizationMgr localization;
    public Toggle Side; 

    public MyNetworkManager net;
    public OverriddenNetworkDiscovery discovery;

    public GameObject RedButton;
    public InputField field;

    public GameObject ConnectButton;

    protected override void Start()
    {
        base.Start();

        discovery = GetComponent<OverriddenNetworkDiscovery>();
      
        localization = FindObjectOfType<LocalizationMgr>();
        
        // Start always begins in automatic mode, which needs discovery to be fetched first.
        SetStateAutomatic();

        net.StartClient();
        net.StopClient();
        
       
        net.EvtOnClientConnect += Net_EvtOnClientConnect;
        net.EvtOnClientDisconnect += Net_EvtOnClientDisconnect;

    }

    private void Net_EvtOnClientDisconnect(MyNetworkManager mgr)
    {
        if (RedButton != null) RedButton.SetActive(true);
        
    }

    private void Net_EvtOnClientConnect(MyNetworkManager mgr)
    {
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (net != null)
        {
            net.EvtOnClientConnect -= Net_EvtOnClientConnect;
            net.EvtOnClientDisconnect -= Net_EvtOnClientDisconnect;
        }
    }
    void SetStateAutomatic()
    {
        // Removing this handler drops any subscription left by OnPressConnect when switching back
        // to automatic mode.
        net.EvtOnStartClient -= Net_EvtOnStartClient;

        discovery.enabled = true;

        
        discovery.IntranetMode = true;
        ConnectButton.SetActive(false);


       
        RedButton.SetActive(true);
        field.interactable = false;
        field.text = string.Empty;
    }


    void SetStateManual()
    {
        
        discovery.enabled = false;
        ConnectButton.SetActive(true);
        
        this.RedButton.SetActive(true);
        discovery.IntranetMode = false;
        this.field.interactable = true;
        field.text = string.Empty;
    }



    public void OnPressBack()
    {
        Destroy(net.gameObject);
        ScreenMgr.LoadScreen("Multiplayer_Selection");
    }

    public void OnPressConnect()
    {
        net.EvtOnStartClient += Net_EvtOnStartClient;
        // The client uses the port declared by OverriddenNetworkDiscovery and the typed address,
        // and any running client is stopped first.
        net.networkPort = OverriddenNetworkDiscovery.port;
        net.networkAddress = field.text;
        net.StopClient();
        net.StartClient();
    }

    private void Net_EvtOnStartClient(MyNetworkManager mgr)
    {
        net.EvtOnStartClient -= Net_EvtOnStartClient;
    }

    public void OnChangeLevelButton(bool value)
    {
        // A running client is stopped before either mode is applied, so switching modes does not
        // keep the old client running.
        if (net.isNetworkActive)
        {
            net.StopClient();
            
        }

        if (value)
        {
            SetStateAutomatic();
        }
        else
        {
            SetStateManual();
        }
    }
    public void OnPressStartMatch()
    {
        // The manager is unparented because DontDestroyOnLoad only keeps root objects alive across
        // the scene load.
        net.transform.parent = null;
        discovery.ignoreDisconection = true;
        DontDestroyOnLoad(net.gameObject);
        FindObjectOfType<LoadingScreen>().Load("MultiplayerMatch",true);
        if (GameSetup.GameMode == GameSetup.GAME_MODE.SINGLE_MATCH || GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
        {
            // Only the part of GameSetup.Map before the first slash goes to PlayAudio; a map with
            // no slash passes the whole string.
            string[] s = GameSetup.Map.Split('/');//map atached to team
            AssetBundleLoaderMgr.PlayAudio(null, s[0]);
        }
    }

}
