/*
 * Queues asset requests by address, runs a limited number of them at once as coroutines, and hands
 * each loaded object, bundle or downloaded file to the callbacks registered for it. Each request
 * becomes a HandlingFileUnit. Its HandlingFileInfo holds an ordered FileAddresses list, with
 * dependency bundles first and the requested bundle last, plus a map from file name to LoadFile
 * callbacks. Loads and plain file downloads wait in one list and bundle prefetches in another, and
 * Dequeue drains the first before the second. A running unit loads its addresses one coroutine
 * pass at a time, then answers callbacks with staggered delays and frees its slot so DoNext can
 * start more. A mapping holder turns request paths into bundle addresses, versions and
 * dependencies; in bundle mode it is refreshed from a remote bundle.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Core.Common;
using UnityEngine;

namespace Game.Core.Asset
{
    /// <summary>
    /// One caller's pending request inside a unit: the type asked for (null for bundle prefetches),
    /// the callback, and the caller's extra arguments, which are passed back unchanged.
    /// </summary>
    internal sealed class LoadFile
    {
        public System.Type type;
        public AssetsAgent.CbHandleFileComplete cb;
        public System.Object[] args;
    }

    /// <summary>
    /// Ordered list of bundle addresses a unit must load, with a read cursor. SetRealAddress must
    /// be called first so the requested address sits at the end. EnqueueAddress then slots
    /// dependencies in front of it, and DequeueAddress walks the list from the start.
    /// </summary>
    internal sealed class FileAddresses
    {
        List<string> _addresses = new List<string>();
        string _realAddress;
        /// <summary>
        /// Index of the next address DequeueAddress returns. It only grows, so NeedLoadCount
        /// reaches zero once every address has been handed out.
        /// </summary>
        int _index;

        public FileAddresses()
        {

        }

        public int FileAddressesCount
        {
            get { return _addresses.Count; }
        }

        /// <summary>
        /// Counts the addresses not yet dequeued. DoLoadOrDownloadObjectOrFile starts another pass
        /// over the unit while this is above zero.
        /// </summary>
        public int NeedLoadCount
        {
            get { return _addresses.Count - _index; }
        }

        public string RealAddress
        {
            get { return _realAddress; }
        }

        ~FileAddresses()
        {
            _addresses.Clear();
            _index = 0;
        }

        /// <summary>
        /// Checks the requested address first, then the whole list, including entries that were
        /// already dequeued.
        /// </summary>
        public bool Contains(string address)
        {
            if (_realAddress == address)
                return true;

            return _addresses.Contains(address);
        }

        /// <summary>
        /// Each call also appends to the list, so a second call would leave two entries. Callers
        /// here call it once, on a fresh instance.
        /// </summary>
        public void SetRealAddress(string address)
        {
            _realAddress = address;
            _addresses.Add(address);
        }

        /// <summary>
        /// Inserts before the last entry, which keeps the real address last and leaves dependencies
        /// in discovery order. Example: from [R], enqueuing A inserts at index 0, giving [A, R];
        /// enqueuing B then inserts at index 1, giving [A, B, R]. An address already present is
        /// ignored, and on an empty list the address goes to index 0.
        /// </summary>
        public void EnqueueAddress(string address)
        {
            if (!_addresses.Contains(address))
                _addresses.Insert(_addresses.Count == 0 ? 0 : _addresses.Count - 1, address);
        }

        /// <summary>
        /// Returns the entry at the cursor and advances it, or string.Empty once all entries are
        /// consumed. With [A, B, R] the calls yield A, B, R, then empty.
        /// </summary>
        public string DequeueAddress()
        {
            if (_addresses.Count > 0 && _index < _addresses.Count)
            {
                string currentEleString = _addresses[_index];
                _index++;
                return currentEleString;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Per-unit state: the addresses to load, whether the load goes through the local-resource
    /// path, and every request waiting on this address, grouped by file name.
    /// </summary>
    internal sealed class HandlingFileInfo
    {
        private FileAddresses _fileAddresses;
        /// <summary>
        /// Requests for the same file name with different types or callbacks share one key and are
        /// answered in the order they were added.
        /// </summary>
        private Dictionary<string, List<LoadFile>> _fileName2LoadFile;
        private bool _loadFromRes;
        /// <summary>
        /// Cursor for DequeueFileName2LoadFiles. It is never reset, so the map can be walked only
        /// once per unit.
        /// </summary>
        private int _idx;

        public HandlingFileInfo(FileAddresses fileAddress, bool fromres)
        {
            _fileAddresses = fileAddress;
            _loadFromRes = fromres;
            _fileName2LoadFile = new Dictionary<string, List<LoadFile>>();
        }

        ~HandlingFileInfo()
        {
            _fileAddresses = null;
            _fileName2LoadFile.Clear();
            _fileName2LoadFile = null;
        }

        public string Address
        {
            get { return _fileAddresses.RealAddress; }
        }

        public FileAddresses FileAddresses
        {
            set { _fileAddresses = value; }
            get { return _fileAddresses; }
        }

        public Dictionary<string, List<LoadFile>> FileName2LoadFile
        {
            get { return _fileName2LoadFile; }
        }

        public bool LoadFromRes
        {
            get { return _loadFromRes; }
        }

        /// <summary>
        /// Creates the list for a new file name on first use, then appends the request. Duplicates
        /// are not filtered here; IsFileHandling checks for them before Enqueue is reached.
        /// </summary>
        public void AddLoadFile(string fileName, System.Type type, AssetsAgent.CbHandleFileComplete cb, System.Object[] args)
        {
            if (!_fileName2LoadFile.ContainsKey(fileName))
                _fileName2LoadFile[fileName] = new List<LoadFile>();

            LoadFile temp = new LoadFile();
            temp.type = type;
            temp.cb = cb;
            temp.args = args;
            _fileName2LoadFile[fileName].Add(temp);
        }

        /// <summary>
        /// Builds a fresh key list on every call and takes the key at the cursor, so the order is
        /// the dictionary's enumeration order. Past the end it returns a default pair with a null
        /// key and a null list, which callers treat as the stop signal through IsNullOrEmpty.
        /// </summary>
        public KeyValuePair<string, List<LoadFile>> DequeueFileName2LoadFiles()
        {
            if (_idx < _fileName2LoadFile.Count)
            {
                List<string> keys = new List<string>(_fileName2LoadFile.Keys);
                string curEleString = keys[_idx];
                _idx++;
                return new KeyValuePair<string, List<LoadFile>>(curEleString, _fileName2LoadFile[curEleString]);
            }
            else
            {
                return new KeyValuePair<string, List<LoadFile>>();
            }
        }
    }

    /// <summary>
    /// Singleton that owns the request queues and runs every load and download as a coroutine on
    /// itself.
    /// </summary>
    public class AssetsAgent : SingletonBase<AssetsAgent>
    {
        /// <summary>
        /// Waiting DoLoad and DoFileDownload units. Dequeue always takes from here before it looks
        /// at the bundle-prefetch list.
        /// </summary>
        private List<HandlingFileUnit> _handlingFileUnitsQueue1;
        /// <summary>
        /// Waiting DoAbdDownload units, that is, bundle prefetches. While this list is non-empty,
        /// IsDownLoadingAbd is true and Update skips the holder refresh.
        /// </summary>
        private List<HandlingFileUnit> _handlingFileUnitsQueue2;
        /// <summary>
        /// Units currently running, capped at AssetDefine.loadingFileLoadersMaxNum. A unit leaves
        /// this list only through ReleaseUnitAndDoNext.
        /// </summary>
        private List<HandlingFileUnit> _curHandlingFileUnits;
        /// <summary>
        /// Start time per real address. It is written when a unit's pass starts and removed just
        /// before a successful callback in DoLoadOrDownloadCallBack.
        /// </summary>
        private Dictionary<string, float> _fileToTime;

        private AssetBundleHolder _assetBundleHolder;
        /// <summary>
        /// Time of the last holder download that ended in success, an error, or a bundle with no
        /// holder inside. It starts at 0, so Update's first refresh comes once the refresh interval
        /// has passed since startup.
        /// </summary>
        private float _holderLastUpdateTime;
        /// <summary>
        /// True while WaitLoadAssetBundleHolder runs; Update skips the refresh meanwhile.
        /// </summary>
        private bool _holderLoading;
        /// <summary>
        /// Shared delay for callbacks. Each waiting coroutine adds 0.01 before it waits and
        /// subtracts 0.01 afterwards. Callbacks that start waiting at the same time therefore fire
        /// at 0.01, 0.02, 0.03 seconds and so on, in the order they began waiting.
        /// </summary>
        private float _waitCbTime;
        public AssetsAgent()
        {

        }

        /// <summary>
        /// Awake installs an empty holder, so this is true from Awake until Clear nulls the holder.
        /// DoNext and Update do nothing while it is false.
        /// </summary>
        public bool Ready
        {
            get { return _assetBundleHolder != null; }
        }
        public bool IsDownLoadingAbd
        {
            get
            {
                return _handlingFileUnitsQueue2 != null && _handlingFileUnitsQueue2.Count > 0;
            }
        }
        /// <summary>
        /// Builds the request key as internalAddress/fileName plus ext, or plus the extension
        /// TypeControl gives for the type when ext is empty. For example, "ui", "panel" and
        /// ".prefab" give "ui/panel.prefab". The holder maps that key to a bundle address, whose
        /// info is returned. Returns null before the holder exists.
        /// </summary>
        public AssetBundleInfo GetAssetBundleInfo(string internalAddress, string fileName, System.Type type, string ext)
        {
            if (!Ready)
                return null;

            string AbdAddress = ext.Equals(string.Empty) ?
                string.Format("{0}/{1}{2}", internalAddress, fileName, TypeControl.TypeToFileExt(type))
                : string.Format("{0}/{1}{2}", internalAddress, fileName, ext);
            string address = _assetBundleHolder.GetMappingPath(AbdAddress);

            return GetAssetBundleInfo(address);
        }

        /// <summary>
        /// Looks up the info directly by bundle address; unlike the overload above, it does not
        /// check Ready.
        /// </summary>
        public AssetBundleInfo GetAssetBundleInfo(string abdAddress)
        {
            AssetBundleInfo assetBundleInfo = _assetBundleHolder.GetAssetBundleInfo(abdAddress);
            return assetBundleInfo;
        }

        /// <summary>
        /// Expands the requested bundle's dependencies transitively into the given FileAddresses
        /// and returns that same instance. A worklist starts with the direct dependencies. Each new
        /// address is enqueued and its own dependencies are appended to the worklist. The result
        /// lists every address once, in breadth-first discovery order, all before the requested
        /// address.
        /// </summary>
        private FileAddresses EnqueueDependencyFile(FileAddresses fileAdresses)
        {
            FileAddresses res = fileAdresses;

            List<string> newAddAddresses = _assetBundleHolder.GetDependencyFile(fileAdresses.RealAddress);

            while (newAddAddresses.Count > 0)
            {
                string newAdd = newAddAddresses[0];
                newAddAddresses.RemoveAt(0);
                // Skips blanks and anything already listed, which also stops cycles between
                // bundles. The extra Remove drops one further copy of the same address that is
                // still waiting in the worklist.
                if (newAdd.Equals(string.Empty) || res.Contains(newAdd))
                {
                    newAddAddresses.Remove(newAdd);
                    continue;
                }

                res.EnqueueAddress(newAdd);

                List<string> tempNewAddAddresses = _assetBundleHolder.GetDependencyFile(newAdd);

                if (tempNewAddAddresses.Count > 0)
                {
                    // Prunes children that are already listed before they join the worklist. Any
                    // that slip through are caught by the check at the top of the loop.
                    for (int j = 0; j < tempNewAddAddresses.Count; j++)
                    {
                        if (res.Contains(tempNewAddAddresses[j]))
                            tempNewAddAddresses.RemoveAt(j);
                    }

                    newAddAddresses.AddRange(tempNewAddAddresses);
                }

            }

            return res;
        }
        /// <summary>
        /// 如果abd找不到对应的路径，就使用假定的路径
        /// </summary>
        /// <param name="address">Address.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="cb">Cb.</param>
        public void LoadObjectRequst(string address, string fileName, System.Type type, string ext,
                                     AssetsAgent.CbHandleFileComplete cb, params System.Object[] args)
        {
            string abdAdress = string.Empty;
            // The key is also the fallback address. When the holder has no mapping for it, the
            // request loads this key through the resource path instead of a bundle.
            string cbAbdAdressKey = ext.Equals(string.Empty) ?
                string.Format("{0}/{1}{2}", address, fileName, TypeControl.TypeToFileExt(type))
                : string.Format("{0}/{1}{2}", address, fileName, ext);
            FileAddresses fileAddresses = new FileAddresses();
            bool loadFromRes = false;
            LoadFileState state = LoadFileState.DoLoad;
            // In bundle mode the key is mapped to a bundle address and its dependency chain is
            // collected. Otherwise the key itself is the address, and only whether the local file
            // exists decides if the resource path is used.
            if (GameRuntime.LoadFromAbd)
            {
                abdAdress = _assetBundleHolder.GetMappingPath(cbAbdAdressKey);
                if (abdAdress.Equals(string.Empty))
                {
                    abdAdress = cbAbdAdressKey;
                    loadFromRes = true;
                }
                // A request matching the address, state, file name and type of one already in
                // flight or queued returns here; AssetsManager keeps every caller's callback under
                // the uri, and the first request's callback answers them all.
                if (IsFileHandling(abdAdress, fileName, type, state))
                    return;


                // Without dependencies the unit holds just the real address. With them,
                // EnqueueDependencyFile builds the full ordered list so the dependencies load
                // before the requested bundle.
                List<string> dependecyPaths = _assetBundleHolder.GetDependencyFile(abdAdress);

                if (dependecyPaths.Count > 0)
                {
                    FileAddresses temp = new FileAddresses();
                    temp.SetRealAddress(abdAdress);
                    fileAddresses = EnqueueDependencyFile(temp);
                }
                else
                {
                    fileAddresses.SetRealAddress(abdAdress);
                }
            }
            else
            {
                abdAdress = cbAbdAdressKey;
                if (IsFileHandling(abdAdress, fileName, type, state))
                    return;

                var assetPath = string.Format("{0}{1}", AssetBundlePath.LocalHost, abdAdress);
                // The file is looked for under AssetBundlePath.LocalHost. If it is absent, the
                // request falls back to the resource path, where the key itself is the load path.
                if (!System.IO.File.Exists(assetPath))
                {
                    loadFromRes = true;
                }

                fileAddresses.SetRealAddress(abdAdress);
            }

            // Enqueue joins this request to any unit that is already working on the same real
            // address.
            Enqueue(fileAddresses, fileName, type, loadFromRes, state, cb, args);
        }

        /// <summary>
        /// Returns every bundle address in the holder's version table, or an empty list when
        /// patch-server loading is off.
        /// </summary>
        public List<string> GetAllDownloadObjectAddress()
        {
            if (!GameRuntime.LoadAssetBundleFromPatchServer)
            {
                return new List<string>();
            }
            int lenght = _assetBundleHolder.AssetBundleVersionSerializeDic.Keys.Count;
            string[] serverAbdPathes = new string[lenght];
            _assetBundleHolder.AssetBundleVersionSerializeDic.Keys.CopyTo(serverAbdPathes, 0);
            List<string> res = new List<string>(serverAbdPathes);

            return res;
        }

        /// <summary>
        /// Reports loader progress only for running bundle prefetches, keyed by real address.
        /// Queued units and loads are not included.
        /// </summary>
        public Dictionary<string, float> GetDownloadAddressProgress()
        {
            Dictionary<string, float> progress = new Dictionary<string, float>();
            for (var i = 0; i < _curHandlingFileUnits.Count; i++)
            {
                if (_curHandlingFileUnits[i].CurState == LoadFileState.DoAbdDownload)
                {
                    string address = _curHandlingFileUnits[i].CurHandlingFileInfo.Address;
                    progress[address] = _curHandlingFileUnits[i].CurFileLoader.Progress;
                }
            }
            return progress;
        }

        /// <summary>
        /// Requests a prefetch of each bundle in the version table, all with the same callback and
        /// args. Returns 0 when patch-server loading is off. Otherwise it returns the key count
        /// less one for each empty key met, and that count includes requests that joined existing
        /// units.
        /// </summary>
        public int DownloadAllObjectAbd(AssetsAgent.CbHandleFileComplete cb, params System.Object[] args)
        {
            if (!GameRuntime.LoadAssetBundleFromPatchServer)
            {
                return 0;
            }
            int lenght = _assetBundleHolder.AssetBundleVersionSerializeDic.Keys.Count;
            string[] serverAbdPathes = new string[lenght];
            _assetBundleHolder.AssetBundleVersionSerializeDic.Keys.CopyTo(serverAbdPathes, 0);
            for (var i = 0; i < lenght; i++)
            {
                string abdAddress = serverAbdPathes[i];
                if (abdAddress.Equals(string.Empty))
                {
                    lenght -= 1;
                    continue;
                }
                DownloadObjectRequest(abdAddress, cb, args);
            }

            return lenght;
        }

        /// <summary>
        /// Bundle prefetch: the unit goes to the prefetch list, and its callback is stored under
        /// the address as the file name, so it later receives the downloaded AssetBundle.
        /// </summary>
        public void DownloadObjectRequest(string address,
                                          AssetsAgent.CbHandleFileComplete cb, params System.Object[] args)
        {
            LoadFileState state = LoadFileState.DoAbdDownload;
            if (IsFileHandling(address, string.Empty, null, state))
                return;

            FileAddresses fileAddress = new FileAddresses();
            fileAddress.SetRealAddress(address);
            Enqueue(fileAddress, address, null, false, state, cb, args);
        }

        /// <summary>
        /// The address is used as the WWW path as it stands, with no host prefix. The requested
        /// type decides whether GetObjectFromFileLoader returns a texture, text or bytes.
        /// </summary>
        public void DownloadFileRequest(string address, string fileName, System.Type type,
                                        AssetsAgent.CbHandleFileComplete cb, params System.Object[] args)
        {
            LoadFileState state = LoadFileState.DoFileDownload;
            if (IsFileHandling(address, fileName, type, state))
                return;

            FileAddresses fileAddress = new FileAddresses();
            fileAddress.SetRealAddress(address);
            Enqueue(fileAddress, fileName, type, false, state, cb, args);
        }

        /// <summary>
        /// Callback shape for every request. On success obj is the result and the exception is
        /// null; on failure obj is null and the exception describes the cause. args are the
        /// caller's own values, passed back.
        /// </summary>
        public delegate void CbHandleFileComplete(System.Object obj, AssetException assetException, System.Object[] args);

        /// <summary>
        /// 用于异步下载目录的回调
        /// </summary>
        public delegate void CbLoadHolderFinish(bool success, AssetException assetException);
        /// <summary>
        /// Outside bundle mode an empty holder is installed and reported as a success at once, then
        /// queued work starts. In bundle mode the holder bundle is fetched from the CDN and
        /// WaitLoadAssetBundleHolder finishes the job. The old holder stays in place meanwhile, so
        /// Ready stays true while _holderLoading keeps Update from starting another refresh.
        /// </summary>
        public void DownLoadAssetBundleHolder(CbLoadHolderFinish cb)
        {
            if (!GameRuntime.LoadFromAbd)
            {
                InitAssetBundleHolder();
                if (cb != null)
                    cb(true, null);
                DoNext();
                return;
            }

            var fileLoader = new FileLoader();
            fileLoader.LoadWWWByCDN(AssetBundlePath.AssetBundleHolderPath);

            _holderLoading = true;
            StartCoroutine(WaitLoadAssetBundleHolder(fileLoader, cb));
        }

        /// <summary>
        /// Replaces the holder with an empty instance. This runs at startup, outside bundle mode,
        /// and after every failed holder download.
        /// </summary>
        public void InitAssetBundleHolder()
        {
            _assetBundleHolder = ScriptableObject.CreateInstance<AssetBundleHolder>();
        }

        /// <summary>
        /// Drops all queued and running units and the holder, and stops every coroutine, so pending
        /// callbacks are never called. Ready is false afterwards until a holder is installed again.
        /// </summary>
        public void Clear()
        {
            _holderLoading = false;
            _holderLastUpdateTime = 0f;
            _assetBundleHolder = null;
            _curHandlingFileUnits.Clear();
            _handlingFileUnitsQueue1.Clear();
            _handlingFileUnitsQueue2.Clear();
            _fileToTime.Clear();
            _waitCbTime = 0f;
            StopAllCoroutines();
        }

        /// <summary>
        /// Creates the lists before anything can enqueue, and installs an empty holder so Ready is
        /// true from the start.
        /// </summary>
        void Awake()
        {
            _handlingFileUnitsQueue1 = new List<HandlingFileUnit>();
            _handlingFileUnitsQueue2 = new List<HandlingFileUnit>();
            _curHandlingFileUnits = new List<HandlingFileUnit>();
            _fileToTime = new Dictionary<string, float>();
            InitAssetBundleHolder();
        }

        void Start()
        {


        }

        /// <summary>
        /// In bundle mode, refreshes the holder once AssetDefine.assetbundleHolderUpdateTime
        /// seconds have passed since the last recorded download. It does not refresh during a
        /// holder download or while bundle prefetches are queued.
        /// </summary>
        void Update()
        {
            if (!Ready)
                return;

            if (_holderLoading)
                return;

            if (IsDownLoadingAbd)
                return;

            if (GameRuntime.LoadFromAbd && Time.realtimeSinceStartup - _holderLastUpdateTime > AssetDefine.assetbundleHolderUpdateTime)
            {
                DownLoadAssetBundleHolder(null);
            }


        }

        void OnDestroy()
        {
            Clear();
        }

        /// <summary>
        /// A unit is keyed by real address only. A new request for an address that is already
        /// queued or running joins that unit whatever its state, and is answered under the unit's
        /// state.
        /// </summary>
        private void Enqueue(FileAddresses fileAdresses, string fileName, System.Type type, bool fromres,
                             LoadFileState state, AssetsAgent.CbHandleFileComplete cb, System.Object[] args)
        {
            HandlingFileUnit unit = GetHandlingFile(fileAdresses.RealAddress);
            if (unit == null)
            {
                unit = new HandlingFileUnit();

                HandlingFileInfo temp = new HandlingFileInfo(fileAdresses, fromres);
                unit.SetHandlingFileIndo(temp);
                unit.CurState = state;

                List<HandlingFileUnit> q = null;
                // A new unit goes to the list for its state; a unit in any other state is not
                // queued.
                if (unit.CurState == LoadFileState.DoAbdDownload)
                {
                    q = _handlingFileUnitsQueue2;
                }
                else if (unit.CurState == LoadFileState.DoLoad || unit.CurState == LoadFileState.DoFileDownload)
                {
                    q = _handlingFileUnitsQueue1;
                }
                if (q != null && !q.Contains(unit) && !_curHandlingFileUnits.Contains(unit))
                    q.Add(unit);
            }
            else
            {
                // find a abd in _handlingFileUnitsQueue2 need to push to _handlingFileUnitsQueue1
                if (unit.CurState == LoadFileState.DoAbdDownload)
                {
                    // A load or file download for an address that is only being prefetched takes
                    // over the unit and gets the new state. The address list is replaced when the
                    // lengths differ: a prefetch holds 1 address, while a load with two
                    // dependencies holds 3. If the unit is already running, Remove finds nothing
                    // and the unit keeps running under the new state.
                    if (state == LoadFileState.DoLoad || state == LoadFileState.DoFileDownload)
                    {
                        unit.CurState = state;
                        _handlingFileUnitsQueue2.Remove(unit);
                        if (unit.CurHandlingFileInfo.FileAddresses.FileAddressesCount != fileAdresses.FileAddressesCount)
                        {
                            unit.CurHandlingFileInfo.FileAddresses = fileAdresses;
                        }
                        if (!_handlingFileUnitsQueue1.Contains(unit) && !_curHandlingFileUnits.Contains(unit))
                            _handlingFileUnitsQueue1.Add(unit);
                    }
                }
            }

            // The request is recorded on every path, including when an existing unit was found.
            // DoNext then fills any free slots.
            unit.CurHandlingFileInfo.AddLoadFile(fileName, type, cb, args);

            DoNext();
        }

        /// <summary>
        /// Loads and file downloads always run before bundle prefetches. Within each list the order
        /// is first in, first out.
        /// </summary>
        private HandlingFileUnit Dequeue()
        {
            HandlingFileUnit res = null;
            if (_handlingFileUnitsQueue1.Count > 0)
            {
                res = _handlingFileUnitsQueue1[0];

                _handlingFileUnitsQueue1.Remove(res);
            }
            if (res == null && _handlingFileUnitsQueue2.Count > 0)
            {
                res = _handlingFileUnitsQueue2[0];

                _handlingFileUnitsQueue2.Remove(res);
            }
            return res;
        }

        /// <summary>
        /// Starts as many waiting units as there are free slots. For example, with a cap of 5 and 3
        /// running, up to 2 are dequeued, and each gets its own coroutine.
        /// </summary>
        private void DoNext()
        {
            if (!Ready)
                return;

            if (_handlingFileUnitsQueue1.Count == 0 && _handlingFileUnitsQueue2.Count == 0)
            {
                return;
            }
            if (_curHandlingFileUnits.Count < AssetDefine.loadingFileLoadersMaxNum)
            {
                int remainingNum = AssetDefine.loadingFileLoadersMaxNum - _curHandlingFileUnits.Count;
                for (var i = 0; i < remainingNum; i++)
                {
                    HandlingFileUnit unit = Dequeue();
                    if (unit == null)
                        break;
                    _curHandlingFileUnits.Add(unit);
                    StartCoroutine(DoLoadOrDownloadObjectOrFile(unit));
                }
            }
        }

        /// <summary>
        /// A request counts as already handled when a unit with the same address and state holds a
        /// LoadFile with the same file name and the same type. A null type matches only a null
        /// type, and callbacks and args are not compared.
        /// </summary>
        bool IsFileHandlingFromList(List<HandlingFileUnit> units, string abdAddress, string fileName, System.Type type, LoadFileState state)
        {
            for (var i = 0; i < units.Count; i++)
            {
                HandlingFileUnit unit = units[i];
                if (unit.CurHandlingFileInfo.Address == abdAddress &&
                    unit.CurState == state)
                {


                    if (unit.CurHandlingFileInfo.FileName2LoadFile.ContainsKey(fileName))
                    {
                        List<LoadFile> temp = unit.CurHandlingFileInfo.FileName2LoadFile[fileName];
                        for (var j = 0; j < temp.Count; j++)
                        {
                            if (temp[j].type == type)
                                return true;
                        }
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// Searches the running units, then the load queue, then the prefetch queue, and stops at
        /// the first hit.
        /// </summary>
        bool IsFileHandling(string abdAddress, string fileName, System.Type type, LoadFileState state)
        {
            bool res = false;
            //pipeline 1
            res |= IsFileHandlingFromList(_curHandlingFileUnits, abdAddress, fileName, type, state);
            if (res)
                return res;

            //queue1
            res |= IsFileHandlingFromList(_handlingFileUnitsQueue1, abdAddress, fileName, type, state);
            if (res)
                return res;

            //queue2
            res |= IsFileHandlingFromList(_handlingFileUnitsQueue2, abdAddress, fileName, type, state);
            if (res)
                return res;

            return res;
        }

        HandlingFileUnit GetHandlingFileFromList(List<HandlingFileUnit> units, string abdAddress)
        {
            for (var i = 0; i < units.Count; i++)
            {
                HandlingFileUnit unit = units[i];
                if (unit.CurHandlingFileInfo.Address == abdAddress)
                {
                    return unit;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a unit by real address alone, searching in the same order as IsFileHandling; state
        /// is ignored.
        /// </summary>
        HandlingFileUnit GetHandlingFile(string abdAddress)
        {
            HandlingFileUnit res = null;

            //pipeline 1
            res = GetHandlingFileFromList(_curHandlingFileUnits, abdAddress);
            if (res != null)
                return res;

            //queue1
            res = GetHandlingFileFromList(_handlingFileUnitsQueue1, abdAddress);
            if (res != null)
                return res;

            //queue2
            res = GetHandlingFileFromList(_handlingFileUnitsQueue2, abdAddress);

            return res;
        }

        /// <summary>
        /// Frees the unit's slot. The loader is cleared and the info dropped, so the unit must not
        /// be used afterwards; then waiting work is started.
        /// </summary>
        private void ReleaseUnitAndDoNext(HandlingFileUnit unit)
        {
            unit.ClearFileLoader();
            unit.CurHandlingFileInfo = null;
            _curHandlingFileUnits.Remove(unit);
            DoNext();
        }

        /// <summary>
        /// Waits for the holder bundle. The stall check compares progress between frames but
        /// measures time from the start. It therefore fires once AssetDefine.downloadFileMaxTime
        /// has passed and a frame shows no change in progress.
        /// </summary>
        IEnumerator WaitLoadAssetBundleHolder(FileLoader fileloader, CbLoadHolderFinish cb)
        {
            //for time out
            float progress = 0f;
            float waitTime = Time.realtimeSinceStartup;
            while (!fileloader.isDone)
            {
                if (progress == fileloader.Progress &&
                    Time.realtimeSinceStartup - waitTime > AssetDefine.downloadFileMaxTime)
                {
                    # region asset exception
                    AssetException assetException = new AssetException(AssetExceptionNo.DOWNLOAD_HOLDER_TIMEOUT, fileloader.Path);
                    # endregion

                    // On timeout an empty holder replaces the old one and _holderLastUpdateTime is
                    // left unchanged. Update therefore starts another download as soon as its
                    // interval check passes again.
                    _holderLoading = false;
                    InitAssetBundleHolder();
                    if (cb != null)
                        cb(false, assetException);
                    yield break;
                }
                progress = fileloader.Progress;
                yield return null;
            }

            if (fileloader.error != null)
            {
                #region asset exception
                AssetException assetException = new AssetException(AssetExceptionNo.DOWNLOAD_HOLDER_ERROR_WITH_ERROR, fileloader.Path, fileloader.error);
                #endregion
                // A failed download also installs an empty holder and stamps the time, so the next
                // attempt waits for the usual interval.
                InitAssetBundleHolder();
                _holderLastUpdateTime = Time.realtimeSinceStartup;
                _holderLoading = false;
                if (cb != null)
                    cb(false, assetException);
            }
            else
            {
                // The first object of exact type AssetBundleHolder becomes the holder.
                // Unload(false) frees the bundle but keeps that loaded object, and queued work
                // that was waiting for the holder then starts.
                Object[] objs = fileloader.assetBundle.LoadAll();
                foreach (var obj in objs)
                {
                    if (obj.GetType() == typeof(AssetBundleHolder))
                    {
                        _assetBundleHolder = obj as AssetBundleHolder;
                        _holderLastUpdateTime = Time.realtimeSinceStartup;
                        _holderLoading = false;
                        if (cb != null)
                            cb(true, null);
                        fileloader.Unload(false);
                        fileloader = null;
                        DoNext();
                        yield break;

                    }
                }
                #region asset exception
                // A bundle with no holder object inside is treated like a download error.
                AssetException assetException = new AssetException(AssetExceptionNo.DOWNLOAD_HOLDER_ERROR);
                #endregion
                InitAssetBundleHolder();
                _holderLastUpdateTime = Time.realtimeSinceStartup;
                _holderLoading = false;
                if (cb != null)
                    cb(false, assetException);
            }

        }

        /// <summary>
        /// Maps the unit's state to its timeout code; any other state yields null.
        /// </summary>
        AssetException GetTimeOutException(HandlingFileUnit unit, LoadFileState state)
        {
            # region asset exception
            switch (state)
            {
                case LoadFileState.DoAbdDownload:
                    return new AssetException(AssetExceptionNo.DOWNLOAD_ABD_TIMEOUT, unit.CurHandlingFileInfo.Address);
                case LoadFileState.DoLoad:
                    return new AssetException(AssetExceptionNo.LOAD_OBJECT_TIMEOUT, unit.CurHandlingFileInfo.Address);
                case LoadFileState.DoFileDownload:
                    return new AssetException(AssetExceptionNo.DOWNLOAD_FILE_TIMEOUT, unit.CurHandlingFileInfo.Address);
            }
            return null;
            # endregion
        }

        /// <summary>
        /// Maps the unit's state to its loader-error code and attaches the loader's error text; any
        /// other state yields null.
        /// </summary>
        AssetException GetLoaderErrorException(HandlingFileUnit unit, LoadFileState state)
        {
            # region asset exception
            switch (state)
            {
                case LoadFileState.DoAbdDownload:
                    return new AssetException(AssetExceptionNo.DOWNLOAD_ABD_ERROR, unit.CurHandlingFileInfo.Address, unit.CurFileLoader.error);
                case LoadFileState.DoLoad:
                    return new AssetException(AssetExceptionNo.LOAD_OBJECT_ERROR, unit.CurHandlingFileInfo.Address, unit.CurFileLoader.error);
                case LoadFileState.DoFileDownload:
                    return new AssetException(AssetExceptionNo.DOWNLOAD_FILE_ERROR, unit.CurHandlingFileInfo.Address, unit.CurFileLoader.error);
            }
            return null;
            # endregion
        }
        /// <summary>
        /// Per-request check after a successful load. A prefetch never fails here, while a load or
        /// file download fails when the object came back null.
        /// </summary>
        AssetException GetObjectException(HandlingFileUnit unit, object obj, string fileName, LoadFile loadFile, LoadFileState state)
        {
            # region asset exception
            AssetException retException = null;
            switch (state)
            {
                case LoadFileState.DoAbdDownload:
                    return retException;
                case LoadFileState.DoLoad:
                    if (obj == null)
                        return retException = new AssetException(AssetExceptionNo.LOAD_OBJECT_NOT_IN_BUNDLE, fileName, loadFile.type, unit.CurHandlingFileInfo.Address);
                    break;
                case LoadFileState.DoFileDownload:
                    if (obj == null)
                        return retException = new AssetException(AssetExceptionNo.DOWNLOAD_FILE_FAILURE, fileName, loadFile.type, unit.CurHandlingFileInfo.Address);
                    break;
            }
            return retException;
            # endregion
        }

        /// <summary>
        /// Picks one request's result from the finished loader. A prefetch gets the bundle itself,
        /// and a load gets the named asset, typed when a type is given, or null when no bundle was
        /// produced. A file download gets a texture, text or raw bytes by requested type, and bytes
        /// for any other type.
        /// </summary>
        private object GetObjectFromFileLoader(FileLoader loader, LoadFileState state, string fileName, System.Type type)
        {
            switch (state)
            {
                case LoadFileState.DoAbdDownload:
                    return loader.assetBundle;
                case LoadFileState.DoLoad:
                    if (loader.assetBundle != null)
                    {
                        if (type == null)
                            return loader.assetBundle.Load(fileName);
                        else
                            return loader.assetBundle.Load(fileName, type);
                    }
                    break;
                case LoadFileState.DoFileDownload:
                    if (type == typeof(Texture) || type == typeof(Texture2D))
                        return loader.Texture;
                    if (type == typeof(string))
                        return loader.Text;
                    return loader.Bytes;

            }
            return null;
        }
        /// <summary>
        /// Answers every request on the unit, walking the file names with the info's cursor. With
        /// an exception, every callback gets it at once. Otherwise each request gets its own
        /// object, plus its own exception when that object is null. A callback that throws is
        /// logged and ends the walk, so later requests get no answer. Either way the unit is
        /// released at the end.
        /// </summary>
        IEnumerator DoLoadOrDownloadCallBack(HandlingFileUnit unit, AssetException exception)
        {
            var dic = unit.CurHandlingFileInfo.DequeueFileName2LoadFiles();
            while (!string.IsNullOrEmpty(dic.Key))
            {
                string filename = dic.Key;
                if (filename.Equals(string.Empty))
                {
                    dic = unit.CurHandlingFileInfo.DequeueFileName2LoadFiles();
                    continue;
                }

                List<LoadFile> loadFiles = dic.Value;

                for (var j = 0; j < loadFiles.Count; j++)
                {
                    LoadFile loadFile = loadFiles[j];
                    // The object is read from the loader only when the load succeeded; with a
                    // shared exception nothing is read.
                    object obj = exception == null ? GetObjectFromFileLoader(unit.CurFileLoader, unit.CurState, filename, loadFile.type) : null;

                    AssetException assetException = exception == null ?
                        GetObjectException(unit, obj, filename, loadFile, unit.CurState) : exception;
                    if (assetException != null)
                    {
                        try
                        {
                            loadFile.cb(null, assetException, loadFile.args);
                        }
                        catch (System.Exception e)
                        {
                            TitanUtil.Log.Error("{0}", e.ToString());
                            ReleaseUnitAndDoNext(unit);
                            yield break;
                        }
                    }
                    else
                    {
                        //合并abd时 dependency abd需要延迟回调，因为listener可能引用dependency abd里面的东西。
                        _waitCbTime += 0.01f;
                        yield return new WaitForSeconds(_waitCbTime);
                        _waitCbTime -= 0.01f;
                        try
                        {
                            // The start-time entry is removed only on success; error callbacks
                            // leave it in place.
                            if (_fileToTime.ContainsKey(unit.CurHandlingFileInfo.Address))
                            {
                                _fileToTime.Remove(unit.CurHandlingFileInfo.Address);

                            }
                            loadFile.cb(obj, assetException, loadFile.args);
                        }
                        catch (System.Exception e)
                        {
                            TitanUtil.Log.Error("{0}", e.ToString());
                            ReleaseUnitAndDoNext(unit);
                            yield break;
                        }
                    }
                }
                dic = unit.CurHandlingFileInfo.DequeueFileName2LoadFiles();
            }

            ReleaseUnitAndDoNext(unit);
        }

        /// <summary>
        /// Runs one pass over a unit: it takes the next address from the unit's list and loads or
        /// downloads it. It then either starts another pass for the remaining addresses or answers
        /// the callbacks. Each pass resets the unit's stall timer and last progress.
        /// </summary>
        IEnumerator DoLoadOrDownloadObjectOrFile(HandlingFileUnit unit)
        {
            string address = string.Empty;

            unit.WaitTime = Time.realtimeSinceStartup;
            // Dependencies come first and the real address last, so only the final pass loads the
            // requested bundle.
            address = unit.CurHandlingFileInfo.FileAddresses.DequeueAddress();
            unit.LastProgress = 0f;

            // The entry is keyed by the real address, so each pass over a unit with dependencies
            // overwrites the same entry.
            _fileToTime[unit.CurHandlingFileInfo.Address] = Time.realtimeSinceStartup;

            //force load from res
            if (unit.CurState == LoadFileState.DoLoad &&
                (!GameRuntime.LoadFromAbd || unit.CurHandlingFileInfo.LoadFromRes))
            {
                // Resource path: a flagged request uses the address as given, while a non-bundle
                // local file is prefixed with LocalHost. This branch reads each result right after
                // creating the loader, without waiting for isDone, and never reaches the stall
                // loop below.
                string path = address;
                if (!unit.CurHandlingFileInfo.LoadFromRes)
                {
                    path = string.Format("{0}{1}", AssetBundlePath.LocalHost, address);
                }
                var currEleNameToLoadFiles = unit.CurHandlingFileInfo.DequeueFileName2LoadFiles();
                if (string.IsNullOrEmpty(currEleNameToLoadFiles.Key))
                {
                    #region asset exception
                    AssetException assetException = new AssetException(AssetExceptionNo.LOAD_OBJECT_NAME_NOT_MATCH, string.Empty, unit.CurHandlingFileInfo.Address);
                    #endregion
                    List<LoadFile> list = currEleNameToLoadFiles.Value;
                    for (var j = 0; j < list.Count; j++)
                    {
                        try
                        {
                            list[j].cb(null, assetException, list[j].args);
                        }
                        catch (System.Exception e)
                        {
                            TitanUtil.Log.Error("{0}", e.ToString());
                            ReleaseUnitAndDoNext(unit);
                            yield break;
                        }

                        ReleaseUnitAndDoNext(unit);
                    }
                    //not remove in loader because gameobject in it
                    yield break;
                }

                while (!string.IsNullOrEmpty(currEleNameToLoadFiles.Key))
                {
                    string filename = currEleNameToLoadFiles.Key;
                    List<LoadFile> loadFiles = currEleNameToLoadFiles.Value;
                    for (var j = 0; j < loadFiles.Count; j++)
                    {
                        // A new loader is created per request, because each request may ask for a
                        // different type from the same path.
                        unit.SetNewFileLoader(path, loadFiles[j].type, 0, HandlingFileUnit.LoadType.LoadAsset);

                        AssetException assetException = null;
                        // A loader error is reported to this request only and ends the whole unit;
                        // the remaining requests on it get no callback.
                        if (unit.CurFileLoader.error != null)
                        {
                            assetException = new AssetException(AssetExceptionNo.LOAD_OBJECT_ERROR, unit.CurHandlingFileInfo.Address, unit.CurFileLoader.error);
                            try
                            {
                                loadFiles[j].cb(null, assetException, loadFiles[j].args);
                            }
                            catch (System.Exception e)
                            {
                                TitanUtil.Log.Error("{0}", e.ToString());
                                ReleaseUnitAndDoNext(unit);
                                yield break;
                            }
                            ReleaseUnitAndDoNext(unit);
                            //not remove in loader because gameobject in it
                            yield break;
                        }
                        // A null object means the path held nothing of the requested type. It
                        // becomes a name-mismatch exception for this request alone, and the walk
                        // continues.
                        Object obj = unit.CurFileLoader.GetObj();

                        if (obj == null)
                        {
                            assetException = new AssetException(AssetExceptionNo.LOAD_OBJECT_NAME_NOT_MATCH, filename, unit.CurHandlingFileInfo.Address);
                        }

                        // Successful callbacks and name-mismatch callbacks alike are staggered
                        // through _waitCbTime.
                        _waitCbTime += 0.01f;
                        yield return new WaitForSeconds(_waitCbTime);
                        _waitCbTime -= 0.01f;
                        LoadFile loadFile = loadFiles[j];
                        try
                        {
                            loadFile.cb(assetException == null ? obj : null, assetException, loadFile.args);
                        }
                        catch (System.Exception e)
                        {
                            TitanUtil.Log.Error("{0}", e.ToString());
                            ReleaseUnitAndDoNext(unit);
                            yield break;
                        }
                    }
                    currEleNameToLoadFiles = unit.CurHandlingFileInfo.DequeueFileName2LoadFiles();
                }

                ReleaseUnitAndDoNext(unit);
                yield break;
            }
            else
            {
                // A file download uses the address itself as the WWW path. Bundle loads and
                // prefetches use Host plus the address, along with the version the holder records
                // for it.
                string path = string.Empty;
                if (unit.CurState == LoadFileState.DoFileDownload)
                {
                    path = address;
                    unit.SetNewFileLoader(path, null, 0, HandlingFileUnit.LoadType.LoadWWW);
                }
                else
                {
                    AssetBundleInfo info = _assetBundleHolder.GetAssetBundleInfo(address);
                    path = string.Format("{0}{1}", AssetBundlePath.Host, address);
                    unit.SetNewFileLoader(path, null, info.Version, HandlingFileUnit.LoadType.LoadFromCache);
                }
            }

            IEnumerator coroutine = null;

            //time out 
            while (!unit.CurFileLoader.isDone)
            {
                // Stall timeout: WaitTime moves forward whenever progress changes, so it fires
                // only after a stall longer than AssetDefine.loadingFileMaxTime. For example, with
                // a 10 second limit, progress stuck at 0.4 from 3 s to past 13 s triggers it.
                // Every request on the unit then receives the timeout.
                if (unit.LastProgress == unit.CurFileLoader.Progress &&
                    Time.realtimeSinceStartup - unit.WaitTime > AssetDefine.loadingFileMaxTime)
                {
                    // Each step of the callback coroutine takes one frame here, because the values
                    // it yields, WaitForSeconds included, are replaced by yield return null.
                    coroutine = DoLoadOrDownloadCallBack(unit, GetTimeOutException(unit, unit.CurState));
                    while (coroutine.MoveNext())
                        yield return null;
                    yield break;
                }
                if (unit.LastProgress != unit.CurFileLoader.Progress)
                    unit.WaitTime = Time.realtimeSinceStartup;
                unit.LastProgress = unit.CurFileLoader.Progress;
                yield return null;
            }

            //loader error
            if (unit.CurFileLoader.error != null)
            {
                // A loader error goes to every request on the unit, with the loader's error text
                // in the exception.
                coroutine = DoLoadOrDownloadCallBack(unit, GetLoaderErrorException(unit, unit.CurState));
                while (coroutine.MoveNext())
                    yield return null;
                yield break;
            }

            //merge
            if (unit.CurHandlingFileInfo.FileAddresses.NeedLoadCount > 0)
            {
                // More addresses remain, so a fresh pass starts for the same unit, which keeps its
                // running slot. The callbacks wait until the real address, last in the list, has
                // loaded.
                StartCoroutine(DoLoadOrDownloadObjectOrFile(unit));
                yield break;
            }

            //pass exception because there is an object or asset
            coroutine = DoLoadOrDownloadCallBack(unit, null);
            while (coroutine.MoveNext())
                yield return null;
        }
    }
}
