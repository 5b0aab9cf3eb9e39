// Stand-in for the Unity engine: UnityEngine.Screen, ScreenOrientation, DeviceOrientation (size set by the host).
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public static class Screen
    {
        internal static int _width = 1080, _height = 1920;
        static ScreenOrientation _orientation = ScreenOrientation.Portrait;

        public static int width { get { return _width; } }
        public static int height { get { return _height; } }

        // The orientation the game asked for; AutoRotation reads back as the shape of the screen.
        public static ScreenOrientation orientation
        {
            get
            {
                if (_orientation == ScreenOrientation.AutoRotation || _orientation == ScreenOrientation.Unknown)
                    return _width > _height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
                return _orientation;
            }
            set { _orientation = value; }
        }

        internal static void Reset() { _width = 1080; _height = 1920; _orientation = ScreenOrientation.Portrait; }
    }

}
