/*
 * Shows or hides an on-screen tutorial hint; Show writes the message into the text view before
 * activating the object, and both calls return already-completed tasks.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Shared.Tutorial
{
    /// <summary>
    /// A hint shown on screen during a tutorial.
    /// </summary>
    public class TutorialPrompt : MonoBehaviour
    {
        public TextView textView;
        public string message;

        public Task Show()
        {
            textView.SetString(message);
            gameObject.SetActive(true);
            return Task.CompletedTask;
        }

        public Task Hide()
        {
            gameObject.SetActive(false);
            return Task.CompletedTask;
        }
    }
}
