// Stand-in of the Unity engine: RenderSettings (plain: keeps the scene's fog, ambient and skybox settings).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class RenderSettings
    {
        static RenderSettings()
        {
            Defaults();
            // These defaults come back whenever StandInLoop.Resetting fires.
            StandInLoop.Resetting += Defaults;
        }

        public static bool fog { get; set; }

        public static Color fogColor { get; set; }

        public static FogMode fogMode { get; set; }

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; }

        public static AmbientMode ambientMode { get; set; }

        public static Color ambientGroundColor { get; set; }

        public static Material skybox { get; set; }

        private static void Defaults()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogMode = FogMode.ExponentialSquared;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientMode = AmbientMode.Skybox;
            ambientGroundColor = new Color();
            skybox = null;
        }
    }
}
