// Stand-in for FMOD for Unity (FMODUnity.RuntimeManager, FMOD.Studio.EventInstance): nothing is played; each call logs a `Sound: …` line.
using System;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT }

    /// A handle to one event instance.
    public struct EventInstance
    {
        private readonly string path;
        private readonly int id;

        internal EventInstance(string path, int id) { this.path = path; this.id = id; }

        public RESULT start() => Log("start");
        public RESULT stop(STOP_MODE mode) => Log($"stop {mode}");
        public RESULT setParameterByName(string name, float value) => Log($"set {name}={value.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

        public RESULT release() => Log("release");

        private RESULT Log(string what)
        {
            Debug.Log($"Sound: {what} {path} #{id}");
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    /// Marks a string field as an FMOD event path.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : PropertyAttribute { }

    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string message) : base(message) { }
    }

    public static class RuntimeManager
    {
        private static int nextId;

        public static void PlayOneShot(string path) => Debug.Log($"Sound: play {path}");

        /// A null or empty path throws EventNotFoundException, as an unknown event does in FMOD.
        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new EventNotFoundException($"[FMOD] Event not found: '{path}'");
            var instance = new FMOD.Studio.EventInstance(path, ++nextId);
            Debug.Log($"Sound: create {path} #{nextId}");
            return instance;
        }
    }
}
