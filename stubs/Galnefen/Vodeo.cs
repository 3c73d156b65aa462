// Stand-in for the studio's shared library: the Vodeo twin namespace (VoHelp, VoHelp2D, VodeoInput).
using GalnefenInputUtility;
using UnityEngine;

namespace Vodeo
{
    public static class VoHelp
    {
        /// <summary>Ease-out: 0→0, 1→1, fast start.</summary>
        public static float SmoothOut(float t)
        {
            var inverse = 1f - t;
            return 1f - inverse * inverse;
        }

        /// <summary>The colour with its alpha replaced.</summary>
        public static Color HardAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
    }

    public static class VoHelp2D
    {
        /// <summary>(cos, sin) of the angle in degrees, times length.</summary>
        public static Vector2 GetVector(float angleDeg, float length)
        {
            var radians = angleDeg * (float)System.Math.PI / 180f;
            return new Vector2((float)System.Math.Cos(radians) * length, (float)System.Math.Sin(radians) * length);
        }
    }

    /// <summary>
    /// The same input singleton under its older name: never instantiated, so VodeoInput.I is GalnefenInput.I.
    /// </summary>
    public class VodeoInput : GalnefenInput
    {
    }
}
