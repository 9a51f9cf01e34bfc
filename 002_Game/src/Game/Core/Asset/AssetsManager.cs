/*
 * Caches loaded objects and downloaded files by URI string and hands them to callbacks, asking
 * AssetsAgent to load or download only on a cache miss. On a miss the callback is queued under the
 * plain URI string, and the agent's finish callback stores the result and drains that queue. An
 * entry lives in a used cache while it is referenced. Once its reference count drops to zero it
 * moves to an unused cache, stamped with the time it left. UnloadUnusedAssets purges stale unused
 * entries and then asks the engine to free memory. The dictionaries are created in Awake, so no
 * call may come before it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game.Core.Common;

namespace Game.Core.Asset
{
    public class AssetsManager : SingletonBase<AssetsManager>
    {
        public delegate void CbGetObjectOrGetFile(AssetData assetData, AssetException assetException, object[] args);

        /// <summary>
        /// Loaded objects are keyed as "uri_version" with the bundle version, and downloaded files
        /// by the plain URI string.
        /// </summary>
        private Dictionary<string, AssetCacheData> _usedassetsCache;
        private Dictionary<string, UnusedAsset> _unusedAssetsCache;

        /// <summary>
        /// Pending callbacks, keyed by the plain URI string even for objects whose cache key
        /// carries a version; an entry is removed once the finish callback has run it.
        /// </summary>
        private Dictionary<string, GetObjectOrGetFileCbsAndArgs> _getObjOrGetFile2Cbs;
        /// <summary>
        /// A missing key counts as zero references.
        /// </summary>
        private Dictionary<string, int> _assetRefCount;

        public AssetsManager()
        { }

        public void GetDownloadFile(AssetUri assetUri, CbGetObjectOrGetFile cb, params object[] args)
        {
            // A cache hit, or an empty file name or address, has already answered the callback, so
            // no request is sent.
            if (GetObjectFromCache(true, assetUri, cb, args))
                return;

            string key = assetUri.ToString();
            if (!_getObjOrGetFile2Cbs.ContainsKey(key))
            {
                _getObjOrGetFile2Cbs[key] = new GetObjectOrGetFileCbsAndArgs();
            }
            _getObjOrGetFile2Cbs[key].Add(cb, args);

            // The URI travels in args so CbDoDownloadFileFinish can rebuild the key and find the
            // queued callbacks.
            AssetsAgent.Instance.DownloadFileRequest(assetUri.Address, assetUri.FileName, assetUri.FileType, CbDoDownloadFileFinish, new object[] { assetUri });
        }

        public void GetObject(AssetUri assetUri, CbGetObjectOrGetFile cb, params object[] args)
        {
            if (GetObjectFromCache(false, assetUri, cb, args))
                return;

            LoadObject(assetUri, cb, args);
        }

        public void IncreaseAssetRefCount(AssetData assetData)
        {
            IncreaseAssetRefCount(assetData.Uri);
        }

        /// <summary>
        /// An entry found only in the unused cache is first moved back to the used cache, so
        /// referencing it cancels its pending purge. The count then starts at 1 or goes up by one.
        /// A URI in neither cache only logs a warning.
        /// </summary>
        public void IncreaseAssetRefCount(string assetUri)
        {
            if (!_usedassetsCache.ContainsKey(assetUri) && !_unusedAssetsCache.ContainsKey(assetUri))
            {
                TitanUtil.Log.Warn("Increase asset({0}) ref count error, beacuse it is not in cache.", assetUri);
                return;
            }

            if (_unusedAssetsCache.ContainsKey(assetUri))
            {
                UnusedAsset cacheDate = _unusedAssetsCache[assetUri];
                _usedassetsCache[assetUri] = cacheDate.AssetCacheData;
                _unusedAssetsCache[assetUri] = null;
                _unusedAssetsCache.Remove(assetUri);
            }

            if (_assetRefCount.ContainsKey(assetUri))
            {
                _assetRefCount[assetUri]++;
            }
            else
            {
                _assetRefCount[assetUri] = 1;
            }
        }


        public void DecreaseAssetRefCount(AssetData assetData)
        {
            DecreaseAssetRefCount(assetData.Uri);
        }

        /// <summary>
        /// Only the used cache is checked. When the count falls from 1 to 0, the count is dropped
        /// and the entry moves to the unused cache with the current time. A count going from 2 to 1
        /// is simply stored. An entry with no recorded count is logged and moved to the unused
        /// cache at once.
        /// </summary>
        public void DecreaseAssetRefCount(string assetUri)
        {
            if (!_usedassetsCache.ContainsKey(assetUri))
            {
                TitanUtil.Log.Warn("Decrease asset({0}) ref count error, beacuse it is not in cache.", assetUri);
                return;
            }

            if (_assetRefCount.ContainsKey(assetUri))
            {
                int newRef = _assetRefCount[assetUri];
                newRef--;
                if (newRef <= 0)
                {
                    _assetRefCount.Remove(assetUri);

                    // 从使用缓冲信息移到未使用缓冲里
                    AssetCacheData cacheData = _usedassetsCache[assetUri];
                    _usedassetsCache[assetUri] = null;
                    _usedassetsCache.Remove(assetUri);
                    _unusedAssetsCache[assetUri] = new UnusedAsset(cacheData);
                }
                else
                {
                    _assetRefCount[assetUri] = newRef;
                }
            }
            else
            {
                TitanUtil.Log.Error("The asset({0}) is not record ref count.", assetUri);
                
                AssetCacheData cacheData = _usedassetsCache[assetUri];
                _usedassetsCache[assetUri] = null;
                _usedassetsCache.Remove(assetUri);
                _unusedAssetsCache[assetUri] = new UnusedAsset(cacheData);
            }
        }


        public void EnforceReleaseAsset(AssetData assetData)
        {
            EnforceReleaseAsset(assetData.Uri);
        }

        /// <summary>
        /// Each slot is emptied while ReleaseObject runs and restored if it returns false, so only
        /// object types that ReleaseObject handles leave the caches. A released used entry also
        /// loses its reference count. Both caches are checked.
        /// </summary>
        public void EnforceReleaseAsset(string assetUri)
        {
            if (_usedassetsCache.ContainsKey(assetUri))
            {
                AssetCacheData asset = _usedassetsCache[assetUri];
                _usedassetsCache[assetUri] = null;
                if (ReleaseObject(asset.Asset as UnityEngine.Object))
                {
                    _usedassetsCache.Remove(assetUri);

                    if (_assetRefCount.ContainsKey(assetUri))
                    {
                        _assetRefCount.Remove(assetUri);
                    }
                }
                else
                {
                    _usedassetsCache[assetUri] = asset;
                }
            }

            if (_unusedAssetsCache.ContainsKey(assetUri))
            {
                UnusedAsset asset = _unusedAssetsCache[assetUri];
                _unusedAssetsCache[assetUri] = null;
                if (ReleaseObject(asset.AssetCacheData.Asset as UnityEngine.Object))
                {
                    _unusedAssetsCache.Remove(assetUri);
                }
                else
                {
                    _unusedAssetsCache[assetUri] = asset;
                }
            }
        }


        public int GetAssetRefCount(AssetData assetData)
        {
            return GetAssetRefCount(assetData.Uri);
        }

        /// <summary>
        /// Returns 0 for an asset outside the used cache even if a count is recorded, and also for
        /// a cached asset without a count.
        /// </summary>
        public int GetAssetRefCount(string assetUri)
        {
            if (!_usedassetsCache.ContainsKey(assetUri))
            {
                return 0;
            }

            if (!_assetRefCount.ContainsKey(assetUri))
            {
                return 0;
            }

            return _assetRefCount[assetUri];
        }


        /// <summary>
        /// Works in two phases. First, used entries with no positive count move to the unused
        /// cache; then unused entries idle for at least unusedAssetLifeTime are dropped. With a
        /// lifetime of 7 seconds, an entry moved at 100 s is dropped by any call at 107 s or later.
        /// Engine unload and garbage collection run only when something was dropped or enforeUnload
        /// is set.
        /// </summary>
        public void UnloadUnusedAssets(bool enforeUnload = false)
        {
            // The keys are copied because the loop removes entries from the dictionary it reads.
            List<string> assetsKeys = new List<string>(_usedassetsCache.Keys);
            for (int i = 0; i < assetsKeys.Count; i++)
            {
                string key = assetsKeys[i];
                if (!_assetRefCount.ContainsKey(key) || _assetRefCount[key] <= 0)
                {
                    // 从使用缓冲信息移到未使用缓冲里
                    AssetCacheData cacheData = _usedassetsCache[key];
                    _usedassetsCache[key] = null;
                    _usedassetsCache.Remove(key);
                    _unusedAssetsCache[key] = new UnusedAsset(cacheData);
                }
            }

            // Expired keys are gathered first, because removing them inside the foreach would
            // break the enumeration.
            List<string> realUnloadAssetsKey = new List<string>();
            foreach (KeyValuePair<string, UnusedAsset> pair in _unusedAssetsCache)
            {
                if ((Time.realtimeSinceStartup - pair.Value.UnusedTime) >= AssetDefine.unusedAssetLifeTime)
                {
                    realUnloadAssetsKey.Add(pair.Key);
                }
            }

            int removeCount = 0;
            for (int i = 0; i < realUnloadAssetsKey.Count; i++)
            {
                _unusedAssetsCache[realUnloadAssetsKey[i]] = null;
                _unusedAssetsCache.Remove(realUnloadAssetsKey[i]);
                removeCount++;
            }

            if (enforeUnload || removeCount > 0) //有资源被删除了
            {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Types are matched exactly with GetType, so subclasses fall through to false. A
        /// GameObject counts only when it carries a UIAtlas: its main texture is unloaded, plus the
        /// alpha-mask texture when the material has an _AlphaMask tag ("Nothing" is the default
        /// GetTag returns for a missing tag). Audio clips, audio sources and textures are unloaded
        /// directly. Anything else returns false and stays cached.
        /// </summary>
        public bool ReleaseObject(UnityEngine.Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj.GetType() == typeof(GameObject))
            {
                GameObject tempGameObj = obj as GameObject;
                UIAtlas _Atlas = tempGameObj.GetComponent<UIAtlas>();
                if (_Atlas != null)
                {
                    Resources.UnloadAsset(_Atlas.spriteMaterial.GetTexture("_MainTex"));
                    string _AlphaMask = _Atlas.spriteMaterial.GetTag("_AlphaMask", true, "Nothing");
                    if (_AlphaMask != "Nothing")
                    {
                        Resources.UnloadAsset(_Atlas.spriteMaterial.GetTexture("_AlphaMask"));
                    }
                    return true;
                }
            }
            else
            {
                if (obj.GetType() == typeof(AudioClip) || obj.GetType() == typeof(AudioSource))
                {
                    Resources.UnloadAsset(obj);
                    return true;
                }

                if (obj.GetType() == typeof(Texture) || obj.GetType() == typeof(Texture2D))
                {
                    Resources.UnloadAsset(obj);
                    return true;
                }
            }

            return false;
        }

        public void ClearAllAsset()
        {
            _usedassetsCache.Clear();
            _unusedAssetsCache.Clear();
            _getObjOrGetFile2Cbs.Clear();
            _assetRefCount.Clear();

            // The caches are already empty here, so this call only forces the engine unload and
            // garbage collection.
            UnloadUnusedAssets(true);
        }

        void Awake()
        {
            _usedassetsCache = new Dictionary<string, AssetCacheData>();
            _getObjOrGetFile2Cbs = new Dictionary<string, GetObjectOrGetFileCbsAndArgs>();
            _assetRefCount = new Dictionary<string, int>();
            _unusedAssetsCache = new Dictionary<string, UnusedAsset>();
        }

        void Start()
        {

        }
        // Update is called once per frame
        void Update()
        {

        }

        void OnDestroy()
        {
            ClearAllAsset();
        }

        /// <summary>
        /// Returns true when the callback has already been called. An object's key needs its bundle
        /// version from AssetsAgent; without bundle info there is no key, and the caller must load.
        /// An unused entry is revived into the used cache before the lookup, without touching its
        /// reference count.
        /// </summary>
        private bool GetObjectFromCache(bool isDownloadFile, AssetUri assetUri, CbGetObjectOrGetFile cb, object[] args)
        {
            string key = string.Empty;
            if (string.IsNullOrEmpty(assetUri.FileName) || string.IsNullOrEmpty(assetUri.Address))
            {
                // The key stays empty, so ReturnObject passes null data together with this
                // exception.
                AssetException ex = new AssetException(AssetExceptionNo.LOAD_OBJECT_FILE_OR_ADDRESS_EMPTY, assetUri.FileName, assetUri.Address);
                ReturnObject(key, cb, ex, args);
                return true;
            }
              
            if(!isDownloadFile)
            {
                AssetBundleInfo assetBundleInfo = AssetsAgent.Instance.GetAssetBundleInfo(assetUri.Address, assetUri.FileName, assetUri.FileType, assetUri.FileExt);
                if (assetBundleInfo == null)
                {                   
                    return false;
                }
                key = string.Format("{0}_{1}", assetUri.ToString(), assetBundleInfo.Version);
            }
            else
            {
                key = assetUri.ToString();
            }

            if (_unusedAssetsCache.ContainsKey(key))//不常用资源
            {
                UnusedAsset cacheDate = _unusedAssetsCache[key];
                _usedassetsCache[key] = cacheDate.AssetCacheData;
                _unusedAssetsCache[key] = null;
                _unusedAssetsCache.Remove(key);
            }

            if (_usedassetsCache.ContainsKey(key))
            {
                // A downloaded file expires assetbundleHolderUpdateTime after it was stored. If it
                // was stored at 100 s, a request at 401 s returns false and downloads it again.
                // Objects skip this check.
                if (isDownloadFile && (Time.realtimeSinceStartup - _usedassetsCache[key].UseTime > AssetDefine.assetbundleHolderUpdateTime))
                {
                    return false;
                }
                ReturnObject(key, cb, null, args);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Exceptions from the callback are logged with the key instead of propagating, and the
        /// data is null when the key is not in the used cache.
        /// </summary>
        private void ReturnObject(string key, CbGetObjectOrGetFile cb, AssetException assetException, object[] args)
        {
            try
            {
                AssetData assetData = null;
                if (_usedassetsCache.ContainsKey(key))
                {
                    assetData = new AssetData(_usedassetsCache[key].Asset, key);
                }
                cb(assetData, assetException, args);
            }
            catch(Exception e )
            {
                TitanUtil.Log.Error("{0} : {1}", e.ToString(), key);
            }
            
        }

        /// <summary>
        /// The callback joins the queue under the plain URI string before the agent is asked, so
        /// the finish callback reaches every caller queued on that URI.
        /// </summary>
        private void LoadObject(AssetUri assetUri, CbGetObjectOrGetFile cb, object[] args)
        {
            string key = assetUri.ToString();
            if (!_getObjOrGetFile2Cbs.ContainsKey(key))
            {
                _getObjOrGetFile2Cbs[key] = new GetObjectOrGetFileCbsAndArgs();
            }
            _getObjOrGetFile2Cbs[key].Add(cb, args);

            AssetsAgent.Instance.LoadObjectRequst(assetUri.Address, assetUri.FileName, assetUri.FileType, assetUri.FileExt, CbDoLoadObjFinish, new object[] { assetUri });
        }


        private void CbDoLoadObjFinish(object obj, AssetException assetException, object[] args)
        {
            AssetUri assetUri = args[0] as AssetUri;

            string key = assetUri.ToString();
            string realKey = string.Empty;

            if (obj != null)
            {
                // The result is cached under the versioned key that GetObjectFromCache looks up,
                // while the queue below is found by the plain key.
                AssetBundleInfo assetBundleInfo = AssetsAgent.Instance.GetAssetBundleInfo(assetUri.Address, assetUri.FileName, assetUri.FileType, assetUri.FileExt);
                realKey = string.Format("{0}_{1}", assetUri.ToString(), assetBundleInfo.Version);
                AssetCacheData cacheData = new AssetCacheData(obj, false);
                _usedassetsCache[realKey] = cacheData;
            }

            if (_getObjOrGetFile2Cbs.ContainsKey(key))
            {
                // All queued callers get the same AssetData. It is null when the load returned
                // nothing, and the exception is passed on as received.
                AssetData assetData = (realKey.Equals(string.Empty) || !_usedassetsCache.ContainsKey(realKey)) ?
                    null : new AssetData(_usedassetsCache[realKey].Asset, realKey);
                _getObjOrGetFile2Cbs[key].Invoke(assetData, assetException);
                _getObjOrGetFile2Cbs[key] = null;
                _getObjOrGetFile2Cbs.Remove(key);
            }
        }

        private void CbDoDownloadFileFinish(object asset, AssetException assetException, object[] args)
        {
            AssetUri assetUri = args[0] as AssetUri;

            string key = assetUri.ToString();
            if (asset != null)
            {
                // Passing true stamps UseTime now, which starts the expiry clock checked in
                // GetObjectFromCache.
                AssetCacheData cacheData = new AssetCacheData(asset, true);
                _usedassetsCache[key] = cacheData;
            }

            if (_getObjOrGetFile2Cbs.ContainsKey(key))
            {
                // Unlike the object path, an AssetData is always built here, and it holds null
                // when the download failed.
                AssetData assetData = new AssetData(_usedassetsCache.ContainsKey(key) ? _usedassetsCache[key].Asset : null, key); 
                _getObjOrGetFile2Cbs[key].Invoke(assetData, assetException);
                _getObjOrGetFile2Cbs.Remove(key);
            }
        }
    }

    /// <summary>
    /// Keeps callbacks and their args in two parallel lists, so index i of one always pairs with
    /// index i of the other.
    /// </summary>
    internal sealed class GetObjectOrGetFileCbsAndArgs
    {
        private List<AssetsManager.CbGetObjectOrGetFile> _cbs = new List<AssetsManager.CbGetObjectOrGetFile>();
        private List<object[]> _args = new List<object[]>();

        public GetObjectOrGetFileCbsAndArgs()
        { }

        public void Add(AssetsManager.CbGetObjectOrGetFile cb, object[] arg)
        {
            _cbs.Add(cb);
            _args.Add(arg);
        }

        public void Invoke(AssetData assetData, AssetException assetException)
        {
            // A throwing callback is logged, and the remaining ones still run.
            for (int i = 0; i < _cbs.Count; ++i)
            {
                try
                {
                    _cbs[i](assetData, assetException, _args[i]);
                }
                catch (Exception e)
                {
                    TitanUtil.Log.Error("{0}", e.ToString());
                }
            }
        }
    }

    /// <summary>
    /// UseTime is set only for downloaded files; for loaded objects it stays 0.
    /// </summary>
    internal sealed class AssetCacheData
    {
        public AssetCacheData(object obj, bool isDownloadFile)
        {
            Asset = obj;
            if (isDownloadFile)
            {
                UseTime = Time.realtimeSinceStartup;
            }
        }

        public object Asset { get; private set; }
        public float UseTime { get; private set; }
    }

    /// <summary>
    /// Records when an entry left the used cache; UnloadUnusedAssets measures idle time from
    /// UnusedTime.
    /// </summary>
    internal sealed class UnusedAsset
    {
        public UnusedAsset(AssetCacheData cacheData)
        {
            AssetCacheData = cacheData;
            UnusedTime = Time.realtimeSinceStartup;
        }

        public AssetCacheData AssetCacheData { get; private set; }
        public float UnusedTime { get; private set; }
    }
}
