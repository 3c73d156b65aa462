// Stand-in for the Addressables package: an in-memory catalogue the host fills; loads complete on the next frame.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(Task<TObject> task) { Task = task; }

        public Task<TObject> Task { get; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private sealed class Entry
        {
            public object key;
            public Object asset;
            public string[] labels;
        }

        private static readonly List<Entry> catalogue = new List<Entry>();

        /// Host hook: adds an asset under a key (and labels). Registered GameObjects should be assets (EngineLoop.MakeAsset).
        public static void Register(object key, Object asset, params string[] labels)
        {
            catalogue.RemoveAll(e => Equals(e.key, key));
            catalogue.Add(new Entry { key = key, asset = asset, labels = labels });
        }

        internal static void ResetCatalogue() => catalogue.Clear();

        private static bool Matches(Entry e, object key)
            => Equals(e.key, key) || key is string s && Array.IndexOf(e.labels, s) >= 0;

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var source = new TaskCompletionSource<TObject>();
            // A key that is not in the catalogue throws inside this frame callback and leaves the
            // task pending in this stub, unlike Addressables, which fails the operation with
            // InvalidKeyException.
            EngineLoop.AtFrame(Time.frameCount + 1, () => source.SetResult((TObject)(object)catalogue.Find(e => Equals(e.key, key)).asset));
            return new AsyncOperationHandle<TObject>(source.Task);
        }

        /// Every asset under the key or label (the game passes no callback).
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            // The callback is never called in this stub, unlike Addressables, which calls it once
            // for each loaded asset.
            var source = new TaskCompletionSource<IList<TObject>>();
            EngineLoop.AtFrame(Time.frameCount + 1, () =>
            {
                var found = new List<TObject>();
                foreach (var e in catalogue)
                {
                    if (Matches(e, key) && e.asset is TObject asset) found.Add(asset);
                }
                // With no match, this stub completes with an empty list, whereas Addressables
                // fails the operation with InvalidKeyException.
                source.SetResult(found);
            });
            return new AsyncOperationHandle<IList<TObject>>(source.Task);
        }
    }

    /// A serialized key to an addressable asset; RuntimeKey is the GUID.
    [Serializable]
    public class AssetReference
    {
        [SerializeField] protected internal string m_AssetGUID = "";

        public AssetReference(string guid) { m_AssetGUID = guid; }

        public object RuntimeKey => m_AssetGUID;
        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        public override string ToString() => $"[{m_AssetGUID}]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite(string guid) : base(guid) { }
    }
}
