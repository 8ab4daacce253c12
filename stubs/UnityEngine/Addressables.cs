// Stand-in for the game engine's Addressables (served from StandIn.AssetRegistry, filled by the game stand-ins) and the game's AssetOrDirectReference over it.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace StandIn
{
    public static class AssetRegistry
    {
        static readonly Dictionary<string, object> assets = new Dictionary<string, object>();
        public static void Register(string key, object asset) => assets[key] = asset;
        internal static object Get(object key) => key != null && assets.TryGetValue(key.ToString(), out var a) ? a : null;
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        public AsyncOperationHandle(TObject result) { Result = result; }
        public TObject Result { get; }
        public bool IsDone => true;
        public AsyncOperationStatus Status => Result != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        public TObject WaitForCompletion() => Result;
        /// <summary>
        /// Every handle here is already finished, so a Completed handler runs at once, inside the
        /// += itself, and removing a handler does nothing. Real Addressables loads asynchronously
        /// and calls the handler when the load ends.
        /// </summary>
        public event Action<AsyncOperationHandle<TObject>> Completed { add => value(this); remove { } }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => new AsyncOperationHandle<T>(AssetRegistry.Get(key) is T t ? t : default);
    }

    public class AssetReference
    {
        public AssetReference(string guid) { AssetGUID = guid; }
        public string AssetGUID { get; }
        public object RuntimeKey => AssetGUID;
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(AssetGUID);
    }

    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
    }
}

namespace RoR2.ContentManagement
{
    public class AssetOrDirectReference<T> where T : UnityEngine.Object
    {
        AssetReferenceT<T> reference;
        public bool loadOnAssigned;
        public event Action<T> onValidReferenceDiscovered;
        public T Result { get; private set; }
        public AssetReferenceT<T> address
        {
            get => reference;
            set
            {
                reference = value;
                if (loadOnAssigned && value != null && value.RuntimeKeyIsValid())
                    Addressables.LoadAssetAsync<T>(value.RuntimeKey).Completed += h =>
                    {
                        if (reference != value || h.Result == null) return;
                        Result = h.Result;
                        onValidReferenceDiscovered?.Invoke(h.Result);
                    };
            }
        }
        public void Reset()
        {
            reference = null;
            Result = null;
        }
    }
}
