// A plain stand-in for the Unity engine: time, logging, the application and the attributes the game's
// scripts use, written from their calls. It is not Unity's code.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static double now, fixedNow;
        static float frameDelta, fixedDelta;
        static bool inFixedStep;

        public static float timeScale = 1f;

        /// <summary>
        /// Game time in seconds: it follows timeScale, and inside FixedUpdate it is the fixed step's time.
        /// </summary>
        public static float time { get { return (float)timeAsDouble; } }
        public static double timeAsDouble { get { return inFixedStep ? fixedNow : now; } }
        public static float deltaTime { get { return inFixedStep ? fixedDelta : frameDelta; } }

        internal static void Reset()
        {
            now = 0;
            frameDelta = 0;
            timeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            frameDelta = dt * timeScale;
            now += frameDelta;
        }

        internal static void BeginFixed(double at, float step)
        {
            fixedNow = at;
            fixedDelta = step;
            inFixedStep = true;
        }

        internal static void EndFixed() { inFixedStep = false; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception exception) { Console.WriteLine(exception); }
        public static void DrawRay(Vector3 start, Vector3 direction) { }
    }

    /// <summary>
    /// Draws nothing: there is no editor view.
    /// </summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Application
    {
        /// <summary>
        /// The Assets folder under the working folder, unless the example or a test points it elsewhere.
        /// </summary>
        public static string dataPath = Path.Combine(Environment.CurrentDirectory, "Assets");

        /// <summary>
        /// The stand-in's own: set by Quit, and it ends the example's loop.
        /// </summary>
        public static bool hasQuit;

        public static void Quit() { hasQuit = true; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }
}
