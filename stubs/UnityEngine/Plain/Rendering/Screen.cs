// Stand-in of the Unity engine: Screen (plain: a 1280x720 screen unless SetResolution changes it; nothing is shown).
namespace UnityEngine
{
    public static class Screen
    {
        private static int screenWidth = 1280;
        private static int screenHeight = 720;

        static Screen()
        {
            StandInLoop.Resetting += () =>
            {
                screenWidth = 1280;
                screenHeight = 720;
                sleepTimeout = 0;
            };
        }

        public static int width { get { return screenWidth; } }

        public static int height { get { return screenHeight; } }

        public static int sleepTimeout { get; set; }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = screenWidth, height = screenHeight }; }
        }

        public static Resolution[] resolutions
        {
            // A fixed single entry; Unity lists the display's supported resolutions.
            get { return new[] { new Resolution { width = 1280, height = 720 } }; }
        }

        /// <summary>
        /// fullscreen is ignored, and non-positive sizes are skipped.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0 && height > 0)
            {
                screenWidth = width;
                screenHeight = height;
            }
        }
    }
}
