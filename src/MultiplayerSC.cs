/*
 * Hosts a local network match and lets the host pick the opposing team before starting it. Start
 * launches the host on the discovery port and wires the highlight and press events of every
 * TeamMono child, while two ManagedCoroutine animations move a fading highlight frame and a
 * shrinking selected marker. Update enables the start button once the server counts two real
 * connections. Pressing start fills GameSetup and asks the peer about its platform. It then walks
 * a chain of file requests, first the map bundle and then one model bundle per player, sending any
 * file the peer lacks, before StartGame sends the match description and marks clients not ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using System;
using System.Net.Sockets;

public class MultiplayerSC : UIScreen
{
    public float SelectionSpeed = 10.0f;
    /// <summary>
    /// Maps each button's highlight component back to its TeamMono, because press events pass only
    /// the OnHighLighted.
    /// </summary>
    public Dictionary<OnHighLighted, TeamMono> ButtonsTeams = new Dictionary<OnHighLighted, TeamMono>();
    private TeamMono SelectedTeam;
    public List<TeamMono> buttons;
    public Transform Selection;
    public GameObject server;
    /// <summary>
    /// May be set in the inspector; OnPressStartMatch looks one up in the scene while it is still
    /// null.
    /// </summary>
    public NetworkTransmitter sender;

    private LocalizationMgr localization;
    public Toggle GameMode;
    public Toggle Side;
    public Slider TimeSlider;
    public Transform Selected;
    private MyNetworkManager net;
    public float selectedSpeed = 10.0f;
    public Button StartButton;
    public List<GameObject> RedLight;
    private GameSetup setup;
    /// <summary>
    /// Holds the running marker animation so a new selection can stop it first.
    /// </summary>
    private ManagedCoroutine SelectedCoroutine;
    protected override void Start()
    {
        base.Start();

        setup = FindObjectOfType<GameSetup>();

        net = server.GetComponent<MyNetworkManager>();

        // The port is assigned before StartHost because the host binds whatever port it holds when
        // it starts.
        net.networkPort = OverriddenNetworkDiscovery.port;
        net.StartHost();

        // Removed again in OnDestroy so the manager keeps no reference to a destroyed screen.
        net.EvtOnServerConnect += Net_EvtOnServerConnect;
        net.EvtOnServerDisconnect += Net_EvtOnServerDisconnect;

        localization = FindObjectOfType<LocalizationMgr>();
        // At least one TeamMono child is required, since buttons[0] is read below; two buttons
        // sharing one OnHighLighted would make Add throw.
        buttons = new List<TeamMono>(GetComponentsInChildren<TeamMono>());
        foreach (TeamMono button in buttons)
        {
            button.onHightLighted.OnHighLightedEvt += Button_OnHighLightedEvt;
            button.onHightLighted.OnPressedEvt += Button_OnPressedEvt;
            ButtonsTeams.Add(button.onHightLighted, button);
        }

        // The frame moves to the first button and it becomes the initial pick, but the marker
        // animation is not run, so the marker stays where the scene placed it.
        Button_OnHighLightedEvt(buttons[0].onHightLighted, buttons[0].gameObject);
        SelectedTeam = buttons[0];


    }

    private void Net_EvtOnServerConnect(MyNetworkManager mgr)
    {
        
    }

    private void Net_EvtOnServerDisconnect(MyNetworkManager mgr)
    {
        
    }

    protected override void OnDestroy()
    {
        // net stays null if Start never ran, hence the guard.
        if (net != null)
        {
            net.EvtOnServerConnect -= Net_EvtOnServerConnect;
            net.EvtOnServerDisconnect -= Net_EvtOnServerDisconnect;
        }

        base.OnDestroy();
    }

    private void SetSelectedInPos(Vector3 pos)
    {
        // Stopping the running animation first means only one of them writes the marker's scale
        // each frame.
        if (SelectedCoroutine != null)
        {
            SelectedCoroutine.Stop();
            SelectedCoroutine = null;
        }
        var wrapped = this.SetSelectedInPosCoroutine(pos);
        SelectedCoroutine = new ManagedCoroutine(wrapped);
        StartCoroutine(SelectedCoroutine.Start());
    }


    /// <summary>
    /// Shrinks the marker to zero, jumps it to the new position, then grows it back to scale one.
    /// With selectedSpeed 10 at 60 frames per second, each step adds about 0.167, so each phase
    /// takes about six frames.
    /// </summary>
    IEnumerator SetSelectedInPosCoroutine(Vector3 position)
    {
        Vector3 initialScale = Selected.transform.localScale;
        Vector3 finalScale = Vector3.zero;

        float time = 0.0f;
        do
        {
            time += selectedSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1.0f);
            Selected.transform.localScale = Vector3.Lerp(initialScale, finalScale, time);

            yield return new WaitForEndOfFrame();
        } while (time < 1.0f);

        Selected.transform.position = position;

        // The first phase ends with time clamped to 1, so this start scale is zero.
        initialScale = Selected.transform.localScale;
        finalScale = Vector3.one;
        time = 0.0f;
        do
        {
            time += selectedSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1.0f);
            Selected.transform.localScale = Vector3.Lerp(initialScale, finalScale, time);

            yield return new WaitForEndOfFrame();
        } while (time < 1.0f);
    }

    private void Button_OnPressedEvt(OnHighLighted mgr, GameObject button)
    {
        // The indexer throws if mgr was not registered in Start.
        var team = ButtonsTeams[mgr];

        // Pressing the current team or a blocked team changes nothing.
        if (SelectedTeam != team && !team.isBlocked)
        {
            SelectedTeam = team;
            SetSelectedInPos(mgr.transform.position);
        }
    }

    private void Button_OnHighLightedEvt(OnHighLighted mgr, GameObject button)
    {
        SetSelectionInPos(button.transform.position);
    }

    public void OnPressBack()
    {
        // The host is stopped before its object is destroyed and the selection screen loads.
        net.StopHost();
        Destroy(server);
        ScreenMgr.LoadScreen("Multiplayer_Selection"
            );
    }

    private ManagedCoroutine SelectionManaged;

    /// <summary>
    /// Same stop-then-restart pattern as SetSelectedInPos, applied to the highlight frame.
    /// </summary>
    private void SetSelectionInPos(Vector3 position)
    {
        if (SelectionManaged != null)
        {
            SelectionManaged.Stop();
            SelectionManaged = null;
        }
        var wrapped = this.SetSelectionIn(position);
        SelectionManaged = new ManagedCoroutine(wrapped);
        StartCoroutine(SelectionManaged.Start());
    }

    /// <summary>
    /// Fades the frame's alpha to zero, moves it to the given point converted into its parent's
    /// local space, and fades alpha back to one. Clearing SelectionManaged at the end marks that no
    /// frame animation is running.
    /// </summary>
    IEnumerator SetSelectionIn(Vector3 position)
    {
        var selection = Selection.GetComponent<Image>();
        var target = selection.transform.parent.InverseTransformPoint(position);

        Color initialColor = selection.color;
        Color finalColor = initialColor;
        finalColor.a = 0.0f;

        float time = 0.0f;
        do
        {
            time += SelectionSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1.0f);
            selection.color = Color.Lerp(initialColor, finalColor, time);

            yield return new WaitForEndOfFrame();
        } while (time < 1.0f);

        selection.transform.localPosition = target;

        initialColor = selection.color;
        finalColor = initialColor;
        finalColor.a = 1.0f;

        time = 0.0f;
        do
        {
            time += SelectionSpeed * Time.deltaTime;
            time = Mathf.Clamp(time, 0f, 1.0f);
            selection.color = Color.Lerp(initialColor, finalColor, time);

            yield return new WaitForEndOfFrame();
        } while (time < 1.0f);

        SelectionManaged = null;
    }

    /// <summary>
    /// Remembers whether a TeamMono had focus last frame, so the frame animation starts only when
    /// that changes.
    /// </summary>
    private bool lastSelectedBuyItem;

    protected override void Update()
    {
        base.Update();

        EventSystem current_event_system = EventSystem.current;

        // True only when the event system exists and its focused object carries a TeamMono.
        bool selectedBuyItem = ((current_event_system != null) && (current_event_system.currentSelectedGameObject != null) && (current_event_system.currentSelectedGameObject.GetComponent<TeamMono>() != null));

        if (lastSelectedBuyItem != selectedBuyItem)
        {
            if (!selectedBuyItem)
            {
                // Losing focus sends the frame to x = 100000, far from every button.
                SetSelectionInPos(Vector3.right * 100000.0f);
            }
            else
            {
                SetSelectionInPos(current_event_system.currentSelectedGameObject.transform.position);
            }
        }

        lastSelectedBuyItem = selectedBuyItem;

        // The red lights below are active exactly while this stays false.
        StartButton.interactable = net.RealConnectionsToServer >= 2;

        for (int e = 0; e < RedLight.Count; e++)
        {
            RedLight[e].SetActive(!StartButton.interactable);
        }
    }

    /// <summary>
    /// The time slider can be changed only while yes is true.
    /// </summary>
    public void OnChangeGameMode(bool yes)
    {
        TimeSlider.interactable = yes;
    }

    public void OnChangeSide(bool yes)
    {
        
    }
    int currentPlayer;
    public void OnPressStartMatch()
    {
        if (SelectedTeam != null)
        {
            currentPlayer = 0;
            setup.data.MatchInfo.gameMode = GameMode.isOn ? Field.GAME_MODE.ONLY_PENALTIES : Field.GAME_MODE.NO_PRORROGE_BUT_PENALTIES;
            // Side on makes the local team the home side and the selected team the visitor; off
            // swaps them.
            setup.data.MatchInfo.VisitorTeam = Side.isOn ? SelectedTeam.teamData : StoryModeData.Singleton.MyTeam;
            setup.data.MatchInfo.HomeTeam = Side.isOn ? StoryModeData.Singleton.MyTeam : SelectedTeam.teamData;
            // Example: a slider value of 0.5 gives 5 + 2.5 = 7.5.
            setup.data.MatchInfo.GameTime = 5.0f + TimeSlider.value * 5.0f;
            setup.data.MatchInfo.PlayAtHome = Side.isOn;
            GameSetup.GameMode = GameSetup.GAME_MODE.MULTIPLAYER_MATCH;

            GameSetup.Map = SelectedTeam.teamData.Map;
          
            if (sender == null)
            {
                sender = FindObjectOfType<NetworkTransmitter>();
            }

            if (sender != null)
            {
                // Removing before adding keeps a single subscription if start is pressed again
                // before the answer arrives.
                sender.OnAskPlatform   -= Sender_OnAskPlatform;
                sender.OnAskPlatform   += Sender_OnAskPlatform;
                // The reply arrives in Sender_OnAskPlatform, which continues the chain.
                sender.AskForPlatform(Application.platform.ToString());
            }

        }
    }

    bool isPlatform = false;
    /// <summary>
    /// One-shot handler that unsubscribes itself, stores the answer that TransfermFile checks
    /// before sending any bytes, and starts the file requests.
    /// </summary>
    void Sender_OnAskPlatform(bool yes)
    {
         
        if(sender != null)
            sender.OnAskPlatform -= Sender_OnAskPlatform;
         

        isPlatform = yes;
        StartAskFiles();
    }

    void StartAskFiles()
    {
        sender.CmdMoreFiles(true);
        sender.OnAsk -= Sender_OnAsk_For_Map;
        sender.OnAsk += Sender_OnAsk_For_Map;

        var scenes = SelectedTeam.teamData.Map.Split('/');

        // The bundle key is the first '/' segment of the map, lowercased, plus "_scene"; a map
        // "Arena/Night" gives "AssetBundles/arena_scene". The float stored under that key in
        // PlayerPrefs, or 0, goes with the request.
        string url = "AssetBundles/" + scenes[0].ToLower() + "_scene";
        string path = (Application.persistentDataPath + "/" + url);

        float time = 0.0f;

        if (PlayerPrefs.HasKey(url))
        {
            time = PlayerPrefs.GetFloat(url);
        }

        sender.AskForFile(url, time);
    }

    private void StartGame()
    {
        if (SelectedTeam != null)
        {
            // DontDestroyOnLoad applies to root objects, so the parent is cleared first and the
            // server survives the next scene load.
            server.transform.parent = null;
            DontDestroyOnLoad(server);

            NetMatchInfo matchInfo = new NetMatchInfo();
            matchInfo.Map = GameSetup.Map;
            matchInfo.gameMode = setup.data.MatchInfo.gameMode;
            matchInfo.GameTime = setup.data.MatchInfo.GameTime;
            matchInfo.PlayAtHome = setup.data.MatchInfo.PlayAtHome;

            // Only the local team's side is filled, as JSON plus its tactic; the other side's
            // fields keep their defaults.
            if (matchInfo.PlayAtHome)
            {
                matchInfo.HomeTeam = JsonUtility.ToJson(StoryModeData.Singleton.MyTeam);
                matchInfo.HomeTactic = StoryModeData.Singleton.SelectedTactic;
            }
            else
            {
                matchInfo.VisitorTeam = JsonUtility.ToJson(StoryModeData.Singleton.MyTeam);

                matchInfo.VisitorTactic = StoryModeData.Singleton.SelectedTactic;
            }

            // Without a NetworkInLobbyPlayer, CmdStartGame is skipped but clients are still set
            // not ready.
            var serverInfo = FindObjectOfType<NetworkInLobbyPlayer>();

            if (serverInfo != null)
            {
                serverInfo.CmdStartGame(matchInfo); 
            }
            
            NetworkServer.SetAllClientsNotReady();
        }
    }

    /// <summary>
    /// If the peer has the map, player checks start at index 0; otherwise the file is sent and
    /// Sender_OnReceivedMapFromClient starts them on receipt.
    /// </summary>
    void Sender_OnAsk_For_Map(bool hasFile, string path)
    {
        if (sender != null)
            sender.OnAsk -= Sender_OnAsk_For_Map;

        // Once the screen is destroyed, Unity's equality makes this compare equal to null, so a
        // late reply stops here.
        if (this != null)
        {
            Debug.Log("Tienen el mapa:" + hasFile);
            if (hasFile)
            {
                currentPlayer = 0;
                AskForPlayer(currentPlayer);
            }
            else
            {
                TransfermFile(path, Sender_OnReceivedMapFromClient);
            }
        }
    }
 
    void AskForPlayer(int i)
    {
        // The chain ends when i reaches the length of the left-side control tactic: CmdAbandone
        // closes the requests and StartGame runs.
        if (i >= TeamTactics.GetTactic(TeamTactics.TEAM_SIDE.TS_LEFT, TeamTactics.TACTICS.T_CONTROL).Length)
        {
            sender.CmdAbandone();
            Debug.Log("Finish");
            StartGame();
        }
        else
        {
            // The player id at position i of the local roster is the key into the player database.
            PlayerDataJSON playerData = SetupFiles.PlayersDataBase.data[Singletons.singletons.personalData.myPlayers.data[i].Id];
            var prefabParts = playerData.PlayerPrefab.Split('/');
            // The bundle is named like the map bundle, from the first prefab path segment plus
            // "_models".
            string url = "AssetBundles/" + prefabParts[0].ToLower() + "_models";
            string path = (Application.persistentDataPath + "/" + url);

            float time = 0.0f;

            if (PlayerPrefs.HasKey(url))
            {
                time = PlayerPrefs.GetFloat(url);
            }

            // Removed by Sender_OnAskForPlayer when the reply arrives.
            sender.OnAsk += Sender_OnAskForPlayer;

            sender.AskForFile(url, time);
        }
    }


    /// <summary>
    /// A file the peer already has advances to the next index at once. A missing one is sent, and
    /// Sender_OnReceivedPlayerFromClient advances after the peer reports receipt.
    /// </summary>
    void Sender_OnAskForPlayer(bool hasFile, string url)
    {
        sender.OnAsk -= Sender_OnAskForPlayer;
        if (this != null)
        {
            if (hasFile)
            {
                currentPlayer++;
                AskForPlayer(currentPlayer);
            }
            else
            {
                TransfermFile(url, Sender_OnReceivedPlayerFromClient);
            }
        }
    }

   

    /// <summary>
    /// Sends only when the platform answer was true. The path is confined to persistent data, read
    /// whole, and sent with SendBytesToClients, and the callback is attached for the client's
    /// reply. If the path resolves to null or the file is absent, only a log line runs and no
    /// callback is registered.
    /// </summary>
    protected void TransfermFile(string path, UnityEngine.Events.UnityAction OnReceivedDataFromClient)
    {
        if (isPlatform)
        {
            path = ResolveInPersistentData(path);

            if (path != null && System.IO.File.Exists(path) && (sender != null))
            {
                Debug.Log("Init Transfer");

                byte[] fileBytes = System.IO.File.ReadAllBytes(path);

                sender.OnReceivedDataFromClient += OnReceivedDataFromClient;
                sender.SendBytesToClients(0, fileBytes);
            }
            else
            {
                Debug.Log("TransferFail");
            }
        }
        else
        {
            // show the error
            sender.ShowAlert();
            sender.CmdOnCancel();
        }
    }

    /// <summary>
    /// Returns the normalized path only when it lies strictly inside persistentDataPath. Trimming
    /// the trailing separator and adding it back in the prefix test rejects a sibling folder whose
    /// name begins with the same text. Example: "../x" normalizes outside the base and yields null,
    /// as does any exception.
    /// </summary>
    private static string ResolveInPersistentData(string relativePath)
    {
        try
        {
            string basePath = System.IO.Path.GetFullPath(Application.persistentDataPath)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string fullPath = System.IO.Path.GetFullPath(basePath + "/" + relativePath);
            if (fullPath.StartsWith(basePath + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                return fullPath;
            }
        }
        catch (Exception)
        {
        }
        return null;
    }

    void Sender_OnReceivedMapFromClient()
    {
        if (sender != null)
            sender.OnReceivedDataFromClient -= Sender_OnReceivedMapFromClient;

        if (this != null)
        {
            // Map delivered, so player checks restart from index 0.
            currentPlayer = 0;
            AskForPlayer(currentPlayer);
            Debug.Log("File Received for the client");
        }
    }

    void Sender_OnReceivedPlayerFromClient()
    {
        if (sender != null)
            sender.OnReceivedDataFromClient -= Sender_OnReceivedPlayerFromClient;

        if (this != null)
        {
            // Player bundle delivered, so the chain moves on to the next index.
            currentPlayer++;
            AskForPlayer(currentPlayer);
            Debug.Log("File Received for the client");
        }
    }
}
