// Stand-in for the Unity engine's static services (Time, AudioListener, Application, Debug, RuntimePlatform): what the scripts call, on this machine.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        WindowsWebPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        WP8Player,
    }

    public static class Time
    {
        private static readonly Stopwatch sinceStartup = Stopwatch.StartNew();

        public static float realtimeSinceStartup { get { return (float)sinceStartup.Elapsed.TotalSeconds; } }

        public static float timeScale = 1;
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public static class Application
    {
        /// <summary>
        /// The platform this runs on; the host's part may set another.
        /// </summary>
        public static RuntimePlatform platform = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static string loadedLevelName { get; private set; }

        /// <summary>
        /// Records the level and destroys the objects that DontDestroyOnLoad did not keep.
        /// </summary>
        public static void LoadLevel(string name)
        {
            loadedLevelName = name;
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                if (!gameObject.keptOnLoad)
                    Object.Destroy(gameObject);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// There is no renderer: the segment is written as a line.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "DrawLine {0} {1} {2} {3}", start, end, color, duration));
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
