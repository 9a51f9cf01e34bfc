using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Core.Form
{
using SingletonBase = Common.SingletonBase<DesignTableManager>;
using AssetUri = Asset.AssetUri;
using AssetData = Asset.AssetData;
using AssetException = Asset.AssetException;
using AssetsManager = Asset.AssetsManager;
using GameRuntime = Common.GameRuntime;
using TypeControl = Asset.TypeControl;
using LogUtil = TitanUtil.Log;
using Stopwatch = System.Diagnostics.Stopwatch;

/// <summary>
/// Loads design tables by file name, holds one reference count per loaded table, maps asset types
/// to file names, and reloads a table when it is read at least 5 minutes after its last load.
/// </summary>
public class DesignTableManager : SingletonBase
{
	#region Public Function
	
	#region Life Cycle Function
	
	public DesignTableManager()
		: base()
	{
		
	}
	
	#endregion
	
	#region Public Function
	
	#region Public Function API
	
    public float Progress
    {
        get {
            if (_isReady)
            {
                return 1.0f;
            }
            // If the list is empty and not yet ready, this divides zero by zero.
            return _loadedCount / (float)_preloadTableList.Count;
        }
    }
    public bool Ready
    {
        get {
            // Until ready, this checks every listed table, so it costs one lookup per table.
            if (!_isReady)
            {
                for (int i = 0; i < _preloadTableList.Count; ++i)
                {
                    var loaded = CheckDesignFileLoaded(_preloadTableList[i]);
                    if (!loaded)
                    {
                        return false;
                    }
                }
                return true;
            }           
            return _isReady;
        }
    }

    public bool PreloadedAll
    {
        get { return _preloadedAll; }
    }
	
	/// <summary>
    /// Total contain scripts  
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	public int NeedPreloadTotal
	{
		get { return _preloadTableList.Count; }
	}
	
	/// <summary>
    /// Successful loading table  
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	public int AlreadyPreloadCount
	{
		get { return _loadedCount; }
	}
    /// <summary>
    /// Agreed on a series of configuration files directory the FormPathDefine. cs
    /// </summary>
    public void PreloadAllDesignTable()
    {
        // The full scan runs once until ClearAllDesignData resets the flag.
        if (_preloadedAll)
        {
            return;
        }
		
		var dicType = DesignUtil.ScanGameDesignTableAttributes();

		foreach (var tableName in dicType.Keys)
		{
			AddPreloadDesignTable(tableName, true);	
		}
		// Loading is over.
		_preloadedAll = true;
    }
	
	/// <summary>
	/// Loading object FileName
	/// </summary>
	/// <param name="fileName">
	/// A <see cref="System.String"/>
	/// </param>

	public void AddPreloadDesignTable(string fileName, bool enforce = false)
	{
		// Without enforce, a table that is already loaded or already queued is skipped; with
		// enforce, it is always requested again.
		if (!enforce && GetDesignTable(fileName) != null) {
			return ;
		}
		if (_preloadTableList.Contains(fileName) && enforce == false) {
			return ;
		}
		//Exists, but is not loaded, and now the need for reload, such as the angles of the shop and load table and received reissued
		if (_isReady == true) {
			_isReady = false;
		}
		
		if (!_preloadTableList.Contains(fileName)) {
			_preloadTableList.Add(fileName);
		}
		else {
			// A requested reload lowers the count; PreLoadAssetFinish raises it again when the
			// reloaded table arrives.
			--_loadedCount;
		}
		
		DoLoadingAsset(fileName, PreLoadAssetFinish);
	}
	
	/// <summary>
	/// Get the default sheet object
	/// </summary>
	/// <returns>
	/// A <see cref="UnityEngine.Object"/>
	/// </returns>
	public T GetDesignTable<T>() where T : UnityEngine.Object
	{
		Type type = typeof(T);
		if (_type2TableNameMap.ContainsKey(type)) {
			var name = _type2TableNameMap[type];
			return GetDesignTable(name) as T;
		}
		return null;
	}
	
	/// <summary>
	/// Get the specified file contains the object
	/// </summary>
	/// <param name="name">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="UnityEngine.Object"/>
	/// </returns>
	public UnityEngine.Object GetDesignTable(string name)
	{		
		var ret = _tables.ContainsKey(name) ? _tables[name].Asset : null;
		if (ret != null) {
			// Reading a table can start the timed update check.
			CheckAssetData(ret.name);
		}
		return ret;
	}
	
	/// <summary>
	/// Clear sd_data all
	/// </summary>
	public void ClearAllDesignData()
	{
        // During shutdown reference counts are not decreased, but local state is still cleared.
        if (!GameRuntime.IsShuttingDown) {
            foreach (var assetData in _tables.Values) {
                AssetsManager.Instance.DecreaseAssetRefCount(assetData);
            }
        }
		_tables.Clear();
		_preloadTableList.Clear();
		_checkTableList.Clear();
		_preloadedAll = false;
		_isReady = false;
		_loadedCount = 0;
		_checkTableDic.Clear();
		_type2TableNameMap.Clear();
        _needUpdateHandler = null;
	}
	
	#endregion
	
	#region Public Function UI Schedule
	
	#endregion
	#endregion
	#endregion	
	
	#region Unity Function
	
	private void Awake()
	{
		GameRuntime.Touch();
		_tables = new Dictionary<string, AssetData>();
		_preloadTableList = new List<string>();
		_checkTableList = new List<string>();
		_isReady = false;
		_preloadedAll = false;
		_loadedCount = 0;
		_checkTableDic = new Dictionary<string, float>();
		_type2TableNameMap = new Dictionary<Type, string>();
	}
	
	private void Start() {}
	private void Update() {}
	
	/// <summary>
	/// Lifecycle end call is to clear data
	/// </summary>
	private void OnDestroy()
	{
		ClearAllDesignData();
	}
	#endregion
	
	#region Private Function
	//File to check, if it is to renew
	public delegate bool DesignNeedUpdateHandler(string fileName);
	
	private void CheckAssetData(string fileName)
	{
		// Each one of the asset file check once every 5 minutes.
		if (_checkTableDic.ContainsKey(fileName) && (Time.realtimeSinceStartup - _checkTableDic[fileName]) > 300f && !_checkTableList.Contains(fileName)) {
			_checkTableList.Add(fileName);
			DoLoadingAsset(fileName, CheckAssetDataFin);
		}
	}
	
	private void DoLoadingAsset(string fileName, AssetsManager.CbGetObjectOrGetFile cb)
	{
        var petPath = FormPathDefine.JSONPACKROOT;  
		var path = string.Format("{0}", petPath);
		
		AssetUri uri = new AssetUri(path, fileName, TypeControl.ScriptableObject);
		AssetsManager.Instance.GetObject(uri, cb, fileName);
	}
	
	private bool CheckDesignFileLoaded(string fileName)
	{
		return _tables.ContainsKey(fileName);
	}
	
	/// <summary>
	/// The new asset replaces the stored one only when its Uri differs and the registered handler
	/// agrees; the old reference is then released and the new one counted. The check time is not reset.
	/// </summary>
	private void CheckAssetDataFin(AssetData assetData, AssetException assetException, params object[] args)
	{
		var fileName = args[0] as string;
		_checkTableList.Remove(fileName);
		if (assetData != null) {

			// Not to the same resources
			if (assetData.Uri != _tables[fileName].Uri) {
				if (_needUpdateHandler != null)	{
					bool isRenewal = _needUpdateHandler(fileName);
					// Server to determine whether need to update .
					if (isRenewal) {
						AssetsManager.Instance.DecreaseAssetRefCount(_tables[fileName]);
						_tables[fileName] = assetData;
						AssetsManager.Instance.IncreaseAssetRefCount(assetData);
					}
				}
			}
		}
        else
        {
            LogUtil.Error(assetException.Message);
        }
	}
	
	private void PreLoadAssetFinish(AssetData assetData, AssetException assetException, params object[] args)
	{
		var fileName = args[0] as string;
		if (assetData != null) {
            // On the first load the type is mapped, the reference count is raised and the counter
            // goes up; a type already mapped is logged and keeps its first file.
            if (!_tables.ContainsKey(fileName)) {
                _tables.Add(fileName, assetData);
                // Increase the asset to add reference Reference count 1
                if (!_type2TableNameMap.ContainsKey(assetData.Asset.GetType()))
                {
                    _type2TableNameMap.Add(assetData.Asset.GetType(), fileName);
                }
                else
                {
                    LogUtil.Error("DesignTableManager: already has some type {0}, file name is {1}.",
                        assetData.Asset.GetType(), fileName);
                }
                _checkTableDic[fileName] = Time.realtimeSinceStartup;
                AssetsManager.Instance.IncreaseAssetRefCount(assetData);
				_loadedCount++;
            }
            else {
                // Complete overlay method to load is only in a few cases, but still to be able to do a few levels of UI level differences and network updates
                // New resources, discard the old resources
                AssetsManager.Instance.DecreaseAssetRefCount(_tables[fileName]);
                _tables[fileName] = assetData;
                AssetsManager.Instance.IncreaseAssetRefCount(assetData);
                _checkTableDic[fileName] = Time.realtimeSinceStartup;
                _loadedCount++;
            }
		}
		else {			
            // A failed file is dropped from the list so that Ready can still become true.
            _preloadTableList.Remove(fileName);
			LogUtil.Error("The file ({0}) is not loaded. Beacause error:{1}", fileName, assetException.Message);
		}
		// Ready is recomputed only once the count has caught up with the list.
		if (_loadedCount >= _preloadTableList.Count) {
            _isReady = Ready;
        }
	}
	
	#endregion
	
	#region Private Property
	
	#endregion
	
	#region Private Variable
	
	private Dictionary<string, AssetData> _tables;
	
	/// <summary>
	/// Good file to load the list
	/// </summary>
	private List<string> _preloadTableList;
	
	/// <summary>
	/// Load a good file that is to update the list
	/// </summary>
	private List<string> _checkTableList;
	
	/// <summary>
	/// Each file this time to determine whether to update
	/// </summary>
	private Dictionary<string, float> _checkTableDic;
	
	/// <summary>
	/// Has been fully loaded
	/// </summary>
	private bool _isReady;
	
	/// <summary>
	/// Have to finish loading
	/// </summary>
	private bool _preloadedAll;
	
	/// <summary>
	/// Loaded quantity
	/// </summary>
	private int _loadedCount;
	
	private DesignNeedUpdateHandler _needUpdateHandler;
	
	/// <summary>
	/// Replenish Type to fileName group many projects can find a relatively quick
	/// </summary>
	private Dictionary<System.Type, string> _type2TableNameMap;
	
	#endregion
	
	/// <summary>
	/// Only one handler is kept; registering again replaces it.
	/// </summary>
	public void RegisterDesignNeedUpdateHandler(DesignNeedUpdateHandler handler)
	{
		_needUpdateHandler = handler;
	}
}
}
