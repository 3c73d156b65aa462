// Stand-in for the Addressables package: an in-memory catalogue the host fills; loads complete on the next frame.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class LoadOperation<T>
    {
        public readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();
        public T result;
        public AsyncOperationStatus status;
        public Action runNow;

        public bool isDone => status != AsyncOperationStatus.None;

        public void Succeed(T value)
        {
            if (isDone) return;
            result = value;
            status = AsyncOperationStatus.Succeeded;
            source.TrySetResult(value);
        }

        public void Fail(Exception e)
        {
            if (isDone) return;
            status = AsyncOperationStatus.Failed;
            Debug.LogException(e);
            source.TrySetException(e);
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly LoadOperation<TObject> op;

        internal AsyncOperationHandle(LoadOperation<TObject> op) { this.op = op; }

        public Task<TObject> Task => op.source.Task;

        /// Finishes the load now instead of on the next frame.
        public TObject WaitForCompletion()
        {
            if (!op.isDone) op.runNow();
            return op.result;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type) : base($"No Location found for Key={key}, Type={type}") { }
    }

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
            var op = new LoadOperation<TObject>();
            op.runNow = () =>
            {
                var entry = catalogue.Find(e => Equals(e.key, key));
                if (entry != null && entry.asset is TObject asset) op.Succeed(asset);
                else op.Fail(new InvalidKeyException(key, typeof(TObject)));
            };
            EngineLoop.AtFrame(Time.frameCount + 1, () => op.runNow());
            return new AsyncOperationHandle<TObject>(op);
        }

        /// Every asset under the key or label (the game passes no callback).
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var op = new LoadOperation<IList<TObject>>();
            op.runNow = () =>
            {
                var found = new List<TObject>();
                foreach (var e in catalogue)
                {
                    if (Matches(e, key) && e.asset is TObject asset) found.Add(asset);
                }
                if (found.Count == 0)
                {
                    op.Fail(new InvalidKeyException(key, typeof(TObject)));
                    return;
                }
                op.Succeed(found);
            };
            EngineLoop.AtFrame(Time.frameCount + 1, () => op.runNow());
            return new AsyncOperationHandle<IList<TObject>>(op);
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
