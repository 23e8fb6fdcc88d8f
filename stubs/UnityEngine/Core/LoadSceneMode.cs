// Stand-in of the Unity engine: LoadSceneMode (Single unloads the loaded scenes, Additive adds one).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
