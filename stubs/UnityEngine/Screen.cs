// Stand-in for the Unity engine (UnityEngine): Screen (a fixed 1280x720 screen; orientation settings kept) and ScreenOrientation.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static float dpi
        {
            get { return 160f; }
        }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static bool autorotateToPortrait { get; set; } = true;

        public static bool autorotateToPortraitUpsideDown { get; set; } = true;

        public static bool autorotateToLandscapeLeft { get; set; } = true;

        public static bool autorotateToLandscapeRight { get; set; } = true;

        public static int sleepTimeout { get; set; }
    }
}
