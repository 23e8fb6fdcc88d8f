/*
 * Draws an immediate-mode GUI for starting a LAN host or client on MyNetworkManager, showing host
 * and client status, marking the client ready and stopping. Starting either role also launches a
 * coroutine that enables the Field: the host waits for a second server connection, and the client
 * waits one frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.Networking
{
	public class MyNetworkHud : MonoBehaviour
	{
		public MyNetworkManager manager;

		[SerializeField] public bool showGUI = true;
		[SerializeField] public int offsetX;
		[SerializeField] public int offsetY;
        public CameraMgr cam;
        public Field field;

        private bool showServer = false;
        
		void Awake()
		{
			// Falls back to a MyNetworkManager on the same object when none is assigned.
			if(manager == null)
				manager = GetComponent<MyNetworkManager>();
            
		}

		void Update()
		{
			if (!showGUI)
				return;
		}

		void OnGUI()
		{
			if (!showGUI)
				return;
			
			// Rows stack downward, and each drawn row adds spacing to ypos. With zero offsets the
			// first row is at y=40 and the next at y=64.
			int xpos = 10 + offsetX;
			int ypos = 40 + offsetY;
			const int spacing = 24;

            // Start buttons appear only while neither side is active and no match maker is set.
            // The text field edits the address that StartClient connects to.
            if (!NetworkClient.active && !NetworkServer.active && manager.matchMaker == null)
            {
                if (GUI.Button(new UnityEngine.Rect(xpos, ypos, 200, 20), "LAN Host(H)"))
                {
                    manager.StartHost();
                    StartCoroutine(WaitToClient());
                }
                ypos += spacing;
                if (GUI.Button(new UnityEngine.Rect(xpos, ypos, 105, 20), "LAN Client(C)"))
                {
                    manager.StartClient();
                    StartCoroutine(StartGame());
                }
                manager.networkAddress = GUI.TextField(new UnityEngine.Rect(xpos + 100, ypos, 95, 20), manager.networkAddress);
                ypos += spacing;

            }
            else
			{
				if (NetworkServer.active)
				{
					GUI.Label(new UnityEngine.Rect(xpos, ypos, 300, 20), "Server: port=" + manager.networkPort);
					ypos += spacing;
				}
				if (NetworkClient.active)
				{
					GUI.Label(new UnityEngine.Rect(xpos, ypos, 300, 20), "Client: address=" + manager.networkAddress + " port=" + manager.networkPort);
					ypos += spacing;
				}
			}
            
			// A client that is active but not yet ready gets a button that readies its connection
			// by hand.
			if (NetworkClient.active && !ClientScene.ready)
			{
				if (GUI.Button(new UnityEngine.Rect(xpos, ypos, 200, 20), "Client Ready"))
				{
					ClientScene.Ready(manager.client.connection);

					if (ClientScene.localPlayers.Count == 0)
					{
					}
				}
				ypos += spacing;
			}

			if (NetworkServer.active || NetworkClient.active)
			{
				if (GUI.Button(new UnityEngine.Rect(xpos, ypos, 200, 20), "Stop (X)"))
				{
					manager.StopHost();
				}
				ypos += spacing;
			}
            
		}

        System.Collections.IEnumerator StartGame()
        {
            Debug.Log("LocalClientActive:" + NetworkServer.localClientActive);
            yield return null;

            field.enabled = true;
        }

        System.Collections.IEnumerator WaitToClient()
        {
            // Polls once per frame until the server lists at least two connections. If the server
            // stops first, the loop ends and the field is enabled anyway.
            while(NetworkServer.active && NetworkServer.connections.Count < 2)
            {
                Debug.Log("NetworkServer.connections.Count:" + NetworkServer.connections.Count);
                yield return null;
            }

            field.enabled = true;
        }
	}
};
