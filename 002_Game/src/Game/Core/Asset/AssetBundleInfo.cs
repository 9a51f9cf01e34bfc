using System;
using UnityEngine;


namespace Game.Core.Asset
{
    /// <summary>
    /// Descript about assetbundle info, we save the data about version and crc and file size on here.
    /// </summary>
    [Serializable]
    public sealed class AssetBundleInfo
    {
        /// <summary>
        /// version number
        /// </summary>
        [SerializeField]
        private int _version = 0;

        /// <summary>
        /// crc
        /// </summary>
        [SerializeField]
        private int _checksum = 0;

        /// <summary>
        /// file size
        /// </summary>
        [SerializeField]
        private int _fileSize = 0;

        /// <summary>
        /// constructor
        /// </summary>
        public AssetBundleInfo()
        {
            _checksum = 0;
            _version = 0;
            _fileSize = 0;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="version"></param>
        /// <param name="checksum"></param>
        public AssetBundleInfo(int version, uint checksum) : this(version, checksum, 0)
        {

        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="version"></param>
        /// <param name="checksum"></param>
        public AssetBundleInfo(int version, uint checksum, int size)
        {
            // The unsigned checksum is stored in an int field by reinterpreting its bits, so
            // values above int.MaxValue show as negative in the serialized data; the Checksum
            // getter casts back and returns the original value, e.g. 4294967295 is kept as -1.
            _checksum = (int)checksum;
            _version = version;
            _fileSize = size;
        }

        /// <summary>
        /// descript checksum
        /// </summary>
        public uint Checksum
        {
            get { return (uint)_checksum; }
        }

        /// <summary>
        /// descript version
        /// </summary>
        public int Version
        {
            get { return _version; }
        }

        /// <summary>
        /// descript file size
        /// </summary>
        public int FileSize
        {
            get { return _fileSize; }
        }

    }
}
