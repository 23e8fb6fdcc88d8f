// Stand-in of the Unity engine: PointerEventData (plain: keeps the position and button set; no raycast camera exists).
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        // A new event data is a left-button event; the UI controls react to the left button only.
        public InputButton button { get; set; } = InputButton.Left;

        // Nothing is rendered, so no camera took the press.
        public Camera pressEventCamera { get { return null; } }
    }
}
