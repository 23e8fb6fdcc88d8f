// Stand-in of the Unity engine: Navigation (how a Selectable is reached by keys or pad; plain values).
namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Automatic = 3
        }

        public Mode mode { get; set; }

        // What a new Selectable starts with.
        public static Navigation defaultNavigation
        {
            get
            {
                var nav = new Navigation();
                nav.mode = Mode.Automatic;
                return nav;
            }
        }
    }
}
