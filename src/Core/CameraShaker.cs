// Stand-in for the camera shake: there is no renderer here, so the shaker logs each shake.
using UnityEngine;

namespace BeastBreaker
{
    /// <summary>Shakes the world camera. The stand-in has no camera to move, so it logs the shake.</summary>
    public class CameraShaker : MonoBehaviour
    {
        public void Shake(ShakeDefinition definition)
        {
            Debug.Log($"Shake: {definition ?? new ShakeDefinition()}");
        }
    }
}
