using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace BeastBreaker
{
    /// <summary>
    /// Plays sounds through FMOD. Music and ambience events are kept per event path so they can
    /// be stopped and given parameters later.
    /// </summary>
    public class SoundController
    {
        private static SoundController instance;
        public static SoundController I => instance ??= new SoundController();

        private readonly Dictionary<string, EventInstance> music = new Dictionary<string, EventInstance>();
        private readonly Dictionary<string, EventInstance> ambience = new Dictionary<string, EventInstance>();

        /// <summary>Fire-and-forget sound.</summary>
        public void PlayOneShot(string path)
        {
            RuntimeManager.PlayOneShot(path);
        }

        /// <summary>Starts a music track unless it is already playing.</summary>
        public void PlayMusic(string path)
        {
            Start(music, path);
        }

        public void StopMusic(string path) => Stop(music, path);

        /// <summary>
        /// Starts an ambience track unless it is already playing. Throws
        /// FMODUnity.EventNotFoundException when the event does not exist (e.g. an empty path).
        /// </summary>
        public void PlayAmbience(string path) => Start(ambience, path);

        public void StopAmbience(string path) => Stop(ambience, path);

        /// <summary>Sets a parameter on a playing ambience track; ignored when it is not playing.</summary>
        public void SetAmbienceParameter(string path, AmbienceParameter parameter, float value)
        {
            if (ambience.TryGetValue(path, out var eventInstance))
            {
                eventInstance.setParameterByName(parameter.ToString(), value);
            }
        }

        private static void Start(Dictionary<string, EventInstance> playing, string path)
        {
            if (playing.ContainsKey(path))
            {
                return;
            }

            var eventInstance = RuntimeManager.CreateInstance(path);
            eventInstance.start();
            playing[path] = eventInstance;
        }

        private static void Stop(Dictionary<string, EventInstance> playing, string path)
        {
            if (!playing.TryGetValue(path, out var eventInstance))
            {
                return;
            }

            eventInstance.stop(STOP_MODE.ALLOWFADEOUT);
            eventInstance.release();
            playing.Remove(path);
        }
    }
}
