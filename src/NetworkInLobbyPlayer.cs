/*
 * Passes match setup between host and client through UNet commands and RPCs on a lobby player
 * object. CmdStartGame has every client copy the match settings into GameSetup, fill in its own
 * team and tactic, and load the match scene. A client then sends its filled-in side back with
 * CmdSendToServerTheClientData. CmdLoadedMap and CmdStartMatch later flag readiness and, on the
 * second start RPC, hand control to the field.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class NetworkInLobbyPlayer : NetworkBehaviour
{
    public bool Isready;
    int numPlayers;

    public void Awake()
    {
         MyNetworkManager NetM  = GameObject.FindObjectOfType<MyNetworkManager>();
        if (NetM != null)
        {
            // Parent the player under the network manager when one exists, so the lobby objects
            // sit together.
            this.transform.parent = NetM.transform;
       
        }

    }

  

    [Command]
    public void CmdStartGame(NetMatchInfo info)
    {
        RpcStartGame(info);
    }


    [ClientRpc]
    public void RpcStartGame(NetMatchInfo info)
    {
       
        GameSetup GS = GameObject.FindObjectOfType<GameSetup>();
        GS.data.MatchInfo.gameMode = info.gameMode;
        GS.data.MatchInfo.GameTime = info.GameTime;
        // The host keeps PlayAtHome as sent and a client inverts it, so when the host plays at
        // home the client plays as visitor.
        GS.data.MatchInfo.PlayAtHome = NetworkServer.active ? info.PlayAtHome : !info.PlayAtHome;
        GS.data.MatchInfo.HomeTactic = info.HomeTactic;
        GS.data.MatchInfo.VisitorTactic = info.VisitorTactic;

       
        // Only the local side's team and tactic come from StoryModeData; the other side is left as
        // received in info.
        if (GS.data.MatchInfo.PlayAtHome)
        {
            GS.data.MatchInfo.HomeTeam = StoryModeData.Singleton.MyTeam;
            // The team is also serialized into info so a client can forward it with
            // CmdSendToServerTheClientData.
            info.HomeTeam = JsonUtility.ToJson(GS.data.MatchInfo.HomeTeam);
            info.HomeTactic = GS.data.MatchInfo.HomeTactic = StoryModeData.Singleton.SelectedTactic;
        }
        else
        {
            GS.data.MatchInfo.VisitorTeam = StoryModeData.Singleton.MyTeam;
            info.VisitorTeam = JsonUtility.ToJson(GS.data.MatchInfo.VisitorTeam);
            info.VisitorTactic = GS.data.MatchInfo.VisitorTactic = StoryModeData.Singleton.SelectedTactic;
        }

        GameSetup.Map = info.Map;

      
        MyNetworkManager myNetworkManager = GameObject.FindObjectOfType<MyNetworkManager>();
        if (myNetworkManager)
        {
            // DontDestroyOnLoad only works on root objects, so the manager is detached from its
            // parent first.
            myNetworkManager.transform.parent = null;
            DontDestroyOnLoad(myNetworkManager.gameObject);
        }
        OverriddenNetworkDiscovery overriddenNetworkDiscovery = GameObject.FindObjectOfType<OverriddenNetworkDiscovery>();
        if (overriddenNetworkDiscovery)
        {
            overriddenNetworkDiscovery.ignoreDisconection = true;
        }

        if (!NetworkServer.active)
        {
            // es el cliente y le cambiaos la vaiable al reves
            info.PlayAtHome = !info.PlayAtHome;
            // A client flips the flag back to the host's view before sending info, so the server
            // reads the fields as it wrote them.
            CmdSendToServerTheClientData(info);
        }

        LoadingScreen LS = GameObject.FindObjectOfType<LoadingScreen>();
        LS.Load("MultiplayerMatch", true);

        // Cleared here and set again by RpcOnLoadedMap once the map has loaded.
        Isready = false;

        if (GameSetup.GameMode == GameSetup.GAME_MODE.SINGLE_MATCH || GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
        {
            var baseScene = BaseScene.FindObjectOfType<BaseScene>();
            if (baseScene != null)
            {
                baseScene.RemoveAudioCallback();
            }

            // The first path segment of Map is the audio key, so "A/B" gives "A".
            string[] MapPathParts = GameSetup.Map.Split('/');
            AssetBundleLoaderMgr.PlayAudio(null, MapPathParts[0], null);
        }
    }

    [Command]
    public void CmdSendToServerTheClientData(NetMatchInfo info)
    {
        // vinimos del cliente, guardamos los datos del inf
        GameSetup GS = GameObject.FindObjectOfType<GameSetup>();
        // Runs on the server; the team strings are the JSON written into info by the client's
        // RpcStartGame.
        GS.data.MatchInfo.HomeTeam  = JsonUtility.FromJson<TeamDataJSON>(info.HomeTeam);
        GS.data.MatchInfo.VisitorTeam = JsonUtility.FromJson < TeamDataJSON>(info.VisitorTeam);
        GS.data.MatchInfo.VisitorTactic = info.VisitorTactic;
        GS.data.MatchInfo.HomeTactic = info.HomeTactic;       
    }


    [Command]
    public void CmdLoadedMap()
    {
        Debug.Log(this.name + "Server calling to RecivedRPCStartMatch");
        RpcOnLoadedMap();
    }

    [ClientRpc]
    public void RpcOnLoadedMap()
    {
        Debug.Log(this.name + " RecivedRPCStartMatch");
        Isready = true;
    }



    [Command]
    public void CmdStartMatch()
    {
        RpcStartMatch();
    }

    [ClientRpc]
    public void RpcStartMatch()
    {

        // numPlayers counts the start RPCs this instance has received. On the second one, with
        // local authority and in game context, the lobby player is removed and the field takes
        // over.
        numPlayers++;

        if (numPlayers == 2 && localPlayerAuthority)
        {
            if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME)
            {
                ClientScene.RemovePlayer(0);               
                FieldHelper FH = GameObject.FindObjectOfType<FieldHelper>();
                FH.field.enabled = true;
                this.enabled = false;
            }

        }
    }

    private void Update()
    {
        if (isLocalPlayer)
        {
            this.name = "LocalPlayer ";
        }
        else
        {
            this.name = "RemotePlayer ";
        }

        if (localPlayerAuthority)
        {
            this.name = this.name + "local Autorithy";
        }
        else
        {
            this.name = this.name + "not local Autorithy";
        }
        // The name is rebuilt every frame, for example "LocalPlayer local Autorithy 3" for netId
        // 3.
        this.name = this.name + " " + netId;
    }
}
