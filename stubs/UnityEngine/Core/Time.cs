// Stand-in for the Unity engine: UnityEngine.Time (a fixed step clock driven by Engine.Frame).
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _unscaledTime, _timeSinceLevelLoad;
        internal static float _deltaTime, _unscaledDeltaTime;
        internal static int _frameCount;
        static float _timeScale = 1f;

        public static float time { get { return (float)_time; } }
        public static float deltaTime { get { return _deltaTime; } }
        public static float unscaledTime { get { return (float)_unscaledTime; } }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        public static int frameCount { get { return _frameCount; } }
        public static float timeScale { get { return _timeScale; } set { _timeScale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            _time = _unscaledTime = _timeSinceLevelLoad = 0.0;
            _deltaTime = _unscaledDeltaTime = 0f;
            _frameCount = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance(float step)
        {
            _frameCount++;
            _unscaledDeltaTime = step;
            _unscaledTime += step;
            // Nothing caps deltaTime here, while Unity never lets Time.deltaTime exceed
            // Time.maximumDeltaTime.
            _deltaTime = step * _timeScale;
            _time += _deltaTime;
            _timeSinceLevelLoad += _deltaTime;
        }

        internal static void SceneLoaded() { _timeSinceLevelLoad = 0.0; }
    }
}
