// Stand-in of the Unity engine: KeyCode (the keys the scripts name, with Unity's numbers).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        KeypadMinus = 269,
        KeypadPlus = 270,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290
    }
}
