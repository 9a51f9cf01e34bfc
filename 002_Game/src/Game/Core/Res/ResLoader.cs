/*
 * Loads a batch of asset URIs through the AssetsManager singleton and reports once. It reports
 * either all loaded data in request order or the first error. Load creates one LoadHandle per
 * batch and passes it, with the slot index, as callback arguments to every GetObject request.
 * CbLoad fills that slot and calls the caller's callback once every slot is filled. The first
 * failure cancels the handle, so any later completion of the same batch, successful or not, is
 * ignored.
 */
using Game.Core.Common;
using Game.Core.Asset;

namespace Game.Core.Res
{
	public sealed class ResLoader
	{
		private sealed class LoadHandle
		{
			private AssetData[] _dataLoaded;

			private int _dataCounter;

			private ResLoader.CbLoadRes _cb;

			private object[] _cbArgs;

			public bool IsLoaded
			{
				get
				{
					// Being canceled keeps this false, so a batch that already reported an error
					// can never also report success.
					return !IsCanceled && this._dataCounter == this._dataLoaded.Length;
				}
			}

			public bool IsCanceled
			{
				get;
				private set;
			}

			public LoadHandle(int size, ResLoader.CbLoadRes cb, object[] cbArgs)
			{
				this._dataLoaded = new AssetData[size];
				this._dataCounter = 0;
				this._cb = cb;
				this._cbArgs = cbArgs;
				this.IsCanceled = false;
			}

			public void Callback(AssetException assetException = null)
			{
				if (this._cb == null)
				{
					return;
				}
				if (assetException != null)
				{
					this._cb(null, assetException, this._cbArgs);
				}
				else
				{
					this._cb(this._dataLoaded, null, this._cbArgs);
				}
			}

			public void Cancel()
			{
				this.IsCanceled = true;
			}

			public void SetLoadedData(int i, AssetData data)
			{
				// Only the first data stored in a slot advances the counter, so a repeated report
				// for the same index cannot push the count past the array length.
				if (this._dataLoaded[i] == null)
				{
					this._dataLoaded[i] = data;
					this._dataCounter++;
				}
			}
		}

		public delegate void CbLoadRes(AssetData[] assetData, AssetException assetException, object[] args);

		public void Load(AssetUri[] uris, ResLoader.CbLoadRes cb, params object[] args)
		{
			ResLoader.LoadHandle loadHandle = new ResLoader.LoadHandle(uris.Length, cb, args);
			// With no URIs no GetObject callback would ever arrive, so the caller is answered at
			// once with an empty array.
			if (uris.Length == 0)
			{
				loadHandle.Callback(null);
				return;
			}
			for (int i = 0; i < uris.Length; i++)
			{
				SingletonBase<AssetsManager>.Instance.GetObject(uris[i], new AssetsManager.CbGetObjectOrGetFile(this.CbLoad), new object[]
				{
					loadHandle,
					i
				});
			}
		}

		private void CbLoad(AssetData assetData, AssetException assetException, object[] args)
		{
			ResLoader.LoadHandle loadHandle = (ResLoader.LoadHandle)args[0];
			if (loadHandle.IsCanceled)
			{
				return;
			}
			if (assetException != null)
			{
				TitanUtil.Log.Error(assetException.ToString(), new object[0]);
				if (!loadHandle.IsCanceled)
				{
					// Canceling before the callback makes every later completion for this batch
					// return at the IsCanceled check above.
					loadHandle.Cancel();
					loadHandle.Callback(assetException);
				}
				return;
			}
			// The slot index was boxed into args by Load alongside the handle.
			int i = (int)args[1];
			loadHandle.SetLoadedData(i, assetData);
			if (loadHandle.IsLoaded)
			{
				loadHandle.Callback(null);
			}
		}
	}
}
