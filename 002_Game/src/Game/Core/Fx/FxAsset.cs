/*
 * Tracks an effect's AssetUri to load and its loaded AssetData, holding one AssetsManager
 * reference on the data. SetFxLoaded releases any previous data before taking the new reference,
 * and Unload releases it. Clone takes a separate reference, so every clone needs its own Unload.
 */
using UnityEngine;

namespace Game.Core.Fx
{
using AssetUri = Asset.AssetUri;
using AssetData = Asset.AssetData;
using AssetsManager = Asset.AssetsManager;
using LogUtil = TitanUtil.Log;

public sealed class FxAsset
{
	public FxAsset(string fxName)
	{
		FxName = fxName;
		_fxToLoad = null;
		_fxLoaded = null;
	}
	public string FxName { get; private set; }
	public void SetFxToLoad(AssetUri fxUri)
	{
		_fxToLoad = fxUri;
	}
	public void SetFxLoaded(AssetData fxData)
	{
		if (IsFxLoaded()) {
			UnloadFx();
		}
		AssetsManager.Instance.IncreaseAssetRefCount(fxData);
		_fxLoaded = fxData;
	}
	public AssetUri GetFxToLoad()
	{
		return _fxToLoad;
	}
	public AssetData GetFxLoaded()
	{
		return _fxLoaded;
	}
	public bool IsLoaded()
	{
		if (!IsFxLoaded()) {
			return false;
		}
		return true;
	}
	public void Unload()
	{
		UnloadFx();
	}
	public FxAsset Clone()
	{
		var clone = new FxAsset(FxName);
		if (_fxToLoad != null) {
			clone.SetFxToLoad(_fxToLoad);
		}
		if (_fxLoaded != null) {
			clone.SetFxLoaded(_fxLoaded);
		}
		return clone;
	}
	private bool IsFxLoaded()
	{
		return _fxLoaded != null;
	}
	private void UnloadFx()
	{
		if (!IsFxLoaded()) {
			return;
		}
		// Clearing the field after releasing it keeps a second Unload from decreasing the count
		// again.
		AssetsManager.Instance.DecreaseAssetRefCount(_fxLoaded);
		_fxLoaded = null;
	}
	
	private AssetUri _fxToLoad;
	private AssetData _fxLoaded;
}
}
