// Stand-in of the Unity engine: AudioListener (plain: hears nothing).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
