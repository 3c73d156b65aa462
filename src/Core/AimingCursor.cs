using UnityEngine;

namespace BeastBreaker
{
    /// <summary>
    /// The cursor's look while a companion ability is being aimed: normal, aiming, or aiming at an
    /// invalid target.
    /// </summary>
    public class AimingCursor : MonoBehaviour
    {
        public GameObject aimingVisual;
        public GameObject disabledVisual;

        public bool isAiming { get; private set; }
        public bool isDisabled { get; private set; }

        /// <summary>Aiming at a valid target (true) or not aiming (false).</summary>
        public void SetAiming(bool aiming)
        {
            isAiming = aiming;
            isDisabled = false;
            Refresh();
        }

        /// <summary>Aiming at a target the ability can't use.</summary>
        public void SetAimingDisabled(bool disabled)
        {
            isDisabled = disabled;
            if (disabled)
            {
                isAiming = true;
            }
            Refresh();
        }

        private void Refresh()
        {
            aimingVisual.SetActive(isAiming && !isDisabled);
            disabledVisual.SetActive(isDisabled);
        }
    }
}
