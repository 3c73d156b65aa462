/*
 * Each frame, Update checks whether the button is the selection of its focused group and calls
 * OnSelected or OnDeselected only when that differs from the previous frame; a pointer entering
 * also calls OnSelected. shownTooltip remembers what this component showed, so OnDeselected hides
 * only that.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BeastBreaker.UI
{
    /// <summary>
    /// Shows a tooltip while its button is the selection of a focused group, or when the pointer
    /// enters it. Nothing is shown while TooltipData.disableTooltips is set.
    /// </summary>
    public abstract class ShowTooltipWhenSelected : MonoBehaviour
    {
        public ToggleButton button;

        private TooltipDetail shownTooltip;

        private bool wasSelected;

        protected virtual void OnEnable()
        {
            // Cleared so that a button already selected when enabled counts as newly selected at
            // the next Update.
            wasSelected = false;
        }

        protected virtual void OnDisable()
        {
            wasSelected = false;
            // Hides any tooltip still up, since Update stops running while disabled.
            OnDeselected();
        }

        protected virtual void Update()
        {
            bool isSelected = IsSelected();
            if (isSelected && !wasSelected) OnSelected();
            else if (!isSelected && wasSelected) OnDeselected();
            wasSelected = isSelected;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            OnSelected();
        }

        protected void OnSelected()
        {
            if (TooltipData.disableTooltips) return;

            var detail = GetTooltipDetails();
            if (detail == null) return;

            shownTooltip = detail;
            TooltipView.I.Show(detail);
        }

        protected void OnDeselected()
        {
            if (shownTooltip == null) return;

            TooltipView.I.Hide(shownTooltip);
            shownTooltip = null;
        }

        protected abstract TooltipDetail GetTooltipDetails();

        private bool IsSelected()
        {
            var group = button.toggleButtonGroup;
            // Both must hold: a group's selected button shows nothing while that group is
            // unfocused.
            return group.isFocused && group.selected == button;
        }
    }
}
