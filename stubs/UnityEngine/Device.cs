// Stand-in for the Unity engine (UnityEngine): the device (SystemInfo, Caching, Handheld and FullScreenMovieControlMode, LayerMask, WebCamTexture and WebCamDevice).
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>A fresh id the first time, kept in &lt;EngineHost.DataPath&gt;/device-id after that.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(EngineHost.DataPath, "device-id");
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(file).Trim();
            }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>In megabytes.</summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }

    public static class Caching
    {
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
    }

    public enum FullScreenMovieControlMode
    {
        CancelOnInput
    }

    public static class Handheld
    {
        /// <summary>No movie is shown: logged, and it returns at once.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }
    }

    public struct LayerMask
    {
        private static readonly string[] _names = new string[32];

        /// <summary>The layers are the engine's built-in ones, then any other name takes the next free slot from 8 on.</summary>
        public static int NameToLayer(string layerName)
        {
            lock (_names)
            {
                string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
                for (int i = 0; i < builtIn.Length; i++)
                {
                    if (builtIn[i] == layerName)
                    {
                        return i;
                    }
                }
                for (int i = 8; i < _names.Length; i++)
                {
                    if (_names[i] == null)
                    {
                        _names[i] = layerName;
                    }
                    if (_names[i] == layerName)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }
    }

    public struct WebCamDevice
    {
    }

    /// <summary>There is no camera here: no devices.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            get { return new WebCamDevice[0]; }
        }
    }
}
