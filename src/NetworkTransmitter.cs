using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Sends a byte array from the host to its guests in fragments, one fragment a frame, and runs the
/// host's file handshake: it asks the guests for their platform and whether they have a bundle
/// file, then sends the file to a guest that lacks it. The guest saves the file under
/// persistentDataPath with the host's version and tells the host it has it.
/// The host's own client is never asked and never receives: the guests are the other clients.
/// </summary>
public class NetworkTransmitter : NetworkBehaviour
{
    // Bytes in one fragment.
    public const int BufferSize = 1024;

    // Raised on the host.
    public event UnityAction<int, byte[]> OnDataComepletelySent;
    public event UnityAction<bool> OnAskPlatform;
    public event UnityAction<bool, string> OnAsk;
    public event UnityAction OnReceivedDataFromClient;

    // Raised on a guest.
    public event UnityAction<int, byte[]> OnDataFragmentReceived;
    public event UnityAction<int, byte[]> OnDataCompletelyReceived;

    // Transmissions the host is still sending.
    private List<int> serverTransmissionIds = new List<int>();
    // Transmissions a guest is still receiving.
    private Dictionary<int, TransmissionData> clientTransmissionData = new Dictionary<int, TransmissionData>();

    // On a guest: whether the host's file session is open, and the file it asked for last with its version.
    private bool receivingFiles;
    private string askedUrl;
    private float askedVersion;

    private class TransmissionData
    {
        public int curDataIndex;
        public byte[] data;

        public TransmissionData(byte[] data)
        {
            this.data = data;
        }
    }

    //SERVER

