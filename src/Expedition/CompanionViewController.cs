/*
 * Coordinates companion selection between the view, the companions and the region. A click on a
 * companion selects it, shows its prompt, and starts its Select without awaiting it. The companion
 * is also recorded as active until the avatar next leaves a cell; then each active companion is
 * notified and the record is cleared. The companion's onDeselect callback clears the selection and
 * returns the view to the list. That callback fires on cancel or when the companion's own logic
 * deselects it.
 */
using System.Collections.Generic;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Expedition {
    public class CompanionViewController : MonoBehaviour {
        public CompanionView view;
        public RegionViewController region;

        public List<Companion> companions { get; private set; }
        public Companion selectedCompanion { get; private set; }
        /// <summary>
        /// Stays false on the frame of the click, because onFirstSelectedFrame is true until the
        /// next update.
        /// </summary>
        public bool isUsingCompanion => selectedCompanion != null && !onFirstSelectedFrame;
        public bool onFirstSelectedFrame { get; private set; }

        List<Companion> activeCompanions;

        private void OnEnable() {
            region.onAvatarLeaveCell += OnAvatarLeaveCell;
            view.onClickCompanion += OnClickCompanion;
            view.onClickCancel += OnClickCancel;
        }

        private void OnDisable() {
            region.onAvatarLeaveCell -= OnAvatarLeaveCell;
            view.onClickCompanion -= OnClickCompanion;
            view.onClickCancel -= OnClickCancel;
        }

        public void SetCompanions(List<Companion> companions) {
            // An empty list deactivates the whole controller, which also removes its subscriptions
            // through OnDisable.
            gameObject.SetActive(companions.Count > 0);

            // Copied so later changes to the caller's list do not alter the stored companions.
            this.companions = new List<Companion>();
            foreach (var companion in companions) {
                this.companions.Add(companion);
            }

            view.ShowCompanions(this.companions);

            activeCompanions = new List<Companion>();
        }

        async void OnClickCompanion(Companion companion) {
            selectedCompanion = companion;
            // Removed in OnDeselectActiveCompanion, so each selection adds one handler and its
            // deselection removes it.
            selectedCompanion.onDeselect += OnDeselectActiveCompanion;
            activeCompanions.Add(selectedCompanion);
            view.ShowPrompt(companion);
            AsyncUtils.FireAndForget(async () => {
                await companion.Select(region);
            });
            region.cursor.transform.position = Vector3.zero;

            onFirstSelectedFrame = true;
            // Await.NextUpdate resumes on the following frame, so the flag is true for the frame
            // of the click only.
            await Await.NextUpdate();
            onFirstSelectedFrame = false;
        }

        void OnDeselectActiveCompanion() {
            selectedCompanion.onDeselect -= OnDeselectActiveCompanion;
            selectedCompanion = null;

            view.ShowCompanions(companions);

            BBToolbox.I.cursor.SetAiming(false);
        }

        void OnClickCancel() {
            CancelCompanion();
        }

        void OnAvatarLeaveCell() {
            foreach (var companion in activeCompanions) {
                AsyncUtils.FireAndForget(async () => {
                    await companion.OnAvatarLeaveCell(region.region);
                });
            }
            // After each notification pass the record starts empty, so a companion is notified
            // again only if it is selected again.
            activeCompanions = new List<Companion>();
        }

        public void CancelCompanion() {
            // Without a selection nothing happens; Deselect(false) raises onDeselect but not
            // onUsed, so the companion stays usable.
            if (selectedCompanion == null) { return; }
            AsyncUtils.FireAndForget(async () => {
                await selectedCompanion.Deselect(false);
            });
        }
    }
}
