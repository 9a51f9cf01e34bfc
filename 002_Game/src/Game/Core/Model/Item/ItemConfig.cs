/*
 * Unity component that stores one serialized ItemInfo on an item prefab;
 * ItemBuilder.BuildFromItemAsset requires it and fails with number 17 when it is absent.
 */
using Game.Core.Common;
using UnityEngine;

namespace Game.Core.Model.Item
{
    /// <summary>
    /// Item 系統中道具建模的參數配置。
    /// </summary>
    public sealed class ItemConfig : MonoBehaviour
    {
        /// <summary>
        /// 道具建模資訊組態。
        /// </summary>
        [SerializeField()]
        private ItemInfo _info = null;



        /// <summary>
        /// 取得或設定道具建模資訊。
        /// </summary>
        public ItemInfo Info
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value;
            }
        }
    }
}
