using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.AssetManagement
{
    /// <summary>
    /// Loads addressable assets and counts them per group, so callers can wait until every load
    /// of a group (and its callback) has finished.
    /// </summary>
    public class BBAssetManager
    {
        private static BBAssetManager instance;

        /// <summary>
        /// Created on first use. A new instance is made when the main-thread
        /// SynchronizationContext changes (the engine was reset), so no stale loads are waited on.
        /// </summary>
        public static BBAssetManager I
        {
            get
            {
                var current = SynchronizationContext.Current;
                if (instance == null || (current != null && instance.context != current))
                {
                    instance = new BBAssetManager();
                }
                return instance;
            }
        }

        private class GroupState
        {
            public int pending;
            public int loadedSinceWait;
            public readonly List<TaskCompletionSource<int>> waiters = new List<TaskCompletionSource<int>>();
        }

        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly Dictionary<BBAssetGroup, GroupState> groups = new Dictionary<BBAssetGroup, GroupState>();

        #region Loading
        /// <summary>
        /// Loads an asset. A failed load logs an error and returns null (as Addressables does).
        /// </summary>
        public async Task<T> Load<T>(AssetReference reference, BBAssetGroup group, string label = null)
            where T : UnityEngine.Object
        {
            var state = BeginLoad(group);
            var asset = await LoadAsset<T>(reference, label);
            EndLoad(state, asset != null);
            return asset;
        }

        /// <summary>
        /// Loads an asset and passes it to onLoaded. The group counts the load as done only after
        /// onLoaded has run. onLoaded is not called when the load fails.
        /// </summary>
        public async Task Load<T>(AssetReference reference, Action<T> onLoaded, BBAssetGroup group, string label)
            where T : UnityEngine.Object
        {
            var state = BeginLoad(group);
            var asset = await LoadAsset<T>(reference, label);
            if (asset != null)
            {
                onLoaded(asset);
            }
            EndLoad(state, asset != null);
        }
        #endregion

        #region Instantiating
        /// <summary>
        /// Loads a prefab, instantiates it at the root and returns its T component (null on failure).
        /// </summary>
        public async Task<T> Instantiate<T>(AssetReference reference, BBAssetGroup group, string label = null)
            where T : Component
        {
            var prefab = await Load<GameObject>(reference, group, label);
            return prefab == null ? null : Spawn<T>(prefab, null);
        }

        /// <summary>
        /// Loads a prefab, instantiates it under parent (root when null) and passes its T component
        /// to onCreated. The group counts the load as done only after onCreated has run.
        /// </summary>
        public Task Instantiate<T>(AssetReference reference, Action<T> onCreated, BBAssetGroup group, Transform parent = null)
            where T : Component
        {
            var label = $"prefab with {typeof(T).Name}";
            return Load<GameObject>(reference, prefab =>
            {
                onCreated(Spawn<T>(prefab, parent));
            }, group, label);
        }

        private static T Spawn<T>(GameObject prefab, Transform parent) where T : Component
        {
            var instance = parent != null
                ? UnityEngine.Object.Instantiate(prefab, parent, false)
                : UnityEngine.Object.Instantiate(prefab);
            return instance.GetComponent<T>();
        }
        #endregion

        #region Waiting
        /// <summary>
        /// Completes once no load of the group is pending (loads queued while waiting included)
        /// and returns how many loads of the group succeeded since the last wait.
        /// </summary>
        public Task<int> WaitUntilLoaded(BBAssetGroup group)
        {
            var state = GetState(group);
            if (state.pending == 0)
            {
                return Task.FromResult(TakeCount(state));
            }

            var waiter = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            state.waiters.Add(waiter);
            return waiter.Task;
        }

        /// <summary>Completes once no load of any group is pending.</summary>
        public async Task WaitUntilAllLoaded()
        {
            while (true)
            {
                BBAssetGroup? busy = null;
                foreach (var pair in groups)
                {
                    if (pair.Value.pending > 0)
                    {
                        busy = pair.Key;
                        break;
                    }
                }

                if (busy == null)
                {
                    return;
                }

                await WaitUntilLoaded(busy.Value);
            }
        }
        #endregion

        private GroupState GetState(BBAssetGroup group)
        {
            if (!groups.TryGetValue(group, out var state))
            {
                state = new GroupState();
                groups.Add(group, state);
            }
            return state;
        }

        private GroupState BeginLoad(BBAssetGroup group)
        {
            var state = GetState(group);
            state.pending++;
            return state;
        }

        private void EndLoad(GroupState state, bool succeeded)
        {
            state.pending--;
            if (succeeded)
            {
                state.loadedSinceWait++;
            }

            if (state.pending > 0 || state.waiters.Count == 0)
            {
                return;
            }

            var count = TakeCount(state);
            var waiters = state.waiters.ToArray();
            state.waiters.Clear();
            foreach (var waiter in waiters)
            {
                waiter.TrySetResult(count);
            }
        }

        private static int TakeCount(GroupState state)
        {
            var count = state.loadedSinceWait;
            state.loadedSinceWait = 0;
            return count;
        }


        private static async Task<T> LoadAsset<T>(AssetReference reference, string label) where T : UnityEngine.Object
        {
            var what = string.IsNullOrEmpty(label) ? typeof(T).Name : label;

            try
            {
                return await Addressables.LoadAssetAsync<T>(reference.RuntimeKey).Task;
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to load {what} (key {reference.RuntimeKey}): {e.Message}");
                return null;
            }
        }
    }
}
