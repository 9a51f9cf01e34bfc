/*
 * Builds an item object from its prefab asset, either through a callback or as a BuildItemRequest.
 * Build(cb) creates an ItemBuildHandle holding the callback, option flags and a new ItemAsset
 * pointing at the item's URI, then asks AssetsManager for the object. CbLoadItemAsset attaches the
 * loaded data, instantiates it through BuildFromItemAsset and passes the item or the error back
 * through the handle. BuildFromItemAsset can also be used on its own with an already loaded
 * ItemAsset; it throws ItemException on failure and destroys the half-built object first. The
 * builder's option flags are copied into each handle when Build is called.
 */
using Game.Core.Asset;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Util;
using System;
using System.Collections.Generic;
using TitanUtil;
using UnityEngine;
using Object = System.Object;

namespace Game.Core.Model.Item
{
    /// <summary>
    /// 建造道具。
    /// </summary>
    public sealed class ItemBuilder
    {
        /// <summary>
        /// 建構道具建構實體。
        /// </summary>
        /// <param name="itemName">道具名稱。</param>
        public ItemBuilder(String itemName)
        {
            ItemName = itemName;
            // No options are set at first; SetBuilderOption adds bits such as Hiding before Build
            // is called.
            _optionFlags = ItemBuilderOption.None;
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
        /// 建構道具建構選項旗標。
        /// </summary>
        private ItemBuilderOption _optionFlags;

        /// <summary>
        /// 依指定的 ItemAsset 建構一個道具物件。
        /// 這個指定的 ItemAsset 必需先行載入資料。
        /// 
        /// 這個方法是 ItemBuilder.Build() 的實作。
        /// 因為建讀是同步且單影格的動作，所以使用的例外必需是直接被捕捉的。
        /// 另外，又是比較低階的動作，所以用“建構(Construct)”這個字眼比較恰當。
        /// </summary>
        /// <param name="itemAsset">道具資產實體。</param>
        /// <returns>道具物件。</returns>
        public static ItemCtrl BuildFromItemAsset(ItemAsset itemAsset)
        {
            // The asset must already hold loaded data; with none, itemData is null and the next
            // line throws NullReferenceException.
            AssetData itemData = itemAsset.GetItemLoaded();

            // 取得資產的原型(prototype)
			GameObject itemObj = UnityEngine.Object.Instantiate(itemData.Asset) as GameObject;

            // 取得模型資料
			ItemConfig itemConfig = itemObj.GetComponent<ItemConfig>();
			// The prefab must carry an ItemConfig, whose Info supplies the shadow settings for
			// BuildModel and the name lookups for ItemCtrl.
			if (itemConfig == null)
			{
				UnityEngine.Object.Destroy(itemObj);
				throw new ItemException(17, itemObj);
			}
            ItemInfo itemInfo = itemConfig.Info;

            // 建模
            try
            {
				// Any failure here is reported as number 22 after the instance is destroyed, so no
				// half-built object is left behind.
				itemObj = BuildModel(itemObj, itemInfo);
			}
			catch (Exception internalEx)
			{
                UnityEngine.Object.Destroy(itemObj);
                throw new ItemException(22, internalEx.ToString());
			}

            // 初始化組件
			ItemCtrl itemCtrl = null;
			try
			{
				// Adds the controller and hands it the asset and info; a failure becomes number
				// 18, carrying the object and the inner error text.
				itemCtrl = itemObj.AddComponent<ItemCtrl>();
				itemCtrl.Initiate(itemAsset, itemInfo);
			}
			catch (Exception internalEx)
			{
				UnityEngine.Object.Destroy(itemObj);
				throw new ItemException(18, itemObj, internalEx.ToString());
			}

            // The ItemCtrl now holds the ItemAsset, and its OnCtrlDestroy unloads it, so the
            // loaded data stays referenced until the control is destroyed.
            return itemCtrl;
        }

        /// <summary>
        /// 建構道具。
        /// 這個方法把建構道具工作非同步化。
        /// 方法執行完後，使用者將透過回呼函式(delegate)接收建構完成的道具或失敗例外。
        /// </summary>
        /// <param name="cb">道具建造完成的回呼。</param>
        /// <param name="args">使用者自訂參數，將在回呼時提供回使用者。</param>
        public void Build(CbBuildItem cb, params Object[] args)
        {
            ItemBuildHandle handle = new ItemBuildHandle(cb, args);
            handle.OptionFlags = _optionFlags;
            handle.ItemAsset = new ItemAsset(ItemName);
            // Each call builds a fresh ItemAsset, so calling Build twice loads and references the
            // asset twice.
            handle.ItemAsset.SetItemToLoad(ToItemUri(ItemName));

			LoadItemAsset(handle);
        }

        /// <summary>
        /// 建構道具。
        /// </summary>
        /// <returns>可等待的道具建構請求實體。等到該實體的 IsDone 屬性為 true 時，表示建構完成。</returns>
        /// <seealso cref="Game.Core.Async.AsyncOpBase"/>
        public BuildItemRequest Build()
        {
            // Creates a managed request with timeout 30 and starts it only when creation reported
            // no error; the caller then polls IsDone on the returned request.
            BuildItemRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BuildItemRequest>(30f);

            // 發起非同步請求
            if (request.Error == null)
            {
                // OnExecute reads args[0] as the ItemBuilder, so this builder must be the first
                // argument.
                request.Execute(this);
            }

            return request;
        }

        /// <summary>
        /// 查詢指定的道具建構選項是否存在旗標中。
        /// </summary>
        /// <param name="option">要查詢的道具建構選項。</param>
        /// <returns>
        /// true 表示指定選項存在；false 指定選項不存在。
        /// </returns>
        public Boolean HasBuilderOption(ItemBuilderOption option)
        {
            return BitwiseFlagHelper.HasFlag((Int32)_optionFlags, (Int32)option);
        }

        /// <summary>
        /// 設定指定的道具建構選項為旗標。
        /// </summary>
        /// <param name="option">要設定的道具建構選項。</param>
        public void SetBuilderOption(ItemBuilderOption option)
        {
            _optionFlags = (ItemBuilderOption)BitwiseFlagHelper.SetFlag((Int32)_optionFlags, (Int32)option);
        }

        /// <summary>
        /// 設定指定的道具建構選項為非旗標。
        /// </summary>
        /// <param name="option">要設定的道具建構選項。</param>
        public void UnsetBuilderOption(ItemBuilderOption option)
        {
            _optionFlags = (ItemBuilderOption)BitwiseFlagHelper.UnsetFlag((Int32)_optionFlags, (Int32)option);
        }



        /// <summary>
        /// 取得指定道具名稱的原型 Uri。
        /// </summary>
        /// <param name="itemName">道具名稱。</param>
        /// <returns>道具原型 Uri。</returns>
        private static AssetUri ToItemUri(String itemName)
        {
            String uriFormat = "{0}/{1}";
            String uriString = String.Format(uriFormat, ItemPathDefine.Root, itemName);
            // E.g. item name "sword" gives the URI string Root + "/sword", with "sword" as the
            // asset name, loaded as a prefab.
            return new AssetUri(uriString, itemName, TypeControl.Prefab);
        }

        /// <summary>
        /// 以指定的參數進行道具建模。
        /// </summary>
        /// <param name="itemObj">道具物件。</param>
        /// <param name="itemInfo">道具設定資訊。</param>
        private static GameObject BuildModel(GameObject itemObj, ItemInfo itemInfo)
        {
            // 調整平面陰影
            if (itemInfo.FlatMeshShadowEnabled)
            {
                // If the shader cannot be found, the item is built without a shadow and no error
                // is raised.
                Shader flatMeshShadowShader = Shader.Find("Custom/FlatMeshShadow");
                if (flatMeshShadowShader != null)
                {
                    // Only the first MeshRenderer found in the object or its children gets the
                    // shadow material; with none, mesh is null and the build fails as number 22.
                    MeshRenderer mesh = itemObj.GetComponentInChildren<MeshRenderer>();
                    List<Material> materials = new List<Material>(mesh.materials);

                    Material materialExtended = new Material(flatMeshShadowShader);
                    materialExtended.SetColor("_Color", itemInfo.FlatMeshShadowColor);
                    materialExtended.SetFloat("_ShadowPosX", itemInfo.FlatMeshShadowPosX);
                    materialExtended.SetFloat("_ShadowPosZ", itemInfo.FlatMeshShadowPosZ);
                    // The shadow material is appended after the existing ones, so the renderer's
                    // original material slots keep their indices.
                    materials.Add(materialExtended);

                    mesh.materials = materials.ToArray();
                }
            }

            return itemObj;
        }

        /// <summary>
        /// 開始載入道具資產。
        /// </summary>
        /// <param name="handle">道具建構相關資訊。</param>
        private void LoadItemAsset(ItemBuildHandle handle)
        {
            // The handle rides along as the user argument and comes back as args[0] in
            // CbLoadItemAsset.
            SingletonBase<AssetsManager>.Instance.GetObject(handle.ItemAsset.GetItemToLoad(), CbLoadItemAsset, handle);
        }

        /// <summary>
        /// 道具資產資料載入的回呼。
        /// </summary>
        /// <param name="assetData">資產資料。</param>
        /// <param name="assetException">載入例外。</param>
        /// <param name="args">自訂參數。</param>
        private void CbLoadItemAsset(AssetData assetData, AssetException assetException, params Object[] args)
        {
            ItemBuildHandle handle = (ItemBuildHandle)args[0];
            if (assetException != null)
            {
                // Load failures become number 21 with the asset error's message; nothing was
                // attached, so there is nothing to unload.
                handle.Callback(null, new ItemException(21, assetException.Message));
                return;
            }

            // 附加道具資產
            handle.ItemAsset.SetItemLoaded(assetData);

            // 建構道具
            ItemCtrl itemCtrl = null;
            ItemException itemException = null;
            try
            {
                itemCtrl = BuildFromItemAsset(handle.ItemAsset);
                // With the Hiding option, the finished object is deactivated before the caller
                // gets it.
                if (BitwiseFlagHelper.HasFlag((Int32)handle.OptionFlags, (Int32)ItemBuilderOption.Hiding))
                {
                    itemCtrl.gameObject.SetActive(false);
                }
            }
            catch (ItemException ex)
            {
                itemException = ex;
            }
            catch (Exception ex)
            {
                // Errors other than ItemException are wrapped as number 23.
                itemException = new ItemException(23, ex.ToString());
            }
            finally
            {
                if (itemException != null)
                {
                    // Releases the reference count that SetItemLoaded added, since after a failure
                    // no ItemCtrl owns the asset.
                    handle.ItemAsset.Unload();
                }
            }
            
            // 使用者回呼
            handle.Callback(itemCtrl, itemException);
        }

        /// <summary>
        /// 道具建構處理柄。
        /// </summary>
        private sealed class ItemBuildHandle
        {
            private Guid _loadedSceneUid;
            private String _loadedSceneName;
            private CbBuildItem _cb;
            private Object[] _cbArgs;

            public ItemBuildHandle(CbBuildItem cb, Object[] cbArgs)
            {
                // The scene identity is captured when the build starts, so Callback can tell
                // whether the scene changed during loading.
                _loadedSceneUid = GameRuntime.LoadedSceneUid;
                _loadedSceneName = GameRuntime.LoadedSceneName;
                _cb = cb;
                _cbArgs = cbArgs;

                OptionFlags = ItemBuilderOption.None;
                ItemAsset = null;
            }

            public ItemBuilderOption OptionFlags { get; set; }
            public ItemAsset ItemAsset { get; set; }

            public void Callback(ItemCtrl itemCtrl, ItemException itemException)
            {
                // 檢查場景
                if (_loadedSceneUid != GameRuntime.LoadedSceneUid)
                {
                    // The scene has changed, so the item is destroyed and the user callback is
                    // skipped, including for failed builds.
                    if (itemCtrl != null)
                    {
                        itemCtrl.Destroy();
                    }
                    Log.Warn("Ignore user callback since the scene has been changed from '{0}' to '{1}'", _loadedSceneName, GameRuntime.LoadedSceneName);
                    return;
                }

                // 回呼
                if (_cb != null)
                {
                    // If the user callback throws, the item it was given is destroyed and the
                    // error is only logged; the exception does not reach the asset loader.
                    try
                    {
                        _cb(itemCtrl, itemException, _cbArgs);
                    }
                    catch (Exception ex)
                    {
                        if (itemCtrl != null)
                        {
                            itemCtrl.Destroy();
                        }
                        Log.Error("Failed to invoke user callback: {0}", ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 建構完道具的回呼。
        /// </summary>
        public delegate void CbBuildItem(ItemCtrl itemCtrl, ItemException itemException, params Object[] args);
    }
}
