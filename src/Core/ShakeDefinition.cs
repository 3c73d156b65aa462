using System;

namespace BeastBreaker
{
    /// <summary>How strongly and how long the camera shakes.</summary>
    [Serializable]
    public class ShakeDefinition
    {
        public float amplitude = 0.5f;
        public float duration = 0.3f;

        public override string ToString() => $"amplitude {amplitude}, duration {duration}s";
    }
}
