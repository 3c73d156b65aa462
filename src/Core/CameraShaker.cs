using UnityEngine;

namespace BeastBreaker
{
    /// <summary>Shakes the world camera. The stand-in has no camera to move, so it logs the shake.</summary>
    public class CameraShaker : MonoBehaviour
    {
        public ShakeDefinition lastShake { get; private set; }
        public int shakeCount { get; private set; }

        public void Shake(ShakeDefinition definition)
        {
            lastShake = definition ?? new ShakeDefinition();
            shakeCount++;
            Debug.Log($"Shake: {lastShake}");
        }
    }
}
