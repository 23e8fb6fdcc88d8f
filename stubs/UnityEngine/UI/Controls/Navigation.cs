// Stand-in of the Unity engine: Navigation (how a Selectable is reached by keys or pad; plain values).
namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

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
