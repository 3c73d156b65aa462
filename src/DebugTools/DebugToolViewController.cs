/*
 * Runs the debug panel: SetTools builds one button per DebugTool, and pressing it logs the tool's
 * name and runs it. A tool can ask the user for input through a choice popup or a value popup, and
 * each returns a PopupResult<int>. A choice button resolves with its option's index, while the
 * value popup resolves with the int parsed from the text last passed to SubmitValue. Opening
 * either popup first closes any open one, and cancel closes both without resolving, so their Then
 * callbacks never run.
 */
using System;
using System.Collections.Generic;
using GalnefenInputUtility;
using UnityEngine;

namespace BeastBreaker.DebugTools
{
    /// <summary>
    /// The debug view: one button per tool (named after the tool), a choice popup whose buttons
    /// are all named "Choice" (in option order), and a value popup (SubmitValue, then the
    /// "ConfirmValue" button or the confirm input).
    /// </summary>
    public class DebugToolViewController : MonoBehaviour
    {
        public const string ChoiceButtonName = "Choice";
        public const string ConfirmValueButtonName = "ConfirmValue";

        public Transform toolButtonParent;
        public GameObject choicePopup;
        public GameObject valuePopup;
        public TextView valueText;
        public ToggleButton confirmValueButton;

        /// <summary>
        /// Buttons of the open choice popup, kept so they can be destroyed once a choice is made or
        /// the popups close.
        /// </summary>
        private readonly List<GameObject> choiceButtons = new List<GameObject>();

        /// <summary>
        /// Non-null only while the value popup waits for an answer; Update and isValuePopupOpen
        /// both test it.
        /// </summary>
        private PopupResult<int> pendingValue;
        private string enteredValue = string.Empty;

        public bool isValuePopupOpen => pendingValue != null;

        private void Awake()
        {
            // The on-screen confirm button and the confirm key both lead to ConfirmValue.
            confirmValueButton.onConfirm += ConfirmValue;
        }

        private void Update()
        {
            // Cancel is checked first, so a frame with both cancel and confirm down closes the
            // popups instead of confirming.
            if (GalnefenInput.I.IsCancelButtonDown("Default"))
            {
                ClosePopups();
            }
            else if (pendingValue != null && GalnefenInput.I.IsConfirmButtonDown("Default"))
            {
                ConfirmValue();
            }
        }

        public void Show() => gameObject.SetActive(true);

        public void Hide()
        {
            ClosePopups();
            gameObject.SetActive(false);
        }

        public void Toggle()
        {
            if (gameObject.activeSelf)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void SetTools(IEnumerable<DebugTool> newTools)
        {
            foreach (var tool in newTools)
            {
                // The button's name and label are both the tool name. Each call adds buttons and
                // removes none, and each lambda captures that loop pass's tool.
                CreateButton(tool.name, tool.name, toolButtonParent, () => Execute(tool));
            }
        }

        public PopupResult<int> ShowChoicePopup(string[] options)
        {
            ClosePopups();

            var result = new PopupResult<int>();
            for (int i = 0; i < options.Length; i++)
            {
                // A per-pass copy of i, so each button resolves with its own index; with three
                // options, capturing i itself would make every button resolve with 3.
                var index = i;
                choiceButtons.Add(CreateButton(ChoiceButtonName, options[i], choicePopup.transform, () => Choose(result, index)));
            }
            choicePopup.SetActive(true);
            return result;
        }

        public PopupResult<int> ShowValuePopup()
        {
            ClosePopups();

            var result = new PopupResult<int>();
            pendingValue = result;
            enteredValue = string.Empty;
            valueText.SetString("Enter a value");
            valuePopup.SetActive(true);
            return result;
        }

        /// <summary>Host hook: the text typed into the value popup.</summary>
        public void SubmitValue(string text)
        {
            // Trimmed so that, for example, " 12 " parses as 12 on confirm.
            enteredValue = text.Trim();
            valueText.SetString($"Value: {enteredValue}");
        }

        /// <summary>Resolves the value popup with the entered number; a non-number keeps it open.</summary>
        public void ConfirmValue()
        {
            // Input such as "1.5", "abc" or an empty string fails to parse, so only a warning is
            // logged and the popup stays open for another value.
            if (!int.TryParse(enteredValue, out var number))
            {
                Debug.LogWarning($"Debug value \"{enteredValue}\" is not a whole number");
                return;
            }

            // pendingValue is cleared before Resolve, so a callback that opens a new value popup
            // keeps its own pending result.
            var result = pendingValue;
            pendingValue = null;
            valuePopup.SetActive(false);
            result.Resolve(number);
        }

        /// <summary>Closes any open popup without answering it.</summary>
        public void ClosePopups()
        {
            // Pending results are dropped, not resolved, so callbacks waiting on them never run.
            ClearChoices();
            pendingValue = null;
            choicePopup.SetActive(false);
            valuePopup.SetActive(false);
        }

        private void Choose(PopupResult<int> result, int index)
        {
            // Buttons are removed before Resolve, so a callback that opens a new choice popup
            // starts with an empty list.
            ClearChoices();
            choicePopup.SetActive(false);
            result.Resolve(index);
        }

        private void Execute(DebugTool tool)
        {
            Debug.Log($"Debug tool: {tool.name}");
            tool.Execute();
        }

        private void ClearChoices()
        {
            foreach (var button in choiceButtons)
            {
                Destroy(button);
            }
            choiceButtons.Clear();
        }

        private static GameObject CreateButton(string buttonName, string label, Transform parent, Action onConfirm)
        {
            var buttonObject = new GameObject(buttonName);
            // With false, the button keeps its local position relative to the parent instead of
            // its world position.
            buttonObject.transform.SetParent(parent, false);
            buttonObject.AddComponent<TextView>().SetString(label);
            // The component's onConfirm runs the given action, either running a tool or resolving
            // a choice.
            buttonObject.AddComponent<ToggleButton>().onConfirm += onConfirm;
            return buttonObject;
        }
    }
}
