/*
 * Keeps three lookup tables for asset bundles: original path to mapped bundle path, original path
 * to dependency paths, and bundle path to version, checksum and size. The tables live in
 * serialized fields of a ScriptableObject, so they are stored with the asset. The clone and add
 * methods change them only while the application is not playing, so they are filled in outside
 * play mode. At runtime the get methods only read them, and each returns an empty or zero value
 * for a key that is missing. Awake must run first so that the tables are not null.
 */
using Game.Core.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Core.Asset
{
    /// <summary>
    /// 這是個將Assetbundle中的一些相關資訊存起來的類別，像是依賴路徑的資訊、mapping路徑的資訊以及每個Assetbundle檔案的資訊
    /// </summary>
    public class AssetBundleHolder : ScriptableObject
    {
        /// <summary>
        /// 原始路徑對到Assetbundle路徑的字典
        /// </summary>
        [NonEditableField]
        [SerializeField]
        private SerializableDicOfStringString _mappingPathSerializeDic = null;

        /// <summary>
        /// 原始路徑對到依賴路徑列表的字典
        /// </summary>
        [SerializeField]
        [NonEditableField]
        private SerializableDicOfStringStringList _dependencyFileSerializeDic = null;

        /// <summary>
        /// assetbundle 路徑對到assetbundle資訊的字典
        /// </summary>
        [SerializeField]
        [NonEditableField]
        private SerializableDicOfStringAssetBundleInfo _assetBundleVersionSerializeDic = null;

        /// <summary>
        /// 原始路徑對到Assetbundle路徑的字典
        /// </summary>
        public SerializableDicOfStringString MappingPathSerializeDic
        {
            get
            {
                return _mappingPathSerializeDic;
            }
        }

        /// <summary>
        /// 原始路徑對到依賴路徑列表的字典
        /// </summary>
        public SerializableDicOfStringStringList DependencyFileSerializeDic
        {
            get
            {
                return _dependencyFileSerializeDic;
            }
        }

        /// <summary>
        /// assetbundle 路徑對到assetbundle資訊的字典
        /// </summary>
        public SerializableDicOfStringAssetBundleInfo AssetBundleVersionSerializeDic
        {
            get
            {
                return _assetBundleVersionSerializeDic;
            }
        }

        /// <summary>
        /// 複製holder的資料內容
        /// </summary>
        /// <param name="holder"></param>
        public void Clone(AssetBundleHolder holder)
        {
            // When Application.isPlaying is true, the call does nothing, so play mode never
            // changes the stored tables.
            if (Application.isPlaying)
            {
                return;
            }

            // The other holder's three table values are assigned directly, not rebuilt entry by
            // entry. Any table that holder has not created is taken over as null.
            _mappingPathSerializeDic = holder._mappingPathSerializeDic;
            _dependencyFileSerializeDic = holder.DependencyFileSerializeDic;
            _assetBundleVersionSerializeDic = holder.AssetBundleVersionSerializeDic;
        }

        /// <summary>
        /// 紀錄額外用Mapping功能中指定載入不同Assetbundle的路徑
        /// </summary>
        /// <param name="file"></param>
        /// <param name="abdFile"></param>
        public void AddMappingPath(string file, string abdFile)
        {
            if (Application.isPlaying)
            {
                return;
            }

            // The indexer overwrites an earlier mapping for the same file, so the last call wins.
            _mappingPathSerializeDic[file] = abdFile;
        }

        /// <summary>
        /// 紀錄依賴路徑
        /// </summary>
        /// <param name="file"></param>
        /// <param name="abdfile"></param>
        public void AddDependencyFile(string file, string abdfile)
        {
            if (Application.isPlaying)
            {
                return;
            }

            // The list for a file is created on its first dependency, so the indexing below never
            // finds a missing key.
            if (!_dependencyFileSerializeDic.ContainsKey(file))
            {
                _dependencyFileSerializeDic[file] = new SerializableDoubleListOfString();
            }

            // Duplicates are skipped. Adding ("a", "b") twice leaves one entry "b" under "a".
            if (!_dependencyFileSerializeDic[file].Contains(abdfile))
            {
                _dependencyFileSerializeDic[file].Add(abdfile);
            }
        }

        /// <summary>  
        /// 紀錄Assetbundle的資訊
        /// </summary>
        /// <param name="version"></param>
        /// <param name="checksum"></param>
        public void AddAssetbundleVersion(string abdFile, int version, uint checksum, int size)
        {
            if (Application.isPlaying)
            {
                return;
            }

            // A new info object replaces any earlier one for this bundle path. The uint checksum
            // is passed to AssetBundleInfo, which keeps it as an int and returns it as a uint.
            _assetBundleVersionSerializeDic[abdFile] = new AssetBundleInfo(version, checksum, size);
        }

        /// <summary>
        /// 取得那個檔案經過mapping過後的路徑，如果沒有的話會回傳空字串
        /// </summary>
        /// <param name="file"></param>
        public string GetMappingPath(string file)
        {
            return _mappingPathSerializeDic.ContainsKey(file) ? _mappingPathSerializeDic[file] : string.Empty;
        }

        /// <summary>
        /// 取得那個檔案的依賴路徑，如果沒有的話會回傳一個空的List
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public List<string> GetDependencyFile(string file)
        {
            // The result is a new List built from the stored entries, so a caller that adds to or
            // clears it does not change the holder.
            return _dependencyFileSerializeDic.ContainsKey(file) ? new List<string>(_dependencyFileSerializeDic[file].List) : new List<string>();
        }

        /// <summary>
        /// 取得那個Assetbundle的資訊，如果沒有的話會回傳一個0版的資訊
        /// </summary>
        /// <param name="abdFile"></param>
        /// <returns></returns>
        public AssetBundleInfo GetAssetBundleInfo(string abdFile)
        {
            // A missing bundle gets a fresh info built with the empty constructor, whose version,
            // checksum and size are all 0. A found bundle returns the stored instance itself.
            return _assetBundleVersionSerializeDic.ContainsKey(abdFile) ? _assetBundleVersionSerializeDic[abdFile] : new AssetBundleInfo();
        }

        /// <summary>
        /// show all data
        /// </summary>
        public void ShowAllData()
        {
            // Each table goes into its own Debug.Log call, with one line per entry appended to a
            // header. File size is not printed.
            string message = "[Mapping Path]";
            foreach (var item in _mappingPathSerializeDic)
            {
                string temp = string.Format("\n Original file path = {0}, map path = {1}", item.Key, item.Value);
                message += temp;
            }
            Debug.Log(message);

            message = "[Dependency]";
            foreach (var item in _dependencyFileSerializeDic)
            {
                string temp = string.Empty;
                // A file with three dependencies adds three lines, each repeating the file path. A
                // file with an empty list adds nothing under the header.
                for (int i = 0; i < item.Value.Count; i++)
                {
                    temp += string.Format("\n file path = {0}, dependency path = {1}", item.Key, item.Value[i]);
                }
                message += temp;
            }
            Debug.Log(message);

            message = "[AssetBundleInfo]";
            foreach (var item in _assetBundleVersionSerializeDic)
            {
                string temp = string.Format("\n abd path = {0}, version = {1}, checksum = {2}", item.Key, item.Value.Version, item.Value.Checksum);
                message += temp;
            }
            Debug.Log(message);

        }

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            // Each table is created empty only if it is still null, so tables already loaded from
            // the serialized asset are kept.
            if (_mappingPathSerializeDic == null)
            {
                _mappingPathSerializeDic = new SerializableDicOfStringString();
            }

            if (_dependencyFileSerializeDic == null)
            {
                _dependencyFileSerializeDic = new SerializableDicOfStringStringList();
            }

            if (_assetBundleVersionSerializeDic == null)
            {
                _assetBundleVersionSerializeDic = new SerializableDicOfStringAssetBundleInfo();
            }
        }

    }
}
