/*
 * Only holds fog, ambient light and lightmap values set in the inspector, and exposes them
 * read-only.
 */
using UnityEngine;

namespace Game.Core.Scene
{
    /// <summary>
    /// The render settings and lightmaps of an environment prefab (battle field, gacha room,
    /// lesson room); SceneManager.SetRanderSettingAndLightMap puts them in force.
    /// </summary>
    public class SceneRenderSettingConfig : MonoBehaviour
    {
        [SerializeField]
        private bool _fog;

        [SerializeField]
        private Color _fogColor;

        [SerializeField]
        private FogMode _fogMode;

        /// <summary>
        /// Unity uses the density for the exponential fog modes and the start and end distances for
        /// linear fog.
        /// </summary>
        [SerializeField]
        private float _fogDensity;

        [SerializeField]
        private float _fogStartDistance;

        [SerializeField]
        private float _fogEndDistance;

        [SerializeField]
        private Color _ambientLight;

        /// <summary>
        /// The number of far maps sets the lightmap count. A null array clears the lightmaps.
        /// </summary>
        [SerializeField]
        private Texture2D[] _lightmapFar;

        /// <summary>
        /// Near maps pair with far maps by index and apply only where an index exists. With 3 far
        /// maps and 1 near map, only the first lightmap gets a near map.
        /// </summary>
        [SerializeField]
        private Texture2D[] _lightmapNear;

        public bool Fog { get { return _fog; } }
        public Color FogColor { get { return _fogColor; } }
        public FogMode FogMode { get { return _fogMode; } }
        public float FogDensity { get { return _fogDensity; } }
        public float FogStartDistance { get { return _fogStartDistance; } }
        public float FogEndDistance { get { return _fogEndDistance; } }
        public Color AmbientLight { get { return _ambientLight; } }
        public Texture2D[] LightmapFar { get { return _lightmapFar; } }
        public Texture2D[] LightmapNear { get { return _lightmapNear; } }
    }
}
