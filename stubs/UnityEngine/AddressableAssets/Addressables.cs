// Stand-in for Unity's API: Addressables.LoadAssetAsync<T>(key).WaitForCompletion(). A VisualTreeAsset key
// is the path of a UXML file under the asset root (the build output); a Sprite or Texture2D key gives a
// blank placeholder named by its key (the game's images are not part of this project). Loads complete at once.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UIElements;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        private readonly TObject result;

        internal AsyncOperationHandle(TObject result) { this.result = result; }

        public TObject WaitForCompletion() => result;
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var path = key?.ToString();
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("Addressables: empty key");
            object asset;
            if (typeof(TObject) == typeof(VisualTreeAsset)) asset = VisualTreeAsset.Load(path);
            else if (typeof(TObject) == typeof(Sprite)) asset = PlaceholderSprite(path);
            else if (typeof(TObject) == typeof(Texture2D)) asset = PlaceholderSprite(path).texture;
            else throw new ArgumentException($"Addressables: no {typeof(TObject).Name} asset at key {path}");
            return new AsyncOperationHandle<TObject>((TObject)asset);
        }

        private static Sprite PlaceholderSprite(string key)
        {
            if (!sprites.TryGetValue(key, out var sprite)) sprites[key] = sprite = Sprite.Create(key);
            return sprite;
        }
    }
}
