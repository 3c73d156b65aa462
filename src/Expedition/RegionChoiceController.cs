using System;
using System.Threading.Tasks;
using GalnefenInputUtility;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Prompts shown when the party meets the beast. Each one shows its panel and completes when
    /// the player confirms one of its buttons.
    /// </summary>
    public class RegionChoiceController : MonoBehaviour
    {
        [Header("Not Yet (rescue pending)")]
        public GameObject notYetPanel;
        public TextView notYetText;
        public ToggleButton notYetOkButton;
        public string notYetMessage = "The beast is here, but someone still needs rescuing. Not yet!";

        [Header("Ambush")]
        public GameObject ambushPanel;
        public TextView ambushText;
        public ToggleButton ambushOkButton;
        public string ambushMessage = "The beast ambushes the party!";

        [Header("Sneak")]
        public GameObject sneakPanel;
        public TextView sneakText;
        public ToggleButton sneakAttackButton;
        public ToggleButton avoidButton;
        public string sneakMessageAvatarMove = "You found the beast. Sneak attack it, or back off?";
        public string sneakMessageBeastMove = "The beast stumbled onto the party. Attack it, or back off?";

        /// <summary>
        /// Group focused while a panel is open, so pad navigation reaches its buttons.
        /// </summary>
        public ToggleButtonGroup buttonGroup;

        private void Awake()
        {
            notYetPanel.SetActive(false);
            ambushPanel.SetActive(false);
            sneakPanel.SetActive(false);
        }

        public async Task ResolveNotYet()
        {
            await Prompt(notYetPanel, notYetText, notYetMessage, notYetOkButton, RegionChoice.None, null, RegionChoice.None, true);
        }

        /// <summary>
        /// The fight happens whatever is chosen; the prompt only announces it.
        /// </summary>
        public async Task ResolveAmbushChoice(bool wasAvatarMove)
        {
            await Prompt(ambushPanel, ambushText, ambushMessage, ambushOkButton, RegionChoice.Ambush, null, RegionChoice.None, true);
        }

        /// <summary>
        /// SneakAttack starts the fight; Avoid (or cancel) carries on tracking.
        /// </summary>
        public Task<RegionChoice> ResolveSneakChoice(bool wasAvatarMove)
        {
            var message = wasAvatarMove ? sneakMessageAvatarMove : sneakMessageBeastMove;
            return Prompt(sneakPanel, sneakText, message, sneakAttackButton, RegionChoice.SneakAttack, avoidButton, RegionChoice.Avoid, false);
        }

        /// <summary>
        /// The confirm key presses the selected button (single-button prompts close on it
        /// anyway); cancel picks the second button, or dismisses a single-button prompt.
        /// </summary>
        private async Task<RegionChoice> Prompt(GameObject panel, TextView text, string message,
            ToggleButton first, RegionChoice firstChoice, ToggleButton second, RegionChoice secondChoice, bool confirmKeyCloses)
        {
            var pendingChoice = RegionChoice.None;
            bool answered = false;

            Action onFirst = () => { pendingChoice = firstChoice; answered = true; };
            Action onSecond = () => { pendingChoice = secondChoice; answered = true; };

            first.onConfirm += onFirst;
            if (second != null) second.onConfirm += onSecond;

            text.SetString(message);
            panel.SetActive(true);
            buttonGroup.defaultSelection = first;
            buttonGroup.BuildSortedToggleList();
            buttonGroup.Focus();

            // A key press from the frame that opened the prompt must not answer it.
            await Await.NextUpdate();
            await Await.Until(this, x =>
            {
                if (answered) return true;
                if (GalnefenInput.I.IsConfirmButtonDown("Default"))
                {
                    var selected = buttonGroup.isFocused ? buttonGroup.selected : null;
                    if (second != null && selected == second)
                    {
                        pendingChoice = secondChoice;
                        return true;
                    }
                    if (confirmKeyCloses || selected == first)
                    {
                        pendingChoice = firstChoice;
                        return true;
                    }
                }
                if (GalnefenInput.I.IsCancelButtonDown("Default"))
                {
                    pendingChoice = second != null ? secondChoice : firstChoice;
                    return true;
                }
                return false;
            });

            first.onConfirm -= onFirst;
            if (second != null) second.onConfirm -= onSecond;
            buttonGroup.LoseFocus();
            panel.SetActive(false);
            text.SetString(null);

            return pendingChoice;
        }
    }
}
