// Stand-in for Unity's Screen and QualitySettings; the host sets the monitor through currentResolution.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        private static Resolution monitor = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        /// <summary>The monitor. Setting it (stand-in only) also puts the player full screen at that size.</summary>
        public static Resolution currentResolution
        {
            get => monitor;
            set
            {
                monitor = value;
                SetResolution(value.width, value.height, true);
            }
        }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
