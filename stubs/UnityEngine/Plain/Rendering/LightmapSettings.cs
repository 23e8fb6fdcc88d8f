// Stand-in of the Unity engine: LightmapSettings (plain: keeps the lightmaps set; none at first).
namespace UnityEngine
{
    public static class LightmapSettings
    {
        private static LightmapData[] maps = new LightmapData[0];

        static LightmapSettings()
        {
            StandInLoop.Resetting += () => maps = new LightmapData[0];
        }

        public static LightmapData[] lightmaps
        {
            get { return maps; }
            set { maps = value ?? new LightmapData[0]; }
        }
    }
}
