// Stand-in of the UPnP port-mapping plug-in: UPnP.NAT (plain: no router is ever searched for —
// Discover raises OnFailed at once; the external address, map entries and forwarding all fail).
using System;
using System.Net.Sockets;
using UnityEngine;

namespace UPnP
{
    public static class NAT
    {
        public class SpecificMapEntryResponse
        {
        }

        public static event Action OnInitialized;
        public static event Action OnFailed;

        public static void Discover(MonoBehaviour behaviour)
        {
            Action failed = OnFailed;
            if (failed != null) failed();
        }

        public static bool GetExternalIP(out string ip)
        {
            ip = string.Empty;
            return false;
        }

        public static bool GetSpecificMapEntry(int port, ProtocolType protocol, out SpecificMapEntryResponse response)
        {
            response = null;
            return false;
        }

        public static bool ForwardPort(string internalIP, int port, ProtocolType protocol, string description)
        {
            return false;
        }
    }
}
