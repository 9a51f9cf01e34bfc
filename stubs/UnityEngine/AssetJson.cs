// Stand-in for the Unity engine (UnityEngine): the asset data of bundles and Resources, read from our own JSON format with the engine's serialization rule.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// One asset is a JSON object {"type": "&lt;full .NET type name, optional&gt;", "fields": {...}}. A ScriptableObject is
    /// filled from "fields" as the engine serializes: public fields and non-public [SerializeField] ones, by field name,
    /// never properties; nested [Serializable] classes and lists alike. A GameObject becomes a blank, inactive-in-scene
    /// prefab placeholder; a TextAsset takes "text"; a Texture takes "width"/"height"; other engine objects take their
    /// public properties from "fields".
    /// </summary>
    internal static class AssetJson
    {
        private sealed class FieldsOnlyResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType.IsArray
                    || (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>))
                    || Nullable.GetUnderlyingType(objectType) != null || objectType == typeof(decimal))
                {
                    return base.CreateContract(objectType);
                }
                return CreateObjectContract(objectType);
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (Cloner.IsSerialized(field))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        private static readonly JsonSerializer _unitySerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnlyResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        });

        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        public static Type FindType(string fullName)
        {
            lock (_types)
            {
                if (_types.TryGetValue(fullName, out Type found))
                {
                    return found;
                }
                found = Type.GetType(fullName);
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = found ?? assembly.GetType(fullName);
                }
                _types[fullName] = found;
                return found;
            }
        }

        /// <summary>The asset's own type: its "type", else the requested type when it can be made, else a GameObject.</summary>
        public static Type TypeOf(JObject entry, Type requested)
        {
            string typeName = (string)entry["type"];
            if (!string.IsNullOrEmpty(typeName))
            {
                Type found = FindType(typeName);
                if (found == null)
                {
                    Debug.LogError("Asset type not found: " + typeName);
                }
                return found;
            }
            if (requested != null && requested != typeof(Object) && !requested.IsAbstract)
            {
                return requested;
            }
            return requested == null || requested == typeof(Object) ? typeof(GameObject) : null;
        }

        /// <summary>Builds the asset; null when it can't be made or isn't of the requested type.</summary>
        public static Object Build(string name, JObject entry, Type requested)
        {
            Type type = TypeOf(entry, requested);
            if (type == null || (requested != null && !requested.IsAssignableFrom(type)) || !typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            JObject fields = entry["fields"] as JObject ?? new JObject();
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateLoaded(type, loaded =>
                {
                    using (JsonReader reader = fields.CreateReader())
                    {
                        _unitySerializer.Populate(reader, loaded);
                    }
                });
            }
            else if (type == typeof(GameObject))
            {
                asset = GameObject.CreatePrefab(name);
            }
            else if (type == typeof(TextAsset))
            {
                asset = new TextAsset((string)fields["text"] ?? string.Empty);
            }
            else if (typeof(Texture).IsAssignableFrom(type))
            {
                asset = new Texture2D((int?)fields["width"] ?? 8, (int?)fields["height"] ?? 8, TextureFormat.RGB24, false);
            }
            else if (type == typeof(Material))
            {
                asset = new Material(Shader.Find((string)fields["shader"] ?? "Diffuse"));
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
                JsonConvert.PopulateObject(fields.ToString(), asset);
            }
            if (asset != null)
            {
                asset.name = name;
            }
            return asset;
        }
    }
}
