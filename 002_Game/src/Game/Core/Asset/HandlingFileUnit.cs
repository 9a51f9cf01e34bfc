/*
 * Tracks one file being handled: its info, progress, wait time and state, plus the FileLoader it
 * reads from. Loaders are shared across all units through static dictionaries keyed by
 * "path_version", with a count per key. Units asking for the same file and version reuse one
 * loader, and the last unit to clear it unloads the bundle.
 */
using System.Collections.Generic;
using System;
namespace Game.Core.Asset
{
    internal sealed class HandlingFileUnit
    {
        public enum LoadType
        {
            LoadAsset,
            LoadWWW,
            LoadFromCache,
        }
        private FileLoader _fileLoader;
        private List<string> _selfLoaders = new List<string>();
        /// <summary>
        /// Static, so counts and loaders are shared by every instance; _selfLoaders records which
        /// keys this instance added.
        /// </summary>
        private static Dictionary<string, int> _dependencyLoaderCount = new Dictionary<string, int>();
        private static Dictionary<string, FileLoader> _dependencyLoaders = new Dictionary<string, FileLoader>();

        private HandlingFileInfo _handlingFileInfo;
        private float _progress;
        private float _waitTime;
        private LoadFileState _state;

        public HandlingFileUnit()
        { }
        
        public FileLoader CurFileLoader
        {
            get { return _fileLoader; }
        }

        public HandlingFileInfo CurHandlingFileInfo
        {
            get { return _handlingFileInfo; }
            set
            {
                if (_handlingFileInfo != value)
                {
                    _handlingFileInfo = value;
                }
            }
        }

        public float LastProgress
        {
            get { return _progress; }
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                }
            }
        }

        public float WaitTime
        {
            get { return _waitTime; }
            set { _waitTime = value; }
        }

        public LoadFileState CurState
        {
            get { return _state; }
            set { _state = value; }
        }

        public void SetHandlingFileIndo(HandlingFileInfo info)
        {
            // Only the first info is kept, whereas the CurHandlingFileInfo setter replaces it.
            if (_handlingFileInfo == null)
            {
                _handlingFileInfo = info;
            }
        }

        public void SetNewFileLoader(string path, Type t, int version, LoadType lt)
        {
            string key = string.Format("{0}_{1}", path, version);
            // An existing loader is reused without starting a new load, whatever load type is
            // passed. For example, two units asking for path "a" at version 3 share one loader and
            // raise its count to 2.
            if (_dependencyLoaders.ContainsKey(key)) {
                _fileLoader = _dependencyLoaders[key];
            } else {
                _fileLoader = new FileLoader();
                if (lt == LoadType.LoadAsset) {
                    _fileLoader.LoadAsset(path, t);
                } else if (lt == LoadType.LoadWWW) {
                    _fileLoader.LoadWWW(path);
                } else {
                    _fileLoader.LoadFromCache(path, version);
                }
            }
            // Registration uses the lookup key built above, since LoadFromCache rewrites the
            // loader's own Path with a "?v=" suffix.
            SetStaticDependencyLoaderAndSelf(_fileLoader, key);
        } 

        /// <summary>
        /// Each key this unit registered is counted down once, so a key registered twice is counted
        /// down twice. At zero the loader is unloaded with false, which keeps objects already taken
        /// from its bundle alive, and the key leaves both static dictionaries.
        /// </summary>
        public void ClearFileLoader()
        {
            if (_selfLoaders.Count > 0) {
                for (int i = 0; i < _selfLoaders.Count; ++i) {
                    string key = _selfLoaders[i];
                    _dependencyLoaderCount[key]--;
                    if (_dependencyLoaderCount[key] < 1) {
                        _dependencyLoaders[key].Unload(false);
                        _dependencyLoaders.Remove(key);
                        _dependencyLoaderCount.Remove(key);
                    }
                }
                _selfLoaders.Clear();
            }
            _fileLoader = null;
        }

        private void SetStaticDependencyLoaderAndSelf(FileLoader loader, string key)
        {
            if (!_dependencyLoaders.ContainsKey(key)) {
                _dependencyLoaders[key] = loader;
            }

            if (!_dependencyLoaderCount.ContainsKey(key)) {
                _dependencyLoaderCount[key] = 0;
            }
            _dependencyLoaderCount[key]++;
            _selfLoaders.Add(key);
        } 
    }
}
