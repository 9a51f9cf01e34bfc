/*
 * Unity component that stores one serialized CharPartInfo on a part's object and exposes it
 * through Info, so the part's build settings travel with its prefab; it holds no logic of its own.
 */
using Game.Core.Common;
using UnityEngine;

namespace Game.Core.Model.Character
{
    /// <summary>
    /// Character 系統中零件建模的參數配置。
    /// </summary>
    public sealed class CharPartConfig : MonoBehaviour
    {
        /// <summary>
        /// 零件建模資訊組態。
        /// </summary>
        [SerializeField()]
        private CharPartInfo _info = null;



        /// <summary>
        /// 取得或設定零件建模資訊。
        /// </summary>
        public CharPartInfo Info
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
