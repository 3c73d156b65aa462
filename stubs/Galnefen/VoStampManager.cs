// Stand-in for the studio's shared library: VoStampManager, floating text "stamps" shown in the world.
using System;
using UnityEngine;

namespace Galnefen
{
    [AutoCreateSingleton]
    public class VoStampManager : VoSingleton<VoStampManager>
    {
        /// <summary>How a stamp looks and moves; the game keeps one per view.</summary>
        [Serializable]
        public class StampInfo
        {
        }

        /// <summary>Shows a stamp; the stand-in logs `Stamp: {text}`.</summary>
        public void Stamp(string text, Color color, Vector3 worldPos, StampInfo info)
        {
            Debug.Log($"Stamp: {text}");
        }
    }
}
