/*
 * Pairs a config's name with the AssetUri to load and, once loaded, the AssetData, holding one
 * AssetsManager reference on that data. Setting new data releases the previous reference first,
 * and Unload releases it. Clone takes its own reference, so each clone must be unloaded
 * separately.
 */
namespace Game.Core.Conf
{
using AssetsManager = Asset.AssetsManager;
using AssetUri = Asset.AssetUri;
using AssetData = Asset.AssetData;
using TypeControl = Asset.TypeControl;

public sealed class ConfigAsset
{
	public ConfigAsset(string configName)
	{
		ConfigName = configName;
		_configToLoad = null;
		_configLoaded = null;
	}
	public string ConfigName { get; private set; }
	public void SetConfigToLoad(AssetUri configUri)
	{
		_configToLoad = configUri;
	}
	public void SetConfigLoaded(AssetData configData)
	{
		if (IsConfigLoaded()) {
			UnloadConfig();
		}
		// The count is increased before the data is stored, which balances the single decrease in
		// UnloadConfig.
		AssetsManager.Instance.IncreaseAssetRefCount(configData);
		_configLoaded = configData;
	}
	public AssetUri GetConfigToLoad()
	{
		return _configToLoad;
	}
	public AssetData GetConfigLoaded()
	{
		return _configLoaded;
	}
	public bool IsLoaded()
	{
		if (!IsConfigLoaded()) {
			return false;
		}
		return true;
	}
	public void Unload()
	{
		UnloadConfig();
	}
	public ConfigAsset Clone()
	{
		var clone = new ConfigAsset(ConfigName);
		if (_configToLoad != null) {
			clone.SetConfigToLoad(_configToLoad);
		}
		if (_configLoaded != null) {
			clone.SetConfigLoaded(_configLoaded);
		}
		return clone;
	}
	
	#region Private Function
	private bool IsConfigLoaded()
	{
		return _configLoaded != null;
	}
	private void UnloadConfig()
	{
		if (!IsConfigLoaded()) {
			return;
		}
		AssetsManager.Instance.DecreaseAssetRefCount(_configLoaded);
		// Clearing the field after releasing it keeps a second Unload from decreasing the count
		// again.
		_configLoaded = null;
	}
	#endregion
	
	#region Private Variable
	private AssetUri _configToLoad;
	private AssetData _configLoaded;
	#endregion
}
}
