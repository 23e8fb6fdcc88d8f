// Stand-in of the Unity engine: GUI, the immediate-mode GUI (plain: OnGUI is never called; nothing is drawn or clicked).
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void Label(Rect position, string text)
        {
        }

        public static string TextField(Rect position, string text)
        {
            return text;
        }
    }
}
