// Stand-in for UnityEngine.UI (Image, Selectable, Button), UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.InputSystem.InputAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// Runtime listeners only; a clone gets an empty event, as runtime listeners are not serialized.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(l => l == call);

        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerEnter { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        /// <summary>
        /// Only this component's flag is read, while Unity also requires that parent CanvasGroups
        /// allow interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }
}

namespace UnityEngine.InputSystem
{
    /// A named action; the input library decides when it fires.
    public sealed class InputAction
    {
        public InputAction(string name) { this.name = name; }

        public string name { get; }
        public bool enabled { get; private set; }
        public void Enable() => enabled = true;
        public bool WasPressedThisFrame() => enabled && GalnefenInputUtility.GalnefenInput.I.WasActionPressed(name);
        public override string ToString() => name;
    }
}
