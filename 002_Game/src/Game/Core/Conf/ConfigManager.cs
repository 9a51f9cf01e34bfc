/*
 * Loads every config named by the string constants of ConfigNameDefine as ScriptableObject assets
 * and serves them by their runtime type. LoadAllConfigs builds a ConfigAsset per name inside a
 * LoadingHandle, stores the handle so that IsLoading turns true, and requests each asset from
 * AssetsManager. Each asset callback stores its data. Once all assets are loaded, or on the first
 * failure, the handle calls CbLoadAllConfigs, which either swaps in the new set or records the
 * error, and then clears the handle. Results are read through GetConfig and Error.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Game.Core.Conf
{
using SingletonBase = Common.SingletonBase<ConfigManager>;
using FilePath = Common.FilePath;
using GameRuntime = Common.GameRuntime;
using ExceptionBase = Common.ExceptionBase;
using AssetUri = Asset.AssetUri;
using AssetData = Asset.AssetData;
using AssetsManager = Asset.AssetsManager;
using TypeControl = Asset.TypeControl;
using LogUtil = TitanUtil.Log;

public sealed class ConfigManager : SingletonBase
{
	#region Sub Class

	private sealed class LoadingHandle
	{
		private CbLoading _cb;
		private object[] _cbArgs;
	public LoadingHandle(CbLoading cb, object[] cbArgs)
	{
		_cb = cb;
		_cbArgs = cbArgs;
		ConfigAssets = null;
		Interrupted = false;
	}
	public Dictionary<string, ConfigAsset> ConfigAssets { get; set; }
	public bool Interrupted { get; set; }
	public void Callback(ConfigException configException)
	{
		if (_cb == null) {
			return ;
		}
		// If the completion callback throws, the assets held by this handle are unloaded and the
		// exception is logged.
		try {
			_cb(configException, _cbArgs);
		}
		catch (Exception e) {
			if (ConfigAssets != null) {
				foreach (ConfigAsset configAsset in ConfigAssets.Values) {
					configAsset.Unload();
				}
			}
			LogUtil.Error("Failed to invoke user callback: {0}", e.ToString());
		}
	}
	}
	#endregion
	#region Definition	
	private delegate void CbLoading(ConfigException configException, params object[] args);
	#endregion


	#region Life Cycle Function
	
	public ConfigManager()
		: base()
	{
	}
	
	#endregion

	#region Public Function
	public bool IsLoading
	{
		get { return _handle != null; }
	}
	public ExceptionBase Error { get; private set; }
	public void LoadAllConfigs()
	{
		// A second call while a load is pending is ignored.
		if (IsLoading) {
			return ;
		}
		var handle = new LoadingHandle(CbLoadAllConfigs, null);
		handle.ConfigAssets = new Dictionary<string, ConfigAsset>();
		for (int i = 0; i < _configNames.Length; ++i) {
			string configName = _configNames[i];
			// A name listed twice keeps its first entry and logs a warning.
			if (handle.ConfigAssets.ContainsKey(configName)) {
				LogUtil.Warn("Duplicate config name '{0} detected", configName);
				continue;
			}
			handle.ConfigAssets[configName] = new ConfigAsset(configName);
			handle.ConfigAssets[configName].SetConfigToLoad(ToConfigUri(configName));
		}
		// The handle is stored before any request goes out, because CbLoadAllConfigs returns early
		// unless IsLoading is true, and callbacks may arrive during LoadAllConfigAssets.
		_handle = handle;
		LoadAllConfigAssets(handle);
	}
	public T GetConfig<T>() where T : ScriptableObject
	{
		AssetData assetData = null;
		ConfigAsset configAsset = null;
		// Lookup is by the requested type; the result is null when no config of that exact runtime
		// type is loaded.
		_configAssets.TryGetValue(typeof(T), out configAsset);
		if (configAsset != null) {
			assetData = configAsset.GetConfigLoaded();
		}
		return assetData != null ? (T)assetData.Asset : null;
	}
	#endregion
	
	#region Unity Function
	private void Awake()
	{
		_configNames = GetAllConfigNames();
		_configAssets = null;
		_handle = null;
		Error = null;
	}
	private void OnDestroy()
	{
		// During shutdown the references are left as they are.
		if (GameRuntime.IsShuttingDown) {
			return ;
		}
		UnloadAllConfigs();
		_configAssets = null;
	}
	#endregion
	
	#region Static Function
	private static AssetUri ToConfigUri(string configName)
	{
		// Formatting with the pattern {0} yields ConfPath unchanged.
		var prefix = "{0}";
		var path = string.Format(prefix, FilePath.ConfPath);
		return new AssetUri(path, configName, TypeControl.ScriptableObject);
	}
	#endregion
	
	#region Private Function
	private string[] GetAllConfigNames()
	{
		var names = new List<string>();
		const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
		FieldInfo[] fields = typeof(ConfigNameDefine).GetFields(flags);
		foreach (FieldInfo field in fields) {
			// Only const fields qualify, meaning IsLiteral is true and IsInitOnly is false; static
			// readonly fields are skipped.
			if (field.IsLiteral == false || field.IsInitOnly == true) {
				continue;
			}
			if (field.FieldType != typeof(string)) {
				continue;
			}
			names.Add((string)field.GetValue(null));			
		}
		return names.ToArray();
	}
	private void CbLoadAllConfigs(ConfigException configException, params object[] args)
	{
		if (!IsLoading) {
			return ;
		}
		// On success, the previous set is released and replaced, keyed by each asset's runtime
		// type, so two configs of the same type leave only the last one iterated. On failure, the
		// previous set stays in place and only Error records the exception.
		if (configException == null) {
			UnloadAllConfigs();
			_configAssets = new Dictionary<Type, ConfigAsset>();
			foreach (ConfigAsset configAsset in _handle.ConfigAssets.Values) {
				AssetData assetData = configAsset.GetConfigLoaded();
				_configAssets[assetData.Asset.GetType()] = configAsset;
			}
		}
		_handle = null;
		Error = configException;
	}
	private void LoadAllConfigAssets(LoadingHandle handle)
	{
		foreach (var assetPair in handle.ConfigAssets) {
			AssetsManager.Instance.GetObject(assetPair.Value.GetConfigToLoad(),
					CbLoadAllConfigAssets, handle, assetPair.Key);
		}
	}
	private void CbLoadAllConfigAssets(AssetData assetData, Game.Core.Asset.AssetException assetException,
			params object[] args)
	{
		LoadingHandle handle = (LoadingHandle)args[0];
		string configName = (string)args[1];
		// Only the first failure reports an error; later callbacks see Interrupted instead.
		if (assetException != null && !handle.Interrupted) {
			handle.Interrupted = true;
			handle.Callback(new ConfigException(1, assetException.Message));
		}
		// Once the load is interrupted, each later callback returns before storing its data and
		// unloads the handle's assets again; Unload on an asset without data does nothing.
		if (handle.Interrupted) {
			foreach (ConfigAsset configAsset in handle.ConfigAssets.Values) {
				configAsset.Unload();
			}
			return ;
		}
		handle.ConfigAssets[configName].SetConfigLoaded(assetData);
		// Completion waits until every ConfigAsset in the handle holds data; the callback that
		// fills the last one reports success.
		foreach (ConfigAsset configAsset in handle.ConfigAssets.Values) {
			if (!configAsset.IsLoaded()) {
				return ;
			}
		}
		handle.Callback(null);
	}
	private void UnloadAllConfigs()
	{
		if (_configAssets == null) {
			return ;
		}
		foreach (ConfigAsset configAsset in _configAssets.Values) {
			configAsset.Unload();
		}
	}
	#endregion
	
	private string[] _configNames;
	private Dictionary<System.Type, ConfigAsset> _configAssets;
	private LoadingHandle _handle;

}
}
