// Stand-in of the Unity engine: Network (legacy networking; plain: the local player is 127.0.0.1, connection tests stay
// undetermined, nothing is sent anywhere).
namespace UnityEngine
{
    public static class Network
    {
        static Network()
        {
            StandInLoop.Resetting += () =>
            {
                connectionTesterIP = "127.0.0.1";
                connectionTesterPort = 0;
            };
        }

        public static NetworkPlayer player { get { return new NetworkPlayer(); } }

        public static string connectionTesterIP { get; set; } = "127.0.0.1";

        public static int connectionTesterPort { get; set; }

        public static ConnectionTesterStatus TestConnection()
        {
            return ConnectionTesterStatus.Undetermined;
        }

        public static ConnectionTesterStatus TestConnectionNAT()
        {
            return ConnectionTesterStatus.Undetermined;
        }
    }
}
