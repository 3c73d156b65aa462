// Stand-in for the studio's shared library: ToggleButtonGroup and its static focus registry.
using System.Collections.Generic;
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// A navigable set of ToggleButtons. At most one group per <see cref="set"/> holds focus; while any group
    /// of a set is focused or pending, that set's other input (the map) stands still. Pending focus turns into
    /// focus at the start of a later frame, highest priority first.
    /// </summary>
    public class ToggleButtonGroup : MonoBehaviour
    {
        public string set = "Default";
        public ToggleButton defaultSelection;

        /// <summary>The buttons found by the last BuildSortedToggleList, in hierarchy order.</summary>
        public readonly List<ToggleButton> toggles = new List<ToggleButton>();

        public ToggleButton selected { get; set; }
        public bool isFocused => focused.TryGetValue(set, out var group) && group == this;

        private static readonly Dictionary<string, ToggleButtonGroup> focused = new Dictionary<string, ToggleButtonGroup>();
        private static readonly List<PendingFocus> pending = new List<PendingFocus>();

        private struct PendingFocus
        {
            public ToggleButtonGroup group;
            public int priority;
            public int frame;
        }

        //----------------------------------------------------------------------
        // Static registry
        //----------------------------------------------------------------------

        public static bool IsAnythingFocusedOrPending(string set)
        {
            if (GetFocusedGroup(set) != null) return true;
            foreach (var entry in pending)
            {
                if (entry.group != null && entry.group.set == set) return true;
            }
            return false;
        }

        /// <summary>The focused group of the set, or null.</summary>
        public static ToggleButtonGroup GetFocusedGroup(string set)
        {
            return focused.TryGetValue(set, out var group) && group != null ? group : null;
        }

        public static void LoseFocusAll()
        {
            foreach (var group in new List<ToggleButtonGroup>(focused.Values))
            {
                if (group != null) group.LoseFocus();
            }
            focused.Clear();
        }

        /// <summary>Queues focus for a later frame. Registering a group again replaces its priority.</summary>
        public static void RegisterPendingFocus(ToggleButtonGroup group, int priority)
        {
            UnregisterPendingFocus(group);
            pending.Add(new PendingFocus { group = group, priority = priority, frame = Time.frameCount });

            // Idempotent.
            EngineLoop.onBeginFrame -= ResolvePendingFocus;
            EngineLoop.onBeginFrame += ResolvePendingFocus;
        }

        public static void UnregisterPendingFocus(ToggleButtonGroup group)
        {
            pending.RemoveAll(entry => ReferenceEquals(entry.group, group));
        }

        private static void ResolvePendingFocus()
        {
            pending.RemoveAll(entry => entry.group == null);

            var winners = new Dictionary<string, PendingFocus>();
            foreach (var entry in pending)
            {
                if (entry.frame >= Time.frameCount || !entry.group.gameObject.activeInHierarchy) continue;
                if (!winners.TryGetValue(entry.group.set, out var best) || entry.priority > best.priority) winners[entry.group.set] = entry;
            }

            foreach (var pair in winners)
            {
                pending.RemoveAll(entry => entry.group.set == pair.Key);
                pair.Value.group.Focus();
            }
        }

        //----------------------------------------------------------------------
        // Instance
        //----------------------------------------------------------------------

        /// <summary>Takes the focus of this group's set and selects the default (or first) button.</summary>
        public void Focus()
        {
            var key = set;
            UnregisterPendingFocus(this);
            if (focused.TryGetValue(key, out var current) && current != null && current != this)
            {
                current.LoseFocus();
            }
            focused[key] = this;

            if (toggles.Count == 0) BuildSortedToggleList();
            if (defaultSelection != null && defaultSelection.gameObject.activeInHierarchy)
            {
                selected = defaultSelection;
            }
            else if (selected == null || !selected.gameObject.activeInHierarchy)
            {
                selected = toggles.Count > 0 ? toggles[0] : null;
            }
        }

        /// <summary>Gives up focus if this group holds it. keepSelection leaves the selected button as it is.</summary>
        public void LoseFocus(bool keepSelection = false)
        {
            var key = set;
            if (focused.TryGetValue(key, out var current) && ReferenceEquals(current, this))
            {
                focused.Remove(key);
            }
            if (!keepSelection) selected = null;
        }

        /// <summary>
        /// Collects the active ToggleButtons under this object in hierarchy order, skipping buttons that
        /// belong to another group (callers pass their own transform as root).
        /// </summary>
        public void BuildSortedToggleList(RectTransform root = null)
        {
            toggles.Clear();
            Collect(transform);
            if (selected != null && !toggles.Contains(selected)) selected = null;
        }

        private void Collect(Transform node)
        {
            if (!node.gameObject.activeInHierarchy) return;
            var button = node.GetComponent<ToggleButton>();
            if (button != null && button.enabled)
            {
                var owner = button.toggleButtonGroup;
                if (owner == null || owner == this) toggles.Add(button);
            }
            for (var i = 0; i < node.childCount; i++)
            {
                Collect(node.GetChild(i));
            }
        }

        private void OnDisable()
        {
            // A hidden group cannot keep the focus, or the map would stay locked.
            LoseFocus(true);
            UnregisterPendingFocus(this);
        }
    }
}
