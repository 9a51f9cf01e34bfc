/*
 * Wraps one load. It is either a WWW request (direct, version-cached, or with a changing query
 * string) or a synchronous load from Resources or a project path. Its properties read the WWW
 * result only once the request is done and error-free. LoadFile pulls a named object of a given
 * type out of the downloaded bundle, and Unload or Dispose releases the request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Game.Core.Asset
{
    public class FileLoader
    {
        public FileLoader()
        {
            _wwwLoader = null;
            _asset = null;
            _assetBundleRequests = new Dictionary<string, UnityEngine.AssetBundleRequest>();
        }

        public string Path
        {
            get { return _path; }
        }

        public bool isDone
        {
            get
            {
                // Without a WWW request the load was synchronous, so it reports done at once.
                if (_wwwLoader != null)
                {
                    return _wwwLoader.isDone;
                }

                return true;
            }
        }

        public string error
        {
            get
            {
                if (_wwwLoader != null)
                {
                    return _wwwLoader.error;
                }
           
                // For a synchronous load, a missing object is reported as an error message that
                // names the path.
                if (GetObj() == null)
                {
                    return string.Format("{0} not load.", _path);
                }

                return null;
            }
        }

        public AssetBundle assetBundle
        {
            // Reads the bundle straight from the WWW request, so it applies only to WWW loads.
            get{return _wwwLoader.assetBundle; }
        }

        public string Text
        {
            get
            {
                string text = null;

                if (_wwwLoader != null && _wwwLoader.error == null && _wwwLoader.isDone)
                {
                    text = _wwwLoader.text; ;
                }

                return text;
            }
        }

        public byte[] Bytes
        {
            get
            {
                // Unavailable bytes yield an empty array rather than null.
                byte[] bytes = new byte[0];

                if (_wwwLoader != null && _wwwLoader.error == null && _wwwLoader.isDone)
                {
                    bytes = _wwwLoader.bytes;
                }

                return bytes;
            }
        }

        public Texture2D Texture
        {
            get
            {
                Texture2D tex = null;
                if (_wwwLoader != null && _wwwLoader.error == null && _wwwLoader.isDone)
                {
                    tex = _wwwLoader.texture;
                }

                return tex;
            }
        }

        public float Progress
        {
            get
            {
                float progress = 0;
                if (_wwwLoader != null)
                {
                    progress = _wwwLoader.progress;
                }

                return progress;
            }
        }

        public UnityEngine.Object GetFile(String name, Type type)
        {
            // Requests are looked up by "name_type". With no stored request the result is null
            // here, and false in LoadFileDone.
            string requestKey = string.Format("{0}_{1}", name, type);
            if (_assetBundleRequests.ContainsKey(requestKey))
            {
                return _assetBundleRequests[requestKey].asset;
            }
            return null;
        }

        public bool LoadFileDone(string name, Type type)
        {
            string requestKey = string.Format("{0}_{1}", name, type);
            if (_assetBundleRequests.ContainsKey(requestKey))
            {
                return _assetBundleRequests[requestKey].isDone;
            }
            return false;
        }

        public UnityEngine.Object LoadFile(String name, Type type)
        {
            if (_objects == null)
            {
                // The bundle's objects are loaded once and reused by later calls.
                _objects = assetBundle.LoadAll();
            }

            for (int i = 0; i < _objects.Length; i++)
            {
                // A name match of the wrong type does not end the search; a later object with the
                // same name may still match.
                if (_objects[i].name == name)
                {
                    // An object with a matching name is returned only when it is an instance of the type.
                    if (type != null && type.IsInstanceOfType(_objects[i]))
                    {
                        return _objects[i];
                    }
                }
            }
            return null;
        }

        /** 拉取服务器上AssetBundle文件 */
        public void LoadFromCache(string path, int version)
        {
            // The version goes both into the query string and into the cache lookup, so a new
            // version number fetches a new copy.
            _path = string.Format("{0}?v={1}", path, version);
            _wwwLoader = WWW.LoadFromCacheOrDownload(_path, version);
        }

        public void LoadWWW(string path)
        {
            _path = path;
            _wwwLoader = new WWW(_path);
        }

        public void LoadWWWByCDN(string path)
        {
            // Appending the current EpochTime value makes the URL differ between calls made at
            // different times.
            _path = string.Format("{0}?v={1}", path, (int)EpochTime.Current);
            _wwwLoader = new WWW(_path);
        }

        public UnityEngine.Object GetObj()
        {
            return _asset;
        }

        public void Dispose()
        {
            if (_wwwLoader != null)
            {
                _wwwLoader.Dispose();
                _wwwLoader = null;
            }
        }

        /// <summary>
        /// 释放引用的AssetBundle文件所在内存
        /// </summary>
        public void Unload(bool UnloadAllLoadedObjects)
        {
            // Unloads the bundle before disposing the request. The flag is passed to
            // AssetBundle.Unload, where true also destroys objects already loaded from the bundle.
            if (_wwwLoader != null)
            {
                Debug.Log(_wwwLoader.url);
                if (_wwwLoader.assetBundle != null)
                {
                    _wwwLoader.assetBundle.Unload(UnloadAllLoadedObjects);
                }
                _wwwLoader.Dispose();
                _wwwLoader = null;
            }

            if (_asset != null)
            {
                _asset = null;
            }
        }

        /** 本地加载资源 */
        public void LoadAsset(string path, Type type)
        {
            _path = path;
            // A path without "Assets" is treated as a Resources path and cut at its first dot, so
            // "ui/icon.png" becomes "ui/icon"; otherwise the full project path is loaded.
            if (!path.Contains("Assets"))
            {
                char[] delimiter = { '.' };
                path = path.Split(delimiter)[0];
                _asset = Resources.Load(path, type);
            }
            else
            {
                _asset = UnityEngine.Resources.LoadAssetAtPath(path, type);
            }
        }

        private WWW _wwwLoader;//资源下载等载
        private Dictionary<string, UnityEngine.AssetBundleRequest> _assetBundleRequests;
        private UnityEngine.Object[] _objects;
        private UnityEngine.Object _asset;

        private string _path;
    }
}
