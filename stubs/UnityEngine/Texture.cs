// Stand-in for the Unity engine (UnityEngine): textures (Texture, Texture2D, RenderTexture and their formats) as blank placeholders that keep their size.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public class Texture : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        public void Apply()
        {
        }

        /// <summary>A placeholder has no pixels: an empty PNG stream.</summary>
        public byte[] EncodeToPNG()
        {
            return new byte[0];
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
    }
}
