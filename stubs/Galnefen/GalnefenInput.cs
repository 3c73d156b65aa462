// Stand-in for the studio's shared library: GalnefenInput, the input singleton (buttons per set, named actions,
// disable requests; never a pointer), with host hooks that queue input for the next frame.
using System.Collections.Generic;
using Galnefen;
using UnityEngine;
using UnityEngine.InputSystem;

namespace GalnefenInputUtility
{
    /// <summary>An active pointer (mouse or touch) in screen coordinates.</summary>
    public struct Pointer
    {
        public Vector2 screenPosition;
    }

    /// <summary>Which device family is in use; the stand-in defaults to pad/keyboard.</summary>
    public static class PlatformState
    {
        public static bool isUsingMouse = false;
    }

    /// <summary>
    /// Presses queued through PressButton/PressAction become current at the start of the next frame and are
    /// cleared at its end, so each `*Down` query is true during exactly one frame. Nothing reads as down while
    /// a disable request is held; an action also needs to be processing.
    /// </summary>
    [AutoCreateSingleton]
    public class GalnefenInput : VoSingleton<GalnefenInput>
    {
        public const string DefaultSet = "Default";

        private readonly HashSet<string> queuedButtons = new HashSet<string>();
        private readonly HashSet<string> downButtons = new HashSet<string>();
        private readonly HashSet<string> queuedActions = new HashSet<string>();
        private readonly HashSet<string> downActions = new HashSet<string>();
        private readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
        private readonly HashSet<InputAction> processing = new HashSet<InputAction>();
        private int disableRequests;

        public bool hasActivePointer => false;
        public Pointer? currentPointer => null;
        public bool isDisabled => disableRequests > 0;

        public override void Awake()
        {
            base.Awake();
            EngineLoop.onBeginFrame += BeginFrame;
            EngineLoop.onEndFrame += EndFrame;
        }

        private void OnDestroy()
        {
            EngineLoop.onBeginFrame -= BeginFrame;
            EngineLoop.onEndFrame -= EndFrame;
        }

        //----------------------------------------------------------------------
        // Host / test hooks
        //----------------------------------------------------------------------

        /// <summary>Presses a button ("Left","Right","Up","Down","Confirm","Cancel") of a set for the next frame.</summary>
        public void PressButton(string button, string set = DefaultSet)
        {
            queuedButtons.Add(Key(set, button));
        }

        /// <summary>Triggers a named action (e.g. "Tracking/Interact") for the next frame.</summary>
        public void PressAction(string action)
        {
            queuedActions.Add(action);
        }

        //----------------------------------------------------------------------
        // Queries
        //----------------------------------------------------------------------

        public bool IsLeftButtonDown(string set = DefaultSet) => IsButtonDown(set, "Left");
        public bool IsRightButtonDown(string set = DefaultSet) => IsButtonDown(set, "Right");
        public bool IsUpButtonDown(string set = DefaultSet) => IsButtonDown(set, "Up");
        public bool IsDownButtonDown(string set = DefaultSet) => IsButtonDown(set, "Down");
        public bool IsConfirmButtonDown(string set = DefaultSet) => IsButtonDown(set, "Confirm");
        public bool IsCancelButtonDown(string set = DefaultSet) => IsButtonDown(set, "Cancel");

        public bool IsActionDown(string name)
        {
            return !isDisabled && downActions.Contains(name) && actions.TryGetValue(name, out var action) && processing.Contains(action);
        }

        /// <summary>The action was triggered this frame (what an enabled InputAction's WasPressedThisFrame reads).</summary>
        public bool WasActionPressed(string name) => downActions.Contains(name);

        /// <summary>The one InputAction of this name (created on first request).</summary>
        public InputAction GetAction(string name)
        {
            if (!actions.TryGetValue(name, out var action))
            {
                action = new InputAction(name);
                actions[name] = action;
            }
            return action;
        }

        public void StartProcessingAction(InputAction action)
        {
            processing.Add(action);
        }

        public void StopProcessingAction(InputAction action)
        {
            processing.Remove(action);
        }

        public void AddDisableRequest()
        {
            disableRequests++;
        }

        public void RemoveDisableRequest()
        {
            disableRequests--;
        }

        //----------------------------------------------------------------------
        // Frame edges
        //----------------------------------------------------------------------

        private bool IsButtonDown(string set, string button) => !isDisabled && downButtons.Contains(Key(set, button));

        private static string Key(string set, string button) => set + "/" + button;

        private void BeginFrame()
        {
            downButtons.Clear();
            downButtons.UnionWith(queuedButtons);
            queuedButtons.Clear();
            downActions.Clear();
            downActions.UnionWith(queuedActions);
            queuedActions.Clear();
        }

        private void EndFrame()
        {
            downButtons.Clear();
            downActions.Clear();
        }
    }
}
