// Stand-in for the Unity engine (UnityEngine): RenderSettings, FogMode, LightmapSettings and LightmapData; kept values only.
namespace UnityEngine
{
    public enum FogMode
    {
        Linear,
        Exponential,
        ExponentialSquared
    }

    /// <summary>
    /// Only keeps the values; unlike Unity, setting them changes no fog or lighting.
    /// </summary>
    public static class RenderSettings
    {
        public static bool fog { get; set; }

        public static Color fogColor { get; set; }

        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;

        public static float fogDensity { get; set; }

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; } = 300f;

        public static Color ambientLight { get; set; }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }

        public Texture2D lightmapNear { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }
}
