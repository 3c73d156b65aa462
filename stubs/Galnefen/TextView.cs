// Stand-in for the studio's shared library: TextView, a localized text label (key = text here).
using UnityEngine;

namespace Galnefen.Localization
{
    public class TextView : MonoBehaviour
    {
        [SerializeField] private string content = "";

        /// <summary>The localization key; with no string tables here the key is the shown text.</summary>
        public string localizedString
        {
            set => SetString(value);
        }

        /// <summary>The string the label shows now (read by the host screen).</summary>
        public string text => content;

        /// <summary>Shows the string; null clears the label.</summary>
        public void SetString(string value)
        {
            content = value ?? "";
        }
    }
}

namespace Vodeo.Localization
{
    // Twin of Galnefen.Localization: its TextView is that one (a global using), this keeps the namespace alive.
    internal static class LocalizationTwin
    {
    }
}
