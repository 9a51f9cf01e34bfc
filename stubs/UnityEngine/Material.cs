// Stand-in for the Unity engine (UnityEngine): Material and Shader, kept values only.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find never gives null here: any name, known or not, yields a cached placeholder,
    /// unlike Unity, which returns null when no shader of that name is found.
    /// </summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        /// <summary>Every shader name is known here: the same placeholder each time.</summary>
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
            shader = source.shader;
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { _properties["_MainTex"] = value; }
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            _properties = new Dictionary<string, object>(source._properties);
            renderQueue = source.renderQueue;
        }

        /// <summary>Shaders carry no tags here: always the default.</summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue)
        {
            return defaultValue;
        }

        public void SetColor(string propertyName, Color value)
        {
            _properties[propertyName] = value;
        }

        public void SetFloat(string propertyName, float value)
        {
            _properties[propertyName] = value;
        }

        public void SetVector(string propertyName, Vector4 value)
        {
            _properties[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out object value) ? value as Texture : null;
        }
    }
}
