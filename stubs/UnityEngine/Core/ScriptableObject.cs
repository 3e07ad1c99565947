// Stand-in for Unity's API: ScriptableObject, an asset that gets Awake and OnEnable when it is created
// (while a scene is being built, after the builder has set its fields).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = type.Name;
            Engine.AssetCreated(asset);
            return asset;
        }
    }
}
