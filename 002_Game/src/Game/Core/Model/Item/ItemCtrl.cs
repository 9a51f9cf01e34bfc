using Game.Core.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace Game.Core.Model.Item
{
    /// <summary>
    /// 實際道具操控。
    /// </summary>
    public sealed class ItemCtrl : CtrlBase, IHardpointAttachable
    {
        /// <summary>
        /// Cached once per type and used as the prefix in ToCtrlName.
        /// </summary>
        private static String _ctrlName = typeof(ItemCtrl).Name;

        /// <summary>
        /// 道具資產實體。
        /// </summary>
        private ItemAsset _itemAsset;

        /// <summary>
        /// 道具資訊客戶端。
        /// </summary>
        private ItemInfo _itemInfo;

        /// <summary>
        /// 主要材質參考。
        /// </summary>
        private Material _itemMainMaterial;



        /// <summary>
        /// 取得道具名稱。
        /// </summary>
        public String ItemName
        {
            get
            {
                return _itemAsset.ItemName;
            }
        }



        /// <summary>
        /// 推動控制器初始化的實作。
        /// 這裡將做控制器初始化時期的動作。
        /// </summary>
        /// <param name="args">初始化參數集合。
        /// 第一個 `ItemAsset` 型態的參數記錄道具資產實體。
        /// 第二個 `ItemInfo` 型態的參數記錄道具資訊客戶端。</param>
        protected override void OnCtrlInitiate(params Object[] args)
        {
            _itemAsset = (ItemAsset)args[0];
            _itemInfo = (ItemInfo)args[1];
            // The renderer's material accessor gives this instance its own copy, so later changes
            // affect only this item and not the shared asset.
            _itemMainMaterial = renderer.material;
        }

        /// <summary>
        /// 推動控制器摧毀前的實作。
        /// 這裡將做控制器摧毀時期的動作。
        /// </summary>
        protected override void OnCtrlDestroy()
        {
            // Releases the asset reference count handed over by BuildFromItemAsset.
            _itemAsset.Unload();
            _itemAsset = null;
            _itemInfo = null;
			_itemMainMaterial = null;
		}

        /// <summary>
        /// 複製一個一模一樣的控制器。
        /// </summary>
        /// <returns>新的控制器實體。</returns>
        protected override CtrlBase OnCtrlClone()
        {
            ItemCtrl newItemCtrl = null;
            ItemAsset newItemAsset = null;
            try
            {
                // 複製資產
                newItemAsset = _itemAsset.Clone();

                // 複製模型
                newItemCtrl = ItemBuilder.BuildFromItemAsset(newItemAsset);
            }
            catch (Exception ex)
            {
                // 釋放已經複製得資產
                if (newItemAsset != null)
                {
                    newItemAsset.Unload();
                }
                // 丟出例外
                throw ex;
            }
            return newItemCtrl;
        }

        /// <summary>
        /// 取得控制器名稱。
        /// 覆寫該方法可得到更豐富的名稱資訊。
        /// </summary>
        protected override String ToCtrlName()
        {
            return String.Format("{0}({1})", _ctrlName, ItemName);
        }



        /// <summary>
        /// 查詢道具是否存在指定的材質名稱。
        /// </summary>
        /// <param name="materialName">材質名稱。</param>
        /// <returns>true 表示存在；false 則不存在。</returns>
        public Boolean HasMaterialToAlter(String materialName)
        {
            return _itemInfo.HasMaterial(materialName);
        }

        /// <summary>
        /// 取得道具主要材質的名稱。
        /// </summary>
        /// <returns>材質名稱。</returns>
        public String GetMainMaterialName()
        {
            return _itemMainMaterial.name;
        }

        /// <summary>
        /// 變更道具模型的主要材質。
        /// </summary>
        /// <param name="materialName">材質名稱。</param>
        /// <param name="defaultRenderQueue">設定新材質的渲染佇列為預設值。</param>
        public void AlterMainMaterial(String materialName, Boolean defaultRenderQueue = true)
        {
			Material newMaterial = _itemInfo.GetMaterial(materialName);
			// The copy is renamed and its properties overwritten in place, so GetMainMaterialName
			// reports the new name afterwards.
			_itemMainMaterial.name = materialName;
			_itemMainMaterial.CopyPropertiesFromMaterial(newMaterial);
            if (defaultRenderQueue)
            {
                // CopyPropertiesFromMaterial does not carry the render queue over, so it is copied
                // separately when requested.
                _itemMainMaterial.renderQueue = newMaterial.renderQueue;
            }
        }

        /// <summary>
        /// 覆寫道具的渲染佇列值。
        /// 覆寫渲染佇列值大部分發生在使用極光折射特效(Aurora Refraction)的時候，
        /// 使用者因進行某些動作，我們不得不改變道具的渲染佇列值，以改變所屬的實際場景及其它道具的渲染順序(Order)。
        /// 如果對 Unity 的渲染機制有興趣，可下車去看 Unify 官方線上文件，搜尋 Queue 一字，
        /// 第一筆搜尋結果比較完整地敘述了渲染佇列(Render Queue)的使用方法及部份原始碼。
        /// </summary>
        /// <param name="renderQueue">渲染佇列值(整數)。</param>
        public void OverrideMaterialRenderQueue(Int32 renderQueue)
        {
            // The override lasts until the next AlterMainMaterial call with defaultRenderQueue
            // true, which resets it.
            _itemMainMaterial.renderQueue = renderQueue;
        }



        /// <summary>
        /// 查詢道具是否存在指定的掛接點名稱。
        /// </summary>
        /// <param name="hpName">掛接點名稱。</param>
        /// <returns>
        /// 查詢結果。
        /// 如果為 true 表示存在；false 則不存在。
        /// </returns>
        public Boolean HasHp(String hpName)
        {
            return _itemInfo.HasHp(hpName);
        }

        /// <summary>
        /// 取得道具的掛接點實體。
        /// </summary>
        /// <param name="hpName">掛接點名稱。</param>
        /// <returns>掛接點實體。</returns>
        public Hardpoint GetHp(String hpName)
        {
            return _itemInfo.GetHp(hpName);
        }

        /// <summary>
        /// 把道具佈署到場景中的掛接點底下。
        /// </summary>
        /// <param name="hp">掛接點實體。</param>
        public void AttachToHp(Hardpoint hp)
        {
            if (hp == null)
            {
                return;
            }

            // 換繼承關係
            transform.parent = hp.Hp;

            // 把模型轉到定位
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			// The rotation is relative to the point's axes because local rotation was just
			// cleared.
			transform.Rotate(hp.AngleToCalibrate);
        }

        /// <summary>
        /// 把道具從場景中的掛接點脫離出來。
        /// </summary>
        /// <param name="hp">掛接點實體。</param>
        public void DetachFromHp(Hardpoint hp)
        {
            if (hp == null)
            {
                return;
            }

            // 檢查脫離的點和道具原本依附的點是否相同
            if (transform.parent == null)
            {
                return;
            }
            // The detach only happens when the current parent is this exact point; otherwise the
            // call does nothing.
            if (transform.parent.GetInstanceID() != hp.Hp.GetInstanceID())
            {
                return;
            }

            // 換繼承關係
            transform.parent = null;
		}

        /// <summary>
        /// 把道具從場景中的掛接點脫離出來。
        /// </summary>
        public void DetachFromAnyHp()
        {
            // 檢查道具原本有沒有依附的點
            if (transform.parent == null)
            {
                return;
            }

            // 直接清除繼承者
            transform.parent = null;
        }
    }
}
