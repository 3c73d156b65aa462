/*
 * Shows what is known about the beast. SetBeastStats stores the stats and element, shows the name
 * and puts hiddenText in every other field. RevealStats, RevealElement and RevealModifier each
 * uncover one field. Only the stats line stays live after it is revealed: the onChanged handlers
 * redraw it only while statsRevealed is set. Update raises onNavigateAway on left or cancel while
 * this panel's group has Default focus.
 */
using System;
using BeastBreaker.Beasts;
using GalnefenInputUtility;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Right-hand panel with what the party has learned about the beast. Everything but the name
    /// stays hidden until recon reveals it.
    /// </summary>
    public class TrackingBeastTraitsView : MonoBehaviour
    {
        public TextView nameText;
        public TextView statsText;
        public TextView elementText;
        public TextView strengthText;
        public TextView weaknessText;
        public string hiddenText = "???";

        public ToggleButtonGroup buttonGroup;

        /// <summary>
        /// Raised when the focused panel is left towards the map (left or cancel).
        /// </summary>
        public event Action onNavigateAway;

        public BeastStats stats { get; private set; }
        public BeastElement element { get; private set; }
        public bool statsRevealed { get; private set; }

        private void Update()
        {
            if (ToggleButtonGroup.GetFocusedGroup("Default") == buttonGroup)
            {
                if (GalnefenInput.I.IsLeftButtonDown("Default") || GalnefenInput.I.IsCancelButtonDown("Default"))
                {
                    onNavigateAway?.Invoke();
                }
            }
        }

        public void SetBeastStats(string name, BeastStats stats, BeastElement element)
        {
            this.stats = stats;
            this.element = element;
            // Resetting this keeps the new beast's numbers hidden until RevealStats runs again.
            statsRevealed = false;
            // Buffs change the stats during the hunt; every change refreshes the revealed numbers.
            foreach (var stat in new[] { stats.strength, stats.defense, stats.level, stats.aggro })
                stat.onChanged += _ => { if (statsRevealed) ShowStats(); };

            nameText.SetString(name);
            statsText.SetString(hiddenText);
            elementText.SetString(hiddenText);
            strengthText.SetString(hiddenText);
            weaknessText.SetString(hiddenText);
        }

        public void RevealStats()
        {
            statsRevealed = true;
            ShowStats();
        }

        public void RevealElement()
        {
            // Uses the element stored by SetBeastStats, so a later reveal shows that value.
            elementText.SetString(element.ToString());
        }

        public void RevealModifier(BeastModifier.Type type)
        {
            // Any type other than Strength or Weakness leaves both texts unchanged.
            if (type == BeastModifier.Type.Strength)
            {
                // The modifier is read once, at reveal time, and is not redrawn afterwards.
                strengthText.SetString(Describe(stats.strengthModifier));
            }
            else if (type == BeastModifier.Type.Weakness)
            {
                weaknessText.SetString(Describe(stats.weaknessModifier));
            }
        }

        private void ShowStats()
        {
            // Each stat is cast to int, giving text such as "Lv 3  Str 12  Def 8  Aggro 2".
            statsText.SetString($"Lv {(int)stats.level}  Str {(int)stats.strength}  Def {(int)stats.defense}  Aggro {(int)stats.aggro}");
        }

        private string Describe(BeastModifier modifier)
        {
            // Only the None type is tested here. Any other modifier is shown by its conditionType
            // name.
            if (modifier.type == BeastModifier.Type.None) return "None";
            return modifier.conditionType.ToString();
        }
    }
}