    public void SendBytesToClients(int transmissionId, byte[] data)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("SendBytesToClients called on client");
            return;
        }
        if (serverTransmissionIds.Contains(transmissionId))
        {
            Debug.Log("Transmission " + transmissionId + " is already being sent");
            return;
        }
        StartCoroutine(SendBytesToClientsRoutine(transmissionId, data));
    }

    IEnumerator SendBytesToClientsRoutine(int transmissionId, byte[] data)
    {
        serverTransmissionIds.Add(transmissionId);
        RpcPrepareToReceiveBytes(transmissionId, data.Length);
        yield return null;

        int bufferStart = 0;
        while (bufferStart < data.Length)
        {
            // A cancel removes the id, and the rest of the data is not sent.
            if (!serverTransmissionIds.Contains(transmissionId))
            {
                yield break;
            }
            int size = System.Math.Min(BufferSize, data.Length - bufferStart);
            byte[] fragment = new byte[size];
            System.Array.Copy(data, bufferStart, fragment, 0, size);
            RpcReceiveFragment(transmissionId, fragment);
            bufferStart += size;
            yield return null;
        }

        if (!serverTransmissionIds.Remove(transmissionId))
        {
            yield break;
        }
        if (OnDataComepletelySent != null)
        {
            OnDataComepletelySent(transmissionId, data);
        }
    }

    public void AskForPlatform(string platform)
    {
        RpcAskForPlatform(platform);
    }

    /// <summary>
    /// The answer comes back in OnAsk with the same url, which is relative to persistentDataPath.
    /// </summary>
    public void AskForFile(string url, float time)
    {
        RpcAskForFile(url, time);
    }

    /// <summary>
    /// The platforms differ: the host shows its alert and the guests theirs.
    /// </summary>
    public void ShowAlert()
    {
        if (Singletons.singletons != null && Singletons.singletons.incompatibleServer != null)
        {
            Singletons.singletons.incompatibleServer.ManualActivation();
        }
        RpcShowAlert();
    }

    /// <summary>
    /// true opens the file session on the guests: what they receive next is the file asked for.
    /// </summary>
    [Command]
    public void CmdMoreFiles(bool more)
    {
        RpcMoreFiles(more);
    }

    /// <summary>
    /// Every file is checked: the guests close the file session.
    /// </summary>
    [Command]
    public void CmdAbandone()
    {
        RpcAbandone();
    }

    /// <summary>
    /// Stops what the host is sending and makes the guests drop what they were receiving.
    /// </summary>
    [Command]
    public void CmdOnCancel()
    {
        serverTransmissionIds.Clear();
        RpcOnCancel();
    }

    [Command]
    public void CmdAnswerPlatform(bool samePlatform)
    {
        if (OnAskPlatform != null)
        {
            OnAskPlatform(samePlatform);
        }
    }

    [Command]
    public void CmdAnswerFile(bool hasFile, string url)
    {
        if (OnAsk != null)
        {
            OnAsk(hasFile, url);
        }
    }

    [Command]
    public void CmdFileReceived()
    {
        if (OnReceivedDataFromClient != null)
        {
            OnReceivedDataFromClient();
        }
    }

    //CLIENT

    [ClientRpc]
    public void RpcAskForPlatform(string platform)
    {
        if (NetworkServer.active)
            return;

        CmdAnswerPlatform(platform == Application.platform.ToString());
    }

    [ClientRpc]
    public void RpcAskForFile(string url, float time)
    {
        if (NetworkServer.active)
            return;

        askedUrl = url;
        askedVersion = time;
        // The guest has the file when it is there and its stored version is not older than the host's.
        string path = ResolveInPersistentData(url);
        bool hasFile = path != null && System.IO.File.Exists(path) && PlayerPrefs.GetFloat(url) >= time;
        CmdAnswerFile(hasFile, url);
    }

    [ClientRpc]
    public void RpcShowAlert()
    {
        if (NetworkServer.active)
            return;

        if (Singletons.singletons != null && Singletons.singletons.incompatibleClient != null)
        {
            Singletons.singletons.incompatibleClient.ManualActivation();
        }
    }

    [ClientRpc]
    public void RpcMoreFiles(bool more)
    {
        if (NetworkServer.active)
            return;

        receivingFiles = more;
    }

    [ClientRpc]
    public void RpcAbandone()
    {
        if (NetworkServer.active)
            return;

        receivingFiles = false;
        askedUrl = null;
    }

    [ClientRpc]
    public void RpcOnCancel()
    {
        if (NetworkServer.active)
            return;

        receivingFiles = false;
        askedUrl = null;
        clientTransmissionData.Clear();
    }

    [ClientRpc]
    public void RpcPrepareToReceiveBytes(int transmissionId, int expectedSize)
    {
        if (NetworkServer.active)
            return;

        // A transmission with the same id that was still open starts again.
        TransmissionData dataToReceive = new TransmissionData(new byte[expectedSize]);
        clientTransmissionData[transmissionId] = dataToReceive;
        if (expectedSize == 0)
        {
            FinishReceiving(transmissionId, dataToReceive);
        }
    }

    [ClientRpc]
    public void RpcReceiveFragment(int transmissionId, byte[] fragment)
    {
        if (NetworkServer.active)
            return;

        TransmissionData dataToReceive;
        // Not prepared, or dropped by a cancel.
        if (!clientTransmissionData.TryGetValue(transmissionId, out dataToReceive))
            return;

        int size = System.Math.Min(fragment.Length, dataToReceive.data.Length - dataToReceive.curDataIndex);
        System.Array.Copy(fragment, 0, dataToReceive.data, dataToReceive.curDataIndex, size);
        dataToReceive.curDataIndex += size;

        if (OnDataFragmentReceived != null)
        {
            OnDataFragmentReceived(transmissionId, fragment);
        }

        if (dataToReceive.curDataIndex >= dataToReceive.data.Length)
        {
            FinishReceiving(transmissionId, dataToReceive);
        }
    }

    void FinishReceiving(int transmissionId, TransmissionData dataToReceive)
    {
        clientTransmissionData.Remove(transmissionId);
        if (OnDataCompletelyReceived != null)
        {
            OnDataCompletelyReceived(transmissionId, dataToReceive.data);
        }
        SaveAskedFile(dataToReceive.data);
    }

    /// <summary>
    /// While the file session is open, the data received is the file asked for last: it is saved
    /// with the host's version, and the host is told.
    /// </summary>
    void SaveAskedFile(byte[] data)
    {
        if (!receivingFiles || string.IsNullOrEmpty(askedUrl))
            return;

        string path = ResolveInPersistentData(askedUrl);
        if (path == null)
        {
            Debug.Log("File refused, it is outside the data folder: " + askedUrl);
            return;
        }

        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        System.IO.File.WriteAllBytes(path, data);
        PlayerPrefs.SetFloat(askedUrl, askedVersion);
        askedUrl = null;

        CmdFileReceived();
    }

    /// <summary>
    /// The full path of a path relative to persistentDataPath, or null when it would leave that
    /// folder or cannot be resolved.
    /// </summary>
    static string ResolveInPersistentData(string relativePath)
    {
        try
        {
            string basePath = System.IO.Path.GetFullPath(Application.persistentDataPath)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string fullPath = System.IO.Path.GetFullPath(basePath + "/" + relativePath);
            if (fullPath.StartsWith(basePath + System.IO.Path.DirectorySeparatorChar, System.StringComparison.Ordinal))
            {
                return fullPath;
            }
        }
        catch (System.Exception)
        {
        }
        return null;
    }
}
