// Stand-in of the Unity engine: StaticBatchingUtility (plain: nothing is drawn, so there is nothing to batch).
namespace UnityEngine
{
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }

        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }
}
