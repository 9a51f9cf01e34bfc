using Game.Core.Asset;
using Game.Core.Common;
using System;

namespace Game.Core.Model.Item
{
    /// <summary>
    /// 一個道具由一個模型檔和數個材質檔組成。
    /// 這個類別是用來記錄一個道具資產的載入狀況。
    /// </summary>
    public sealed class ItemAsset
    {
        /// <summary>
        /// The URI is what gets loaded; the data is what was loaded and counted. While the data is
        /// non-null this instance holds one reference count on it.
        /// </summary>
        private AssetUri _itemToLoad;
        private AssetData _itemLoaded;

        /// <summary>
        /// 初始化資產實體。
        /// </summary>
        /// <param name="itemName">道具名稱。</param>
		public ItemAsset(String itemName)
		{
            ItemName = itemName;
			_itemToLoad = null;
			_itemLoaded = null;
		}

        /// <summary>
        /// 取得道具名稱。
        /// </summary>
        public String ItemName
        {
            get;
            private set;
        }

        /// <summary>
		/// 設定道具的 Asset URI。
		/// </summary>
		/// <param name="itemUri">道具的 Asset URI。</param>
        public void SetItemToLoad(AssetUri itemUri)
        {
            _itemToLoad = itemUri;
        }

        /// <summary>
		/// 設定道具資源載入的資料。
		/// </summary>
		/// <param name="itemData">道具資源載入的資料。</param>
        public void SetItemLoaded(AssetData itemData)
        {
            // Attach data
            if (IsItemLoaded())
            {
                // Any previous data releases its count first, so re-setting the same data still
                // leaves exactly one count held by this instance.
                UnloadItem();
            }
            // Every attach adds one reference to the manager's count; UnloadItem is the matching
            // release.
            SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(itemData);
            _itemLoaded = itemData;
        }

        /// <summary>
		/// 取得道具的 Asset URI。
		/// </summary>
		/// <returns>道具的 Asset URI。</returns>
		public AssetUri GetItemToLoad()
		{
			return _itemToLoad;
		}

        /// <summary>
		/// 取得道具資源載入的資料。
		/// </summary>
		/// <returns>道具資源載入的資料。</returns>
		public AssetData GetItemLoaded()
		{
			return _itemLoaded;
		}

        /// <summary>
        /// 查詢資產是否已經載入。
        /// </summary>
        /// <returns>
        /// true 代表已經載入；false 代表還沒載入。
        /// </returns>
        public Boolean IsLoaded()
        {
            if (!IsItemLoaded())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 卸除資產。
        /// </summary>
        public void Unload()
        {
            // Calling it again is a no-op, because UnloadItem returns early once the data is null.
            UnloadItem();
        }

        /// <summary>
        /// 複製道具資產實體。
        /// 可以把資產說明和已載入的資產資料都複製起來。
        /// 注意：這個動作並不會增加已載入的資產之載入次數參考計數。
        /// </summary>
        /// <returns>新的道具資產實體，該實體包含了已載入的道具。</returns>
        public ItemAsset Clone()
        {
            // Going through SetItemLoaded makes the copy take its own reference count, so both
            // instances must be unloaded separately.
            ItemAsset newAsset = new ItemAsset(ItemName);
            if (_itemToLoad != null)
            {
                newAsset.SetItemToLoad(_itemToLoad);
            }
            if (_itemLoaded != null)
            {
                newAsset.SetItemLoaded(_itemLoaded);
            }
            return newAsset;
        }



        /// <summary>
        /// 查詢道具是否已經載入。
        /// </summary>
        private Boolean IsItemLoaded()
        {
            return _itemLoaded != null;
        }

        /// <summary>
        /// 卸除道具資源。
        /// </summary>
        private void UnloadItem()
        {
            if (!IsItemLoaded())
            {
                return;
            }
            // Releases the one count taken in SetItemLoaded; the field is cleared so a second call
            // does nothing.
            SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(_itemLoaded);
            _itemLoaded = null;
        }
    }
}
