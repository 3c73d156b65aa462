/*
 * Switches one panel between two modes: a list of companion buttons to choose from, and a prompt
 * that describes the chosen companion and shows its sprite. ShowCompanions activates
 * choiceObjects, hides promptObjects, respawns one pooled button per companion, makes the first
 * button the group's default selection, and then destroys any sprite left from a prompt.
 * ShowPrompt does the reverse and loads the sprite prefab asynchronously. Button clicks and the
 * cancel button are re-raised as onClickCompanion and onClickCancel for the controller to handle.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.AssetManagement;
using BeastBreaker.Characters;
using BeastBreaker.Expedition;
using UnityEngine;
using UnityEngine.EventSystems;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Expedition {
    public class CompanionView : MonoBehaviour {
        public PrefabPool buttonPool;

        public GameObject[] choiceObjects;
        public GameObject[] promptObjects;

        [Cached] public TextView promptHeaderStringEvent;
        [Cached] public TextView promptFieldStringEvent;

        public ToggleButton cancelButton;
        public ToggleButtonGroup toggleButtonGroup;
        public Transform companionParent;

        /// <summary>
        /// Holds the prompt's sprite so that ShowCompanions can destroy it when the list is shown
        /// again.
        /// </summary>
        private CharacterSpriteCollection companionSprite;
        /// <summary>
        /// Guards the asynchronous sprite load in ShowPrompt: if ShowCompanions runs while the
        /// prefab is loading, the flag is false when the load returns and no sprite is
        /// instantiated.
        /// </summary>
        private bool isShowingPrompt;

        public event Action<Companion> onClickCompanion;
        public event Action onClickCancel;

        private void OnEnable() {
            cancelButton.onConfirm += OnClickCancel;
        }

        private void OnDisable() {
            cancelButton.onConfirm -= OnClickCancel;
        }

        // choosing from menu
        public void ShowCompanions(List<Companion> companions) {
            isShowingPrompt = false;

            foreach (var obj in choiceObjects) {
                obj.SetActive(true);
            }
            foreach (var obj in promptObjects) {
                obj.SetActive(false);
            }

            // Only the first spawned button becomes the default selection; an empty list sets no
            // default.
            var built = false;
            buttonPool.DespawnAll();
            foreach (var companion in companions) {
                var button = buttonPool.Spawn<CompanionButtonView>();
                button.ShowCompanion(companion);
                // Assigned rather than added, so a reused pooled button keeps a single click
                // handler.
                button.onClick = OnCompanionClick;
                if (!built) {
                    button.button.toggleButtonGroup.defaultSelection = button.button;
                    built = true;
                }
            }

            RefreshToggleGroup();

            if (companionSprite != null) {
                // Leaving the prompt removes the companion's sprite from companionParent.
                Destroy(companionSprite.gameObject);
            }
        }

        // selecting from companion view
        public async void ShowPrompt(Companion companion) {
            isShowingPrompt = true;

            promptHeaderStringEvent.localizedString = companion.displayName;
            promptFieldStringEvent.localizedString = companion.abilityDescription;

            foreach (var obj in promptObjects) {
                obj.SetActive(true);
            }
            foreach (var obj in choiceObjects) {
                obj.SetActive(false);
            }

            // The buttons are despawned in prompt mode, so the toggle group is refreshed to drop
            // them from navigation.
            buttonPool.DespawnAll();
            RefreshToggleGroup();

            var prefab = await BBAssetManager.I.Load<GameObject>(companion.data.spritesPrefab, BBAssetGroup.Regions, $"sprite prefab for companion \"{companion.data.name}\"");
            if (isShowingPrompt) {
                var sprite = Instantiate(prefab, companionParent, false);
                companionSprite = sprite.GetComponent<CharacterSpriteCollection>();
                companionSprite.assetGroup = BBAssetGroup.Regions;
                companionSprite.SetExpression(companion.data.trackingExpression, true, true);
            }
        }

        void RefreshToggleGroup() {
            // Focus is dropped before the rebuild, so no despawned button stays focused.
            toggleButtonGroup.LoseFocus(true);
            toggleButtonGroup.BuildSortedToggleList(toggleButtonGroup.transform as RectTransform);
        }

        void OnCompanionClick(Companion companion) {
            onClickCompanion?.Invoke(companion);
        }

        void OnClickCancel() {
            onClickCancel?.Invoke();
        }
    }
}
