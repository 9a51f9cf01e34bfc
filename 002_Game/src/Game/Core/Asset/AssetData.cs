using UnityEngine;


namespace Game.Core.Asset
{
    /// <summary>
    /// 紀錄下載的資料，依下載類型不同，讓使用者自由使用不同內容
    /// </summary>
    public class AssetData
    {
        /// <summary>
        /// Holds whatever the loader produced; each typed getter below returns null when the stored
        /// object is not of that type instead of throwing.
        /// </summary>
        private object _obj;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="obj">object instance</param>
        /// <param name="uri">file name add type</param>
        public AssetData(object obj, string uri)
        {
            _obj = obj;
            // Expected in the "filename_type" form used for identifying the asset.
            Uri = uri;
        }

        /// <summary>
        /// 取得Unity Object
        /// </summary>
        public Object Asset
        {
            get
            {
                // This is UnityEngine.Object, because of the UnityEngine using; a string or byte[]
                // payload gives null here.
                return _obj as Object;
            }
        }

        /// <summary>
        /// 取得貼圖
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                return _obj as Texture2D;
            }
        }

        /// <summary>
        /// 取得字串
        /// </summary>
        public string Text
        {
            get
            {
                return _obj as string;
            }
        }

        /// <summary>
        /// 取得bytes
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                return _obj as byte[];
            }
        }

        /// <summary>
        /// get uri of asset ( contain file name, type, "filename_type" )
        /// </summary>
        /// <value></value>
        public string Uri {get; private set;}

    }
}
