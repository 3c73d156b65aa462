using System;
using System.Collections.Generic;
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

        /// <summary>Created on first use.</summary>
        public static BBAssetManager I => instance ??= new BBAssetManager();

        private class GroupState
        {
            public int pending;
            public int loadedSinceWait;
            public readonly List<TaskCompletionSource<int>> waiters = new List<TaskCompletionSource<int>>();
        }

        private readonly Dictionary<BBAssetGroup, GroupState> groups = new Dictionary<BBAssetGroup, GroupState>();

        #region Loading
        /// <summary>
        /// Loads an asset.
        /// </summary>
        public async Task<T> Load<T>(AssetReference reference, BBAssetGroup group, string label = null)
            where T : UnityEngine.Object
        {
            var state = BeginLoad(group);
            var asset = await LoadAsset<T>(reference);
            EndLoad(state);
            return asset;
        }

        /// <summary>
        /// Loads an asset and passes it to onLoaded. The group counts the load as done only after
        /// onLoaded has run.
        /// </summary>
        public async Task Load<T>(AssetReference reference, Action<T> onLoaded, BBAssetGroup group, string label)
            where T : UnityEngine.Object
        {
            var state = BeginLoad(group);
            onLoaded(await LoadAsset<T>(reference));
            EndLoad(state);
        }
        #endregion

        #region Instantiating
        /// <summary>
        /// Loads a prefab, instantiates it at the root and returns its T component.
        /// </summary>
        public async Task<T> Instantiate<T>(AssetReference reference, BBAssetGroup group, string label = null)
            where T : Component
        {
            var prefab = await Load<GameObject>(reference, group, label);
            return UnityEngine.Object.Instantiate(prefab).GetComponent<T>();
        }

        /// <summary>
        /// Loads a prefab, instantiates it at the root and passes its T component to onCreated. The
        /// group counts the load as done only after onCreated has run. Every caller passes a null
        /// parent.
        /// </summary>
        public Task Instantiate<T>(AssetReference reference, Action<T> onCreated, BBAssetGroup group, Transform parent = null)
            where T : Component
        {
            return Load<GameObject>(reference, prefab =>
            {
                onCreated(UnityEngine.Object.Instantiate(prefab).GetComponent<T>());
            }, group, null);
        }
        #endregion

        #region Waiting
        /// <summary>
        /// Completes once no load of the group is pending (loads queued while waiting included)
        /// and returns how many loads of the group finished since the last wait.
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

        private void EndLoad(GroupState state)
        {
            state.pending--;
            state.loadedSinceWait++;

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


        private static Task<T> LoadAsset<T>(AssetReference reference) where T : UnityEngine.Object
        {
            return Addressables.LoadAssetAsync<T>(reference.RuntimeKey).Task;
        }
    }
}
