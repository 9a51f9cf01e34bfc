using System;

namespace Game.Core.Asset
{
    /// <summary>
    /// 紀錄辨識檔案的格式
    /// </summary>
    [Serializable]
    public class AssetUri
    {
        private string _address;
        private string _fileName;
        private Type _type;
        private string _fileExt;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="address"></param>
        /// <param name="filename"></param>
        /// <param name="type"></param>
        public AssetUri(string address, string filename, Type type)
        {
            _address = address;
            _fileName = filename;
            _type = type;
            // Without an extension argument the extension is the empty string, not null.
            _fileExt = string.Empty;
        }

        /// <param name="address"></param>
        /// <param name="filename"></param>
        /// <param name="type"></param>
        public AssetUri(string address, string filename, Type type, string ext)
        {
            _address = address;
            _fileName = filename;
            _type = type;
            _fileExt = ext;
        }


        /// <summary>
        /// get address
        /// </summary>
        public string Address
        {
            get { return _address; }
        }

        /// <summary>
        /// get filename
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// get type
        /// </summary>
        public Type FileType
        {
            get { return _type; }
        }

        public string FileExt
        {
            get { return _fileExt; }
        }

        /// <summary>
        /// description asset uri to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The extension is left out, so two uris that differ only in extension give the same
            // text; the type prints as its Type.ToString(), e.g. "UnityEngine.Texture2D".
            return string.Format("{0}_{1}_{2}", Address, FileName, FileType);
        }
    }
}
