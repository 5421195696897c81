// Stand-in for the Unity engine's global services (UnityEngine.dll of Unity 4): Time, Input, Screen,
// Application, Debug and LayerMask. Time advances with the frames EngineHost steps; the mouse, the
// screen size, the loaded level and the network reachability are what the host sets.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        static double s_realtime;

        public static float deltaTime { get; private set; }
        public static float time { get { return (float)s_time; } }
        public static float realtimeSinceStartup { get { return (float)s_realtime; } }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            s_time += dt;
            // realtimeSinceStartup grows only by the stepped frame times, and Reset leaves it as
            // it is, while Unity reads the real clock.
            s_realtime += dt;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            s_time = 0;
        }
    }

    public static class Input
    {
        static Vector3 s_hostPosition;
        static bool s_hostHeld;
        static bool s_held, s_down, s_up;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 is modelled here, so buttons 1 and 2 always give false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }

        internal static void SetMouse(Vector3 position, bool held)
        {
            s_hostPosition = position;
            s_hostHeld = held;
        }

        internal static void BeginFrame()
        {
            s_down = s_hostHeld && !s_held;
            s_up = !s_hostHeld && s_held;
            s_held = s_hostHeld;
            mousePosition = s_hostPosition;
        }

        internal static void Reset()
        {
            s_hostHeld = s_held = s_down = s_up = false;
            s_hostPosition = mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        /// <summary>
        /// The new size applies at once and fullscreen is ignored here, while Unity switches only
        /// once the current frame has ended.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_logCallback;

        /// <summary>Set by the host, as a scene load would.</summary>
        public static int loadedLevel { get; set; }

        /// <summary>Set by the host, as the device's network would.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : string.Format("[{0}] {1}", type, message));
            if (s_logCallback != null)
            {
                s_logCallback(message, string.Empty, type);
            }
        }

        internal static void Reset()
        {
            loadedLevel = 0;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            s_logCallback = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(string.Format("{0}", message), LogType.Log); }
        public static void LogWarning(object message) { Application.Log(string.Format("{0}", message), LogType.Warning); }
        public static void LogError(object message) { Application.Log(string.Format("{0}", message), LogType.Error); }
        public static void LogException(Exception exception) { Application.Log(exception.ToString(), LogType.Exception); }
    }

    public struct LayerMask
    {
        static readonly string[] s_builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>The engine's built-in layers; -1 for a name it does not know.</summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_builtin, layerName); }
    }
}
