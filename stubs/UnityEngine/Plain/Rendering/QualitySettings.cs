// Stand-in of the Unity engine: QualitySettings (plain: keeps the quality level and vertical sync set).
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int level;

        static QualitySettings()
        {
            StandInLoop.Resetting += () =>
            {
                level = 0;
                vSyncCount = 1;
            };
        }

        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }

        // Reads back the level that SetQualityLevel set.
        public static int GetQualityLevel()
        {
            return level;
        }
    }
}
