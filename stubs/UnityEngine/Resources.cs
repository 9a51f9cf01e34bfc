// Stand-in for the Unity engine (UnityEngine): Resources, assets read from <EngineHost.DataPath>/Resources/<path>.json (one asset per file, the format of AssetJson).
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The asset at path (no extension, relative to Resources); null when there is no such file, as the engine does.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(EngineHost.DataPath, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            try
            {
                JObject entry = JObject.Parse(File.ReadAllText(file));
                return AssetJson.Build(Path.GetFileName(path), entry, systemTypeInstance == typeof(Object) ? null : systemTypeInstance);
            }
            catch (JsonException e)
            {
                Debug.LogError("Resources.Load: '" + file + "' can't be read: " + e.Message);
                return null;
            }
        }

        /// <summary>Looks up the asset path (with its extension) by the same rule: Resources/&lt;path&gt;.json.</summary>
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            Object asset = Load(assetPath, type);
            if (asset != null)
            {
                asset.name = Path.GetFileNameWithoutExtension(assetPath);
            }
            return asset;
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            return LoadAssetAtPath(assetPath, typeof(T)) as T;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
