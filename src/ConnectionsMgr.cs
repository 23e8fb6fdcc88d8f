/*
 * Tracks two connection flags on a networked object: each Cmd method runs on the server, sets its
 * flag there, then calls the matching ClientRpc so every client sets the same flag.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ConnectionsMgr : NetworkBehaviour
{

    public bool ServerConnected = false;

    public bool ClientConnected = false;


    [Command]
	public void CmdOnConnectedServer()
	{
        ServerConnected = true;
        RpcOnConnectedServer();
	}

    [ClientRpc]
    public void RpcOnConnectedServer()
    {
        ServerConnected = true;
    }

    [Command]
    public void CmdOnConnectedClient()
    {
        ClientConnected = true;
        RpcOnConnectedClient();
    }
    [ClientRpc]
    public void RpcOnConnectedClient()
    {
        ClientConnected = true;
    }

}
