// Stand-in for UnityEngine.Debug, Application, LogType, Time, Random and Screen.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// Receives every Debug line; the stand-in prints nothing itself.
        public static event LogCallback logMessageReceived;

        internal static void Emit(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        private static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Application.Emit(Text(message), "", LogType.Log);
        public static void LogWarning(object message) => Application.Emit(Text(message), "", LogType.Warning);
        public static void LogError(object message) => Application.Emit(Text(message), "", LogType.Error);
        /// <summary>
        /// The context is ignored here; Unity links the console entry to that object.
        /// </summary>
        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception exception)
        {
            Application.Emit($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition) Application.Emit("Assertion failed", "", LogType.Assert);
        }
    }

    /// Fixed step of 1/60 s per frame.
    public static class Time
    {
        public static float deltaTime => EngineLoop.DeltaTime;
        public static double timeAsDouble => EngineLoop.time;
        public static int frameCount => EngineLoop.frameCount;
    }

    /// One global seeded generator, so InitState makes every draw repeatable.
    public static class Random
    {
        /// <summary>
        /// Starts from seed 0, so runs repeat; Unity seeds its generator differently at each
        /// launch.
        /// </summary>
        private static System.Random rng = new System.Random(0);

        public static void InitState(int seed) => rng = new System.Random(seed);

        /// Max exclusive; min == max gives min without a draw.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive + (int)(rng.NextDouble() * (maxExclusive - minInclusive));
        }

        /// In [0, 1].
        public static float value => (float)rng.NextDouble();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed numbers here; Unity reports the current screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}
