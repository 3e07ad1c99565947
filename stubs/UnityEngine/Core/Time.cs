// Stand-in for Unity's API: Time, Debug and Application, backed by the Engine's frame loop.
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float scale = 1f;

        public static float timeScale { get => scale; set => scale = Mathf.Clamp(value, 0f, 100f); }

        /// <summary>Scaled seconds since start; inside FixedUpdate the fixed-step time, as in Unity.</summary>
        public static float time => (float)(Engine.inFixedUpdate ? Engine.fixedTime : Engine.time);

        public static float deltaTime => Engine.inFixedUpdate ? fixedDeltaTime : (float)Engine.FrameSeconds * scale;

        public static float unscaledDeltaTime => (float)Engine.FrameSeconds;

        public static float fixedDeltaTime => (float)Engine.FrameSeconds;

        public static int frameCount => (int)Engine.frameCount;
    }

    public static class Debug
    {
        /// <summary>Where log lines go: the Player's output (standard output unless a test redirects it).</summary>
        internal static TextWriter output = System.Console.Out;

        internal static void Write(string line) => output.WriteLine(line);

        public static void Log(object message) => Write(message?.ToString() ?? "Null");

        public static void Log(object message, Object context) => Log(message);

        public static void LogError(object message) => Write("Error: " + (message?.ToString() ?? "Null"));

        public static void LogError(object message, Object context) => LogError(message);
    }

    public static class Application
    {
        internal static bool quitRequested;

        public static void Quit() => quitRequested = true;
    }
}
