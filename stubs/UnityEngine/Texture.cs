// Stand-in for the Unity engine (UnityEngine): textures (Texture, Texture2D, RenderTexture and their formats) as blank placeholders that keep their values.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1
    }

    public class Texture : Object
    {
        private int _width;
        private int _height;

        public virtual int width
        {
            get { return _width; }
            set { _width = value; }
        }

        public virtual int height
        {
            get { return _height; }
            set { _height = value; }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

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

        public bool LoadImage(byte[] data)
        {
            return data != null && data.Length > 0;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        public static RenderTexture active { get; set; }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }
}
