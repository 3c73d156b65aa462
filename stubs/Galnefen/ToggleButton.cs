// Stand-in for the studio's shared library: ToggleButton, a selectable UI button navigated by a ToggleButtonGroup.
using System;
using UnityEngine;

namespace Galnefen
{
    public class ToggleButton : MonoBehaviour
    {
        /// <summary>Raised when the button is pressed, also while it is not usable (callers check isUsable).</summary>
        public event Action onConfirm;

        /// <summary>Display state only: an unusable button still confirms.</summary>
        public bool isUsable { get; set; } = true;

        /// <summary>A non-interactable button cannot be pressed.</summary>
        public bool interactable { get; set; } = true;

        /// <summary>The nearest ToggleButtonGroup on this object or its parents, looked up at each call.</summary>
        public ToggleButtonGroup toggleButtonGroup
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var found = t.GetComponent<ToggleButtonGroup>();
                    if (found != null) return found;
                }
                return null;
            }
        }

        public ToggleButtonGroup group => toggleButtonGroup;

        /// <summary>
        /// Host/test hook, the same as pressing the button: raises onConfirm if the button is active, enabled
        /// and interactable, and makes it the selection of its group. Returns whether it was pressed.
        /// </summary>
        public bool Confirm()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
            var owner = toggleButtonGroup;
            if (owner != null) owner.selected = this;
            onConfirm?.Invoke();
            return true;
        }
    }
}
