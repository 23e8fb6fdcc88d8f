/*
 * Extends the UNET NetworkManager so that each overridden callback runs the base behaviour and
 * then raises a matching event with the manager as its argument, letting other objects react
 * without subclassing. Players are created on the server: the first prefab is used in the main
 * menu context, and during a game the prefab is the one named in a serialized SMS message. When
 * the loading screen finishes, Loading_OnFinish marks the client ready and starts
 * SyncronizeMapLoading, which waits until every lobby player reports ready before spawning scene
 * objects and enabling the field and camera. A disconnect during a game sends the player back to
 * the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;

public class MyNetworkManager : NetworkManager
{

    /// <summary>
    /// Every prefab here is registered with ClientScene in OnStartClient. Lobby players always use
    /// the first entry, and in-game requests pick an entry by its GameObject name.
    /// </summary>
    public List<GameObject> playerCharacterPrefabs = new List<GameObject>();

    /// <summary>
    /// Set in OnClientConnect; Update shows the ping only once this is non-null.
    /// </summary>
    public UnityEngine.Networking.NetworkConnection clientConnection = null;
    public UnityEngine.Networking.NetworkConnection serverConnection = null;
    /// <summary>
    /// Both delegates receive the manager itself, so handlers can read its state, such as
    /// RealConnectionsToServer, when an event fires.
    /// </summary>
    public delegate void ServerEvt(MyNetworkManager mgr);
    public delegate void ServerEvtConnection(NetworkConnection connection, MyNetworkManager mgr);


    public event ServerEvt EvtOnDropConnection;
    public event ServerEvt EvtOnStartClient;
    public event ServerEvt EvtOnClientConnect;
    public event ServerEvt EvtOnClientDisconnect;
    public event ServerEvt EvtOnClientError;
    public event ServerEvt EvtOnStartHost;
    public event ServerEvt EvtOnServerConnect;
    public event ServerEvt EvtOnServerError;
    public event ServerEvt EvtOnServerDisconnect;
    public event ServerEvt EvtOnServerReady;

    public Text ping = null;
    /// <summary>
    /// Number of clients connected to the server. OnServerConnect raises it and OnServerDisconnect
    /// lowers it, clamping at zero.
    /// </summary>
    public int RealConnectionsToServer = 0;
    //OVERRIDES NETWORK METHODS
    public override void OnStartHost()
    {
        base.OnStartHost();
        if (EvtOnStartHost != null)
        {
            EvtOnStartHost(this);
        }
    }

    public override void OnServerReady(NetworkConnection conn)
    {
        base.OnServerReady(conn);
        if (EvtOnServerReady != null)
        {
            EvtOnServerReady(this);
        }
    }

    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
        base.OnClientError(conn, errorCode);
        if (EvtOnClientError != null)
        {
            EvtOnClientError(this);
        }
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        // A lost client during a game sends the host straight back to the main menu, with no
        // delay.
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME)
        {
            LoadMainAgain();
        }
        // The counter is lowered before the base call and the event, so EvtOnServerDisconnect
        // handlers already see the reduced count.
        RealConnectionsToServer--;
        // A disconnect with no counted connect would make the count negative, so it is reset to 0
        // and a message is logged.
        if(RealConnectionsToServer < 0)
        {
            RealConnectionsToServer = 0;
            Debug.Log("Algo raro ha pasado en el conteo de conexiones.");
        }
        base.OnServerDisconnect(conn);
        
        if (EvtOnServerDisconnect != null)
        {
            EvtOnServerDisconnect(this);
        }
    }
    void OnSomePlayerDisconnectInGame()
    {
        // Invoke finds the method by its name string, so renaming LoadMainAgain would silently
        // stop this one-second delayed return.
        Invoke("LoadMainAgain", 1.0f);
        Debug.Log("Some one disconect from game");
    }
    void LoadMainAgain()
    {
        // Time.timeScale persists across scene loads, so it is reset to 1 before MainMenu is
        // loaded.
        Time.timeScale = 1.0f;
        // A LoadingScreen must exist in the scene here, or this call throws.
        FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
    }
    public override void OnClientDisconnect(NetworkConnection conn)
    {
        // In a game, a client that loses its server returns to the menu immediately, before the
        // base handling and the event run.
        if(BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME)
        {
            LoadMainAgain();
        }
        base.OnClientDisconnect(conn);

        if (EvtOnClientDisconnect != null)
        {
            EvtOnClientDisconnect(this);
        }
    }

    public override void OnDropConnection(bool success, string extendedInfo)
    {
        base.OnDropConnection(success, extendedInfo);

        if (EvtOnDropConnection != null)
        {
            EvtOnDropConnection(this);
        }
    }

    public override void OnServerError(NetworkConnection conn, int errorCode)
    {
        base.OnServerError(conn, errorCode);
        if (EvtOnServerError != null)
        {
            EvtOnServerError(this);
        }
    }

    void Awake()
    {
        // Subscribes so Loading_OnFinish runs after the next load. A LoadingScreen must exist when
        // the manager wakes. The ping label is the first Text found among this object's children.
        LoadingScreen loader = FindObjectOfType<LoadingScreen>();
        loader.OnFinish += new LoadingScreen.OnFinishLoading(Loading_OnFinish);

        ping = GetComponentInChildren<Text>();
    }

    void OnDestroy()
    {
        // Stops whichever role is running: a client-only instance stops its client, while an
        // active server, as host, stops the host.
        if (isNetworkActive)
        {
            if (NetworkServer.active == false)
            {
                this.StopClient();
            }
            else
            {
                this.StopHost();
            }
        }
        LoadingScreen loader = FindObjectOfType<LoadingScreen>();
        if (loader != null)
        {
            // Removing a newly created delegate works because delegate equality compares target
            // and method.
            loader.OnFinish -= new LoadingScreen.OnFinishLoading(Loading_OnFinish);
        }
    }

    void Loading_OnFinish(LoadingScreen screen)
    {
        Debug.Log("Map Loaded");
        // Unsubscribes itself, so each subscription handles only one finished load.
        screen.OnFinish -= new LoadingScreen.OnFinishLoading(Loading_OnFinish);

        NetworkInLobbyPlayer[] players = FindObjectsOfType<NetworkInLobbyPlayer>();
        // With no NetworkInLobbyPlayer in the scene, there is nothing to synchronize.
        if (players == null || players.Length == 0)
            return;

        // Unity's overloaded equality makes this true once the manager has been destroyed, even
        // though the event still reached it.
        if (this == null)
            return;

        // A missing client or connection during loading counts as a disconnect and leads to the
        // delayed return to the menu.
        if (this.client == null || this.client.connection == null)
        {
            OnSomePlayerDisconnectInGame();
            return;
        }

        // Readies this client on the server before the coroutine starts sending CmdLoadedMap.
        ClientScene.Ready(client.connection);


        StartCoroutine(SyncronizeMapLoading());
    }
    public override void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
    {
        base.OnServerRemovePlayer(conn, player);
    }

    public override void OnStopHost()
    {
        base.OnStopHost();
        
    }

    /// <summary>
    /// Runs as a coroutine with one check per frame. The player array is captured once at the
    /// start, so players that appear later are not waited for. The local player is the first entry
    /// with isLocalPlayer.
    /// </summary>
    public System.Collections.IEnumerator SyncronizeMapLoading()
    {
        NetworkInLobbyPlayer[] players = FindObjectsOfType<NetworkInLobbyPlayer>();
        NetworkInLobbyPlayer localPlayer = null;
        for (int i = 0; i < players.Length; i++)
        {

            if (players[i].isLocalPlayer)
            {
                localPlayer = players[i];
                break;
            }
        }

        bool AllPlayersOk = true;
        do
        {
            // CmdLoadedMap is sent again every frame until every captured player's Isready is
            // true. For example, with three players where one still reads false, the loop yields
            // and repeats until that flag turns true.
            localPlayer.CmdLoadedMap();
            AllPlayersOk = true;
            foreach (var p in players)
            {
                if (p.Isready == false)
                {
                    AllPlayersOk = false;
                    break;
                }
            }

            yield return null;
        } while (AllPlayersOk == false);


        // Only the server spawns the scene's network objects, and it does so after every player
        // has loaded the map.
        if (NetworkServer.active)
            NetworkServer.SpawnObjects();

        // Removes each non-null player controller this client owns, which ends the lobby players
        // before the field starts.
        if (client != null && client.connection != null)
        {
            for (int i = 0; i < client.connection.playerControllers.Count; i++)
            {
                if (client.connection.playerControllers[i] != null)
                {
                    ClientScene.RemovePlayer(client.connection.playerControllers[i].playerControllerId);
                }
            }
        }

        // The loaded scene must contain a FieldHelper. Its field and camera stay disabled until
        // this point.
        FieldHelper helper = FindObjectOfType<FieldHelper>();
        helper.field.enabled = true;
        helper.cameramgr.enabled = true;
    }

    public override void OnStartClient(NetworkClient client)
    {
        base.OnStartClient(client);
        
        // Clients can instantiate only registered prefabs, so each player prefab is registered
        // before any spawn message arrives.
        foreach (var prfb in playerCharacterPrefabs)
        {
            ClientScene.RegisterPrefab(prfb);
        }

        if (EvtOnStartClient != null)
        {
            EvtOnStartClient(this);
        }
    }



    public class LobbySMS : MessageBase
    {

    }

    /// <summary>
    /// A client sends this message with its add-player request to describe an in-game player.
    /// Serialize and Deserialize must keep the same field order and encodings. Enums travel as
    /// 32-bit ints, and teamIndex is packed as unsigned; a negative teamIndex such as -1 is written
    /// as 4294967295 and cast back to -1.
    /// </summary>
    public class SMS : MessageBase
    {
        public string PlayerData;
        public string TeamData;
        public string Prefab;
        public TeamTactics.TEAM_SIDE TeamSide;
        public int teamIndex;
        public TeamTactics.TACTICS SelectedTactic;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(PlayerData);
            writer.Write(TeamData);
            writer.Write(Prefab);
            writer.Write((int)TeamSide);
            writer.WritePackedUInt32((uint)teamIndex);
            writer.Write((int)SelectedTactic);
        }

        public override void Deserialize(NetworkReader reader)
        {
            PlayerData = reader.ReadString();
            TeamData = reader.ReadString();
            Prefab = reader.ReadString();
            TeamSide = (TeamTactics.TEAM_SIDE)reader.ReadInt32();
            teamIndex = (int)reader.ReadPackedUInt32();
            SelectedTactic = (TeamTactics.TACTICS)reader.ReadInt32();
        }
    }

    /// <summary>
    /// Set to true in OnClientConnect and back to false in OnServerConnect. On a host, both run on
    /// this one manager.
    /// </summary>
    public bool clientConnected = false;
    //SERVER CALLBACKS

    //client conects to the server.
    public override void OnClientConnect(NetworkConnection conn)
    {
        // The connection is kept so Update can show the ping. Controller 0 is requested with no
        // extra message, so the server handles it in the two-argument OnServerAddPlayer.
        clientConnection = conn;
      
        clientConnected = true;
        ClientScene.AddPlayer(conn, 0);
        
        if (EvtOnClientConnect != null)
        {
            EvtOnClientConnect(this);
        }
    }

    //New player connects to server.
    public override void OnServerConnect(NetworkConnection conn)
    {
        // Counts each incoming client for OnServerDisconnect's decrement.
        RealConnectionsToServer++;
        clientConnected = false;
        if (EvtOnServerConnect != null)
        {
            EvtOnServerConnect(this);
        }
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        //Called when client connect 
        if (BaseScene.game_context == BaseScene.GAMECONTEXT.CG_MAIN_MENU)
        {
            CreatePlayerInLobby(conn, playerControllerId, null);
        }
    }

    //When server-side player is created
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {
        // With no prefabs, nothing can be spawned, so the request is dropped.
        if(playerCharacterPrefabs.Count == 0)
        {
            return;
        }

        if (BaseScene.game_context == BaseScene.GAMECONTEXT.CG_MAIN_MENU)
        {
            CreatePlayerInLobby(conn, playerControllerId, extraMessageReader);
        }
        else
        {
            CreatePlayerInGame(conn, playerControllerId, extraMessageReader);
        }
    }


    /// <summary>
    /// Always spawns the first prefab at the origin as a child of the manager, whatever the reader
    /// contains.
    /// </summary>
    private void CreatePlayerInLobby(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {
        if (extraMessageReader != null)
        {
            LobbySMS message = extraMessageReader.ReadMessage<LobbySMS>();
        }

        GameObject prefab = null;
        prefab = playerCharacterPrefabs[0];


        GameObject pj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        pj.transform.parent = transform;

        // Spawn comes first, then AddPlayerForConnection makes the object this connection's player
        // under the requested controller id.
        NetworkServer.Spawn(pj);
        NetworkServer.AddPlayerForConnection(conn, pj, playerControllerId);
    }



    /// <summary>
    /// Checks every client-supplied value before spawning. A Field and a reader must exist, the SMS
    /// enums must be defined values, the prefab name must match a registered prefab, and the
    /// controller id must index the tactic's positions. Any failed check returns without spawning,
    /// sometimes with a log.
    /// </summary>
    private void CreatePlayerInGame(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
    {
        Field field = FindObjectOfType<Field>();
        if (field == null || extraMessageReader == null)
        {
            return;
        }

        SMS message = extraMessageReader.ReadMessage<SMS>();
        if (message == null ||
            !System.Enum.IsDefined(typeof(TeamTactics.TEAM_SIDE), message.TeamSide) ||
            !System.Enum.IsDefined(typeof(TeamTactics.TACTICS), message.SelectedTactic))
        {
            return;
        }

        GameObject prefab = null;
        // Name matching is exact and stops at the first match, so among duplicate names the
        // earlier prefab wins.
        for (int i = 0; i < playerCharacterPrefabs.Count; i++)
        {
            if (playerCharacterPrefabs[i].name == message.Prefab)
            {
                prefab = playerCharacterPrefabs[i];
                break;
            }
        }

        if (prefab == null)
        {
            Debug.Log("Unknown player prefab requested: " + message.Prefab);
            return;
        }

        // If the tactic has 11 positions, for example, ids 0 to 10 pass and 11 is rejected. The
        // count check needs GetTactic's result to be an ICollection; otherwise the request is
        // refused.
        var teampositions = TeamTactics.GetTactic(message.TeamSide, message.SelectedTactic, null);
        System.Collections.ICollection positionsCollection = teampositions as System.Collections.ICollection;
        if (positionsCollection == null || playerControllerId < 0 || playerControllerId >= positionsCollection.Count)
        {
            Debug.Log("Invalid playerControllerId for tactic: " + playerControllerId);
            return;
        }
        // The controller id selects a tactic position, and that position's home region gives the
        // spawn point.
        int homeregionindex = teampositions[playerControllerId].HomeRegionIndex;
        Transform spawnTransform = field.GetRegionTransform(homeregionindex);
        if (spawnTransform == null)
        {
            return;
        }


        GameObject pj = GameObject.Instantiate(prefab, spawnTransform.transform.position,
                Quaternion.identity);
        Debug.Log(playerControllerId + " Prefab.nanme:"+ prefab.name + " position:" + spawnTransform.transform.position);

        NetworkServer.Spawn(pj);

        NetworkServer.AddPlayerForConnection(conn, pj, playerControllerId);
        NetworkPlayer pjn = pj.GetComponent<NetworkPlayer>();
        // Nettrans.SendData runs right after ownership is assigned. CmdSpawnPlayer then receives
        // the tactic, team index, side and the player and team data strings from the message.
        pjn.Nettrans.SendData();

        pjn.CmdSpawnPlayer(playerControllerId, message.SelectedTactic, message.teamIndex, message.TeamSide,
           message.PlayerData, message.TeamData);
    }

    public short GetNextIndex()
    {
        // The next controller id equals the number of local players. With ids 0 and 1 in use it
        // returns 2, which assumes ids were assigned without gaps.
        return (short)ClientScene.localPlayers.Count;
    }

   
    void Update()
    {
        // Each frame shows the client's round-trip time once a connection exists and a ping label
        // was found.
        if(ping != null && clientConnection != null && client != null)
        {
            ping.text = client.GetRTT().ToString();
        }
    }
}
