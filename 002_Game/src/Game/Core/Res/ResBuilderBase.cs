using System;
using System.Collections.Generic;
using UnityEngine;

using Game.Core.Asset;

namespace Game.Core.Res
{
    /// <summary>
    /// 建置器基底類別。
    /// 資源的建置比較像實體工廠的概念，所以提供 ClonePrototype 相關函式介面。
    /// </summary>
    public abstract class ResBuilderBase
    {
        /// <summary>
        /// Keyed by the URI string, so setting the same URI again replaces the earlier prototype.
        /// </summary>
        private Dictionary<String, UnityEngine.Object> _assets;

        /// <summary>
        /// 建置資源。
        /// 此方法由繼承類別自行實作。
        /// </summary>
        /// <returns>建置完成的 Unity Object。</returns>
        public abstract UnityEngine.Object Build();

        /// <summary>
        /// 初始化資源建置器。
        /// </summary>
        public ResBuilderBase()
        {
            _assets = new Dictionary<String, UnityEngine.Object>();
            Spec = null;
        }

        /// <summary>
        /// 取得資源建構之條件。
        /// </summary>
        public ResSpecBase Spec
        {
            get;
            private set;
        }

        /// <summary>
        /// 設定資源建構之條件。
        /// </summary>
        /// <param name="spec">資源建構條件。</param>
        public void SetSpec(ResSpecBase spec)
        {
            Spec = spec;
        }

        /// <summary>
        /// 設定實體原型。
        /// </summary>
        /// <param name="uri">實體原型資產位址。</param>
        /// <param name="proto">實體原型。</param>
        public void SetAssetPrototype(AssetUri uri, UnityEngine.Object proto)
        {
            // Overwrites any earlier prototype stored under the same URI.
            _assets[uri.ToString()] = proto;
        }

        /// <summary>
        /// 複製資產。
        /// </summary>
        /// <param name="uri">來源資產的資產位址。</param>
        /// <returns>複製完成之資產。</returns>
        public T CloneAsset<T>(AssetUri uri) where T : UnityEngine.Object
        {
            return CloneAsset(uri) as T;
        }

        /// <summary>
        /// 複製資產。
        /// </summary>
        /// <param name="uri">來源資產的資產位址。</param>
        /// <returns>複製完成之資產。</returns>
        public UnityEngine.Object CloneAsset(AssetUri uri)
        {
            // An unset URI makes the dictionary indexer throw KeyNotFoundException rather than
            // return null.
            UnityEngine.Object clone = UnityEngine.Object.Instantiate(_assets[uri.ToString()]);
            // The clone is deactivated until the builder has finished re-parenting it, so setup
            // costs are not paid while it is active.
            if (clone != null)
            {
                // 在設定 ResBuilder* Renderer 時會被改繼承者
                // 這裡要先 deactive 以便把成本做在 res_x_builder 而非 builder*
                ResUtil.TrySetActive(clone, false); 
            }
            return clone;
        }

        /// <summary>
        /// 釋放資產。
        /// </summary>
        /// <param name="clone">要釋放的資產。</param>
        public void DestroyAssetClone(UnityEngine.Object clone)
        {
            ResUtil.Destroy(clone);
        }
    }
}
