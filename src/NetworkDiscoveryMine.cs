using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// LAN discovery over UDP. As server it sends broadcastData every broadcastInterval milliseconds
/// to broadcastPort; as client it listens on broadcastPort and hands each packet of the same key
/// and version to OnReceivedBroadcast, on the main thread, in Update.
/// Packets go only to the address of the UNITY_BROADCAST_ADDRESS setting, the LAN broadcast address
/// when it is not set; a client listens on the loopback interface when that address is a loopback one.
/// </summary>
public class NetworkDiscoveryMine : MonoBehaviour
{
    const int MaxBroadcastMsgSize = 1024;

    public int broadcastPort = 47777;
    public int broadcastKey = 2222;
    public int broadcastVersion = 1;
    public int broadcastInterval = 1000;
    public string broadcastData = "HELLO";

    UdpClient socket;
    byte[] payload;
    float nextBroadcastTime;

    public bool running { get; private set; }
    public bool isServer { get; private set; }
    public bool isClient { get; private set; }

    /// <summary>
    /// Builds the packet from the key, the version and broadcastData. Fails when the data is too
    /// long.
    /// </summary>
    public bool Initialize()
    {
        byte[] bytes = Encoding.UTF8.GetBytes(broadcastKey + ":" + broadcastVersion + ":" + broadcastData);
        if (bytes.Length >= MaxBroadcastMsgSize)
        {
            Debug.LogError("NetworkDiscovery Initialize - data too large. max is " + MaxBroadcastMsgSize);
            return false;
        }
        payload = bytes;
        return true;
    }

    public bool StartAsServer()
    {
        if (!CanStart("StartAsServer"))
            return false;

        IPAddress address = BroadcastAddress();
        if (address == null)
            return false;

        try
        {
            socket = new UdpClient(new IPEndPoint(IPAddress.IsLoopback(address) ? IPAddress.Loopback : IPAddress.Any, 0));
            socket.EnableBroadcast = true;
        }
        catch (SocketException e)
        {
            Debug.LogError("NetworkDiscovery StartAsServer - " + e.Message);
            CloseSocket();
            return false;
        }

        running = true;
        isServer = true;
        // The first packet goes out on the next Update.
        nextBroadcastTime = Time.unscaledTime;
        return true;
    }

    public bool StartAsClient()
    {
        if (!CanStart("StartAsClient"))
            return false;

        IPAddress address = BroadcastAddress();
        if (address == null)
            return false;

        try
        {
            socket = new UdpClient(AddressFamily.InterNetwork);
            // Several listeners on one machine share the port.
            socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Client.Bind(new IPEndPoint(IPAddress.IsLoopback(address) ? IPAddress.Loopback : IPAddress.Any, broadcastPort));
        }
        catch (SocketException e)
        {
            Debug.LogError("NetworkDiscovery StartAsClient - could not listen on port " + broadcastPort + ": " + e.Message);
            CloseSocket();
            return false;
        }

        running = true;
        isClient = true;
        return true;
    }

    public void StopBroadcast()
    {
        if (!running)
        {
            return;
        }
        CloseSocket();
        running = false;
        isServer = false;
        isClient = false;
    }

    public virtual void OnReceivedBroadcast(string fromAddress, string data)
    {
    }

    protected virtual void Update()
    {
        if (!running)
            return;

        if (isServer && Time.unscaledTime >= nextBroadcastTime)
        {
            nextBroadcastTime = Time.unscaledTime + broadcastInterval / 1000f;
            SendBroadcast();
        }

        if (isClient)
        {
            ReceiveBroadcasts();
        }
    }

    bool CanStart(string what)
    {
        if (payload == null)
        {
            Debug.LogError("NetworkDiscovery " + what + " - not initialized");
            return false;
        }
        if (running)
        {
            Debug.LogError("NetworkDiscovery " + what + " - already started");
            return false;
        }
        return true;
    }

    void SendBroadcast()
    {
        // The setting is read for every packet.
        IPAddress address = BroadcastAddress();
        if (address == null || socket == null)
            return;

        try
        {
            socket.Send(payload, payload.Length, new IPEndPoint(address, broadcastPort));
        }
        catch (SocketException e)
        {
            Debug.Log("NetworkDiscovery broadcast failed: " + e.Message);
        }
    }

    void ReceiveBroadcasts()
    {
        try
        {
            // The handler may stop the discovery, which closes the socket.
            while (socket != null && socket.Available > 0)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] packet = socket.Receive(ref from);
                string data = ReadPayload(packet);
                if (data != null)
                {
                    OnReceivedBroadcast(from.Address.ToString(), data);
                }
            }
        }
        catch (SocketException e)
        {
            Debug.Log("NetworkDiscovery receive failed: " + e.Message);
        }
    }

    // The data of a packet of this key and version, or null.
    string ReadPayload(byte[] packet)
    {
        string text = Encoding.UTF8.GetString(packet);
        string header = broadcastKey + ":" + broadcastVersion + ":";
        if (!text.StartsWith(header, StringComparison.Ordinal))
            return null;
        return text.Substring(header.Length);
    }

    /// <summary>
    /// The UNITY_BROADCAST_ADDRESS setting, the LAN broadcast address when it is not set; null when
    /// it is not an IPv4 address.
    /// </summary>
    static IPAddress BroadcastAddress()
    {
        string setting = Environment.GetEnvironmentVariable("UNITY_BROADCAST_ADDRESS");
        if (string.IsNullOrEmpty(setting))
            return IPAddress.Broadcast;

        IPAddress address;
        if (!IPAddress.TryParse(setting.Trim(), out address) || address.AddressFamily != AddressFamily.InterNetwork)
        {
            Debug.LogError("UNITY_BROADCAST_ADDRESS is not an IPv4 address: " + setting);
            return null;
        }
        return address;
    }

    void CloseSocket()
    {
        if (socket != null)
        {
            socket.Close();
            socket = null;
        }
    }
}
