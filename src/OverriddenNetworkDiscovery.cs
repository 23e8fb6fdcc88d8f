/*
 * Runs local network discovery either as host (server true) or as client. A host shows its LAN and
 * WAN addresses, asks UPnP for the external IP, maps the UDP port and runs a connection test, then
 * starts broadcasting once the network manager reports that a host has started. A client listens
 * for broadcasts, points the manager at the first sender and starts a client; on connect the
 * component disables itself, which stops listening, and on disconnect it listens again. Started
 * records whether discovery is initialized, so it is never started or stopped twice. autoswitchoff
 * tells OnDisable that a network event caused the disable, so the client is not stopped a second
 * time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Net.Sockets;
using UnityEngine.UI;


public class OverriddenNetworkDiscovery : NetworkDiscoveryMine
{
    public GameObject RedLight;
    /// <summary>
    /// Chooses host or client behaviour in Awake, OnEnable and the event handlers, so it must be
    /// set before Awake runs.
    /// </summary>
    public bool server = true;
    public InputField Input;
    public Text text;
    public string myPublicIp;
    LocalizationMgr localization;
    /// <summary>
    /// Static and shared by every instance; it is used for the UPnP mapping, the connection test
    /// and the client's target port.
    /// </summary>
    public static int port = 4325;
    /// <summary>
    /// True only while Initialize has succeeded and StopBroadcast has not yet been called.
    /// </summary>
    bool Started = false;
    public bool IntranetMode = true;
    MyNetworkManager net;
    /// <summary>
    /// When true, none of the handlers stop a running client.
    /// </summary>
    public bool ignoreDisconection;
    /// <summary>
    /// Set by the connect, disconnect and error handlers just before a possible disable, and
    /// cleared in OnEnable and OnDisable.
    /// </summary>
    bool autoswitchoff;
    private void Awake()
    {
        // localization is used without a null check everywhere else, so a LocalizationMgr must
        // exist in the scene.
        localization = FindObjectOfType<LocalizationMgr>();
        if (Input != null)
            Input.text = localization.GetLocalizatedKey("Searching");

        net = FindObjectOfType<MyNetworkManager>();
        // Host and client subscribe to different manager events here; OnDestroy removes both sets
        // whichever branch ran.
        if (net && server)
        {
            RefreshIp();
            net.EvtOnStartHost += Net_EvtOnStartHost;
            UPnP.NAT.OnInitialized += NAT_OnInitialized;
            UPnP.NAT.OnFailed += NAT_OnFailed;
            UPnP.NAT.Discover(this);
        }
        else if (net && !server)
        {
            net.EvtOnClientConnect += Net_EvtOnClientConnect;
            net.EvtOnClientDisconnect += Net_EvtOnClientDisconnect;
            net.EvtOnClientError += Net_EvtOnClientError;
        }
    }

    private void NAT_OnFailed()
    {
        Debug.Log("OnFailed");
        // The WAN line shows a localized "not accessible" text in place of an address. Both NAT
        // handlers are removed so that this result stays final.
        myPublicIp = localization.GetLocalizatedKey("NotAccesible");
        RefreshIp();
        UPnP.NAT.OnInitialized -= NAT_OnInitialized;
        UPnP.NAT.OnFailed -= NAT_OnFailed;
    }

    /// <summary>
    /// The WAN address is shown only if UPnP returns it. The port is forwarded to the local address
    /// only when no UDP mapping for it exists yet. The test then runs with whatever myPublicIp
    /// holds, and the handlers are removed so this runs at most once.
    /// </summary>
    private void NAT_OnInitialized()
    {
        string publicIp = string.Empty;
        if (UPnP.NAT.GetExternalIP(out publicIp))
        {
            myPublicIp = publicIp;
            RefreshIp();
        }
        UPnP.NAT.SpecificMapEntryResponse response = new UPnP.NAT.SpecificMapEntryResponse();
        if (!UPnP.NAT.GetSpecificMapEntry(port, ProtocolType.Udp, out response))
        {
            bool success = UPnP.NAT.ForwardPort(Network.player.ipAddress, port, ProtocolType.Udp, "Paradox Soccer");
            if (success)
                Debug.Log("Added Forward Port:" + port);
        }
        StartCoroutine(this.TestPublicIp(myPublicIp, port));
        Debug.Log("Initialized Correctly");
        UPnP.NAT.OnInitialized -= NAT_OnInitialized;
        UPnP.NAT.OnFailed -= NAT_OnFailed;
    }



    private void Net_EvtOnStartClient(MyNetworkManager mgr)
    {
        if (!server)
        {
        }
    }

    /// <summary>
    /// After a disconnect on the local network, broadcasting is reset and listening starts again,
    /// directly when the component is enabled, otherwise through OnEnable.
    /// </summary>
    private void Net_EvtOnClientDisconnect(MyNetworkManager mgr)
    {
        RedLight.SetActive(true);
        // Stops the disable that follows from also stopping the client and resetting the text;
        // OnEnable clears it again when the component is re-enabled.
        autoswitchoff = true;
        if (Input != null)
            Input.text = IntranetMode ? localization.GetLocalizatedKey("Searching") : string.Empty;
        if (net.isNetworkActive && !ignoreDisconection)
        {
            net.StopClient();
        }
        if (IntranetMode)
        {

            // Any running discovery is stopped first so Initialize starts from a clean state and
            // Started matches the new session.
            if (Started)
            {
                StopBroadcast();
                Started = false;
            }
            // When the component is disabled, OnDisable has already cleared Started, so enabling
            // it lets OnEnable restart listening.
            if (this.enabled)
            {
                Started = Initialize();
                StartAsClient();
            }
            else
                this.enabled = true;
        }
    }

    private void Net_EvtOnClientConnect(MyNetworkManager mgr)
    {
        if (!server)
        {
            RedLight.SetActive(false);
            autoswitchoff = true;
            // Disabling runs OnDisable, which stops listening; autoswitchoff keeps that from
            // stopping the new connection or overwriting the address shown.
            this.enabled = false;
        }
    }

    private void Net_EvtOnClientError(MyNetworkManager mgr)
    {
        // Shows the disconnected state and clears the address. autoswitchoff is set so that a
        // later disable leaves the client and the text alone.
        RedLight.SetActive(true);
        autoswitchoff = true;
        Input.text = string.Empty;
        if (net.isNetworkActive && !ignoreDisconection)
        {
            net.StopClient();
        }
    }

    private void Net_EvtOnServerDisconnect(MyNetworkManager mgr)
    {
        // Broadcasting stops only when this instance is a host that has started it; Started itself
        // is left unchanged.
        if (Started && server)
        {
            StopBroadcast();
        }
    }

    private void Net_EvtOnStartHost(MyNetworkManager mgr)
    {
        // The guard keeps a second host start from initializing broadcasting again.
        if (!Started)
        {
            Started = Initialize();
            StartAsServer();
        }
    }

    IEnumerator CheckPublicIP()
    {


        WWW www = new WWW("http://checkip.dyndns.org");
        yield return www;
        string ip = string.Empty;
        if (string.IsNullOrEmpty(www.error))
        {
            ip = www.text;
            ip = ip.Substring(ip.IndexOf(":") + 1);
            ip = ip.Substring(0, ip.IndexOf("<"));
            Debug.Log("MyIp:" + ip);
            this.myPublicIp = ip;
        }
        if (text != null)
            this.text.text = localization.GetLocalizatedKey("Lan") + "->" + Network.player.ipAddress + "::" + port + "\n" + localization.GetLocalizatedKey("Wan") + "->" + myPublicIp + "::" + port;

        if (!string.IsNullOrEmpty(myPublicIp))
            yield return StartCoroutine(this.TestPublicIp(myPublicIp, port));
    }

    private void RefreshIp()
    {
        // Before a NAT callback arrives, the WAN part shows the inspector value of myPublicIp or
        // nothing.
        if (text != null)
            this.text.text = localization.GetLocalizatedKey("Lan") + "->" + Network.player.ipAddress + "\n" + localization.GetLocalizatedKey("Wan") + "->" + myPublicIp;
    }

    /// <summary>
    /// Polls the engine's connection tester against the given address and port once per frame until
    /// it reaches a final status. Results are only logged; no field is changed.
    /// </summary>
    IEnumerator TestPublicIp(string ip, int port)
    {
        string testMessage = "Testing network connection capabilities.";
        string testStatus = "Test in progress";
        string conclusion = string.Empty;
        bool doneTesting = false;
        bool probingPublicIP = false;
        int serverPort = port;
        bool useNat = false;
        float waitTime = 0;
        ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;
        // Sets the address and port the connection tester targets before the first poll.
        Network.connectionTesterIP = ip;
        Network.connectionTesterPort = port;
        doneTesting = false;
        while (!doneTesting)
        {
            // Poll the connection test and log the results
            connectionTestResult = Network.TestConnection();
            switch ((int)connectionTestResult)
            {
                case (int)ConnectionTesterStatus.Error:
                    testStatus = "Problem determining NAT capabilities";
                    doneTesting = true;
                    break;

                // Undetermined, PublicIPNoServerStarted and unknown statuses leave doneTesting
                // false, so polling goes on in the next frame.
                case (int)ConnectionTesterStatus.Undetermined:
                    testStatus = "Undetermined NAT capabilities";
                    doneTesting = false;
                    break;

                case (int)ConnectionTesterStatus.PublicIPIsConnectable:
                    testStatus = "Directly connectable public IP address.";
                    useNat = false;
                    doneTesting = true;
                    break;

                // This case is a bit special as we now need to check if we can
                // circumvent the blocking by using NAT punchthrough
                case (int)ConnectionTesterStatus.PublicIPPortBlocked:
                    testStatus = "Non-connectable public IP address (port " + serverPort +
                        " blocked), running a server is impossible.";
                    useNat = false;
                    // If no NAT punchthrough test has been performed on this public ip, force a test
                    if (!probingPublicIP)
                    {
                        connectionTestResult = Network.TestConnectionNAT();
                        probingPublicIP = true;
                        testMessage = "Testing if blocked public IP can be circumvented";
                        waitTime = Time.time + 10;
                    }
                    // NAT punchthrough test was performed but we still get blocked
                    else if (Time.time > waitTime)
                    {
                        probingPublicIP = false;        // reset
                        useNat = true;
                        doneTesting = true;
                    }
                    break;

                case (int)ConnectionTesterStatus.PublicIPNoServerStarted:
                    testStatus = "Public IP address but server not initialized, " +
                        "it must be started to check server accessibility. Restart " +
                        "connection test when ready.";
                    break;

                case (int)ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
                    testStatus = "Limited NAT punchthrough capabilities. Cannot " +
                        "connect to all types of NAT servers. Running a server " +
                        "is ill advised as not everyone can connect.";
                    useNat = true;
                    doneTesting = true;
                    break;

                case (int)ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
                    testStatus = "Limited NAT punchthrough capabilities. Cannot " +
                        "connect to all types of NAT servers. Running a server " +
                        "is ill advised as not everyone can connect.";
                    useNat = true;
                    doneTesting = true;
                    break;

                case (int)ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
                case (int)ConnectionTesterStatus.NATpunchthroughFullCone:
                    testStatus = "NAT punchthrough capable. Can connect to all " +
                        "servers and receive connections from all clients. Enabling " +
                        "NAT punchthrough functionality.";
                    useNat = true;
                    doneTesting = true;
                    break;

                default:
                    testStatus = "Error in test routine, got " + connectionTestResult;
                    break;
            }
            Debug.Log("\n" + testStatus);


            if (doneTesting)
            {
                if (useNat)
                    conclusion = "When starting a server the NAT punchthrough feature should be enabled (useNat parameter)";
                else
                    conclusion = "NAT punchthrough not needed";

                testMessage = "Done testing";
                Debug.Log(testMessage);
                Debug.Log(testStatus);
                Debug.Log(conclusion);
            }

            // Yielding null spreads the polling over frames, so the main thread is never blocked.
            yield return null;
        }
    }

    private void OnDestroy()
    {
        // UPnP handlers are removed again in case neither NAT callback ever ran.
        UPnP.NAT.OnInitialized -= NAT_OnInitialized;
        UPnP.NAT.OnFailed -= NAT_OnFailed;
        if (net && net.isNetworkActive && !ignoreDisconection)
        {
            net.StopClient();
        }
        // Removes the handlers of both Awake branches and of OnEnable; removing one that was never
        // added has no effect.
        if (net)
        {
            net.EvtOnStartHost -= Net_EvtOnStartHost;
            net.EvtOnClientDisconnect -= Net_EvtOnClientDisconnect;
            net.EvtOnClientConnect -= Net_EvtOnClientConnect;
            net.EvtOnClientError -= Net_EvtOnClientError;
            net.EvtOnServerDisconnect -= Net_EvtOnServerDisconnect;
            net.EvtOnStartClient -= Net_EvtOnStartClient;
        }
        if (Started)
        {
            StopBroadcast();
        }
    }

    private void OnEnable()
    {
        // Clears any flag left by an earlier network event so a disable from outside is handled in
        // full.
        autoswitchoff = false;
        if (!server)
        {
            RedLight.SetActive(true);
            // The field is made interactable only while its text is written, so it stays read-only
            // afterwards.
            Input.interactable = true;
            Input.text = localization.GetLocalizatedKey("Searching");
            Input.interactable = false;
            // Any running client is stopped so discovery begins without an active connection.
            if (net && net.isNetworkActive && !ignoreDisconection)
            {
                net.StopClient();
            }
            if (!Started)
            {
                Started = Initialize();
                StartAsClient();
            }
            // These are added on every enable and removed in OnDisable, so repeated enable cycles
            // never stack duplicate handlers.
            if (net)
            {
                net.EvtOnServerDisconnect += Net_EvtOnServerDisconnect;
                net.EvtOnStartClient += Net_EvtOnStartClient;
            }
        }
    }

    private void OnDisable()
    {
        // Stopping discovery happens only when it was started. The client and text are reset only
        // for a disable that no network event triggered.
        if (Started)
        {
            StopBroadcast();
            Started = false;
            if (!autoswitchoff)
            {
                if (net && net.isNetworkActive && !ignoreDisconection)
                {
                    net.StopClient();
                }
                if (Input != null)
                {
                    Input.interactable = true;
                    Input.text = localization.GetLocalizatedKey("Searching");
                    Input.interactable = false;
                }
            }
        }
        // Cleared on every disable so the flag never carries over to the next one.
        autoswitchoff = false;
        if (net)
        {
            net.EvtOnServerDisconnect -= Net_EvtOnServerDisconnect;
            net.EvtOnStartClient -= Net_EvtOnStartClient;
        }
    }

    /// <summary>
    /// Only clients react to broadcasts: the sender's address becomes the manager's target, and a
    /// client starts if none is active yet, so repeated broadcasts do not restart it.
    /// </summary>
    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        if (!server)
        {
            var net = FindObjectOfType<MyNetworkManager>();
            net.networkAddress = fromAddress;
            Input.interactable = true;
            // The shown port is read before networkPort is set to the shared port just below.
            Input.text = fromAddress + ":" + net.networkPort;
            Input.interactable = false;
            net.networkPort = port;
            if (!net.isNetworkActive)
            {
                net.StartClient();
            }
            // A sender address that contains this machine's own address is shown as "Localhost".
            if (fromAddress.Contains(Network.player.ipAddress))
            {
                Input.text = "Localhost";
            }
            else
            {
            }
        }
    }
}
