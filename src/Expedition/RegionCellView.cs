/*
 * Unity component that draws one RegionCell with three parts: an "unexplored" overlay for
 * never-seen cells, a fog overlay for cells not seen now, and an object view. SetCell binds a cell
 * and applies its state at once, with no animation. While the component is enabled, it listens to
 * the cell's visibility and object callbacks and fades the overlays with coroutines only when a
 * state flips. wasExplored and wasUnfogged hold the last applied state, so each handler can tell a
 * transition from a repeat.
 */
using System.Collections;
using UnityAsync;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Expedition
{
    public class RegionCellView : MonoBehaviour
    {
        public RegionCell cell { get; private set; }
        public RegionView regionView { get; private set; }
        
        public SpriteRenderer fogOfWar;
        public SpriteRenderer unexplored;
        public RegionObjectView objectView;

        /// <summary>
        /// Seconds per fade, since each coroutine adds Time.deltaTime until it reaches this value.
        /// </summary>
        public float fadeTime = 0.5f;
        
        private bool wasExplored;
        private bool wasUnfogged;

        /// <summary>
        /// Bumped by each fog fade; a running fog coroutine that finds it changed stops, so the
        /// latest show or hide wins.
        /// </summary>
        private int animId;
        
        private void OnEnable()
        {
            StartListeners();
        }

        private void OnDisable()
        {
            StopListeners();
        }

        public void SetCell(RegionCell cell, RegionView regionView)
        {
            // Unsubscribes from the old cell so it no longer drives this view after rebinding.
            if(this.cell != null) StopListeners();
            this.cell = cell;
            this.regionView = regionView;
            transform.localPosition = regionView.CoordsToWorld(cell.coords);
            name = cell.coords.ToString();
            bool alwaysExplored = cell.alwaysVisible || (cell.regionObject != null && cell.regionObject.alwaysVisible);
            bool explored = cell.wasVisible || alwaysExplored;
            // A cell counts as explored once it has ever been seen or is always visible. It is
            // clear of fog only while it is also visible now.
            bool unfogged = cell.isVisible && explored;
            unexplored.gameObject.SetActive(!explored);
            fogOfWar.gameObject.SetActive(!unfogged);
            // Hidden cells show no object when first bound.
            objectView.SetObject(cell.isVisible ? cell.regionObject : null);
            if (cell.regionObject != null) cell.regionObject.SetIsInFog(!cell.isVisible);
            wasExplored = explored;
            wasUnfogged = unfogged;
            // A disabled view subscribes in OnEnable instead, so it never subscribes twice.
            if (isActiveAndEnabled) StartListeners();
        }
        
        private void StartListeners()
        {
            if (cell == null) return;
            cell.onChangeVisibility += OnChangeVisibility;
            cell.onChangeObject += OnChangeObject;
        }

        private void StopListeners()
        {
            if (cell == null) return;
            cell.onChangeVisibility -= OnChangeVisibility;
            cell.onChangeObject -= OnChangeObject;
        }

        private async void OnChangeVisibility()
        {
            bool alwaysExplored = cell.alwaysVisible || (cell.regionObject != null && cell.regionObject.alwaysVisible);
            bool explored = cell.wasVisible || alwaysExplored;
            bool unfogged = cell.isVisible && explored;
            
            // Only visible cells update the shown object, so a fogged cell keeps showing whatever
            // was there when it was last seen.
            if (cell.isVisible)
            {
                objectView.SetObject(cell.regionObject);
                if (cell.regionObject != null) cell.regionObject.SetIsInFog(false);
            }
            else
            {
                if (cell.regionObject != null) cell.regionObject.SetIsInFog(true);
            }

            var tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>();

            // Fades start only when the state differs from the stored one. The unexplored overlay
            // only fades out, while the fog fades either way.
            if (explored && !wasExplored) StartHideUnexploredCo();

            if (unfogged && !wasUnfogged) StartHideFogCo();
            else if (!unfogged && wasUnfogged) StartShowFogCo();

            wasUnfogged = unfogged;
            wasExplored = explored;

            await System.Threading.Tasks.Task.WhenAll(tasks);
        }
        
        private async void StartHideUnexploredCo()
        {
            await StartCoroutine(HideUnexploredCo());
        }
        
        private async void StartHideFogCo()
        {
            await StartCoroutine(HideFogCo());
        }
        
        private async void StartShowFogCo()
        {
            await StartCoroutine(ShowFogCo());
        }
        
        private IEnumerator HideUnexploredCo()
        {
            unexplored.gameObject.SetActive(true);
            float startAlpha = unexplored.color.a;
            float endAlpha = 0f;

            float t = 0;
            while (t < fadeTime)
            {
                t += Time.deltaTime;
                // t / fadeTime is clamped to 0..1 and eased. For example, with fadeTime 0.5 and t
                // = 0.25, p = SmoothOut(0.5), and alpha sits that fraction of the way from start
                // to end.
                float p = VoHelp.SmoothOut(Mathf.Clamp01(t / fadeTime));
                float a = Mathf.Lerp(startAlpha, endAlpha, p);
                unexplored.color = VoHelp.HardAlpha(unexplored.color, a);
                yield return null;
            }

            // Disabled once fully faded, matching what SetCell sets for explored cells.
            unexplored.gameObject.SetActive(false);
        }
        
        private IEnumerator HideFogCo()
        {
            animId++;
            int id = animId;
            
            fogOfWar.gameObject.SetActive(true);
            float startAlpha = fogOfWar.color.a;
            float endAlpha = 0f;

            float t = 0;
            while (t < fadeTime)
            {
                t += Time.deltaTime;
                float p = VoHelp.SmoothOut(Mathf.Clamp01(t / fadeTime));
                float a = Mathf.Lerp(startAlpha, endAlpha, p);
                fogOfWar.color = VoHelp.HardAlpha(fogOfWar.color, a);
                yield return null;
                // Checked after each yield, so a superseded fade stops before writing another
                // frame's alpha.
                if (id != animId) yield break;
            }

            fogOfWar.gameObject.SetActive(false);
        }
        
        private IEnumerator ShowFogCo()
        {
            animId++;
            int id = animId;
            
            fogOfWar.gameObject.SetActive(true);
            // Starting from the current alpha lets fog that was mid-fade-out turn around without a
            // jump, e.g. from 0.3 back up to 0.6.
            float startAlpha = fogOfWar.color.a;
            // Fog returns to 0.6 rather than full opacity, and the sprite stays active afterwards.
            float endAlpha = 0.6f;

            float t = 0;
            while (t < fadeTime)
            {
                t += Time.deltaTime;
                float p = VoHelp.SmoothOut(Mathf.Clamp01(t / fadeTime));
                float a = Mathf.Lerp(startAlpha, endAlpha, p);
                fogOfWar.color = VoHelp.HardAlpha(fogOfWar.color, a);
                yield return null;
                if (id != animId) yield break;
            }
        }

        private void OnChangeObject()
        {
            
            // Hidden cells ignore object changes and keep showing the last object seen.
            if (cell.isVisible)
            {
                objectView.SetObject(cell.regionObject);
            }
        }
    }
}
