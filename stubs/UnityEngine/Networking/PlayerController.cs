// Stand-in of the Unity engine: UnityEngine.Networking.PlayerController (plain: a player object of a connection and
// its id; an empty one has id -1).
namespace UnityEngine.Networking
{
    public class PlayerController
    {
        public short playerControllerId = -1;
        public GameObject gameObject;

        public PlayerController()
        {
        }

        internal PlayerController(GameObject go, short playerControllerId)
        {
            gameObject = go;
            this.playerControllerId = playerControllerId;
        }

        internal bool IsValid { get { return playerControllerId != -1; } }

        public override string ToString()
        {
            return "ID=" + playerControllerId + " GameObject=" + (gameObject != null ? gameObject.name : "null");
        }
    }
}
