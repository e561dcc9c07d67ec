// Stand-in for Unity's device and application state (Screen, Input, Application): plain values the host and tests set.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public static string persistentDataPath = System.IO.Path.GetTempPath();
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public class Gyroscope
    {
        public bool enabled;
        public Quaternion attitude = new Quaternion(0, 0, 0, 1);
        public Vector3 userAcceleration;
        public Vector3 rotationRateUnbiased;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Gyroscope gyro { get; private set; } = new Gyroscope();

        public static Vector3 acceleration;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>Stand-in only: the key counts as pressed down until the end of the next frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);

        internal static void EndFrame() => down.Clear();

        internal static void Reset()
        {
            down.Clear();
            gyro = new Gyroscope();
            acceleration = new Vector3(0, -1, 0);
        }
    }
}
