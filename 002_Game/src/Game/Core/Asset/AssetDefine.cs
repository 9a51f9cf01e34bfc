/*
 * Holds loading limits and timeouts as static tunables, and builds the base address for asset
 * bundles, switching between the local project folder and a patch-server host.
 */
using UnityEngine;
using System;

namespace Game.Core.Asset
{
    public struct AssetDefine
    {
        public static int loadingFileLoadersMaxNum = 3;//加载中的资源加载器 最多3个
        public static float loadingFileMaxTime = 7;//加载超时从读取文件开始app退到后台恢复之后重求网络
        /// <summary>
        /// 300 seconds; AssetsManager fetches a cached downloaded file again once it is older than
        /// this.
        /// </summary>
        public static float assetbundleHolderUpdateTime = 30 * 10;//holder资源更新时间
        public static float downloadFileMaxTime = 30;//assetbundleinfo下载最长30秒
        /// <summary>
        /// Seconds an asset may sit in the unused cache before UnloadUnusedAssets drops it.
        /// </summary>
        public static float unusedAssetLifeTime = 7;
    }

    public struct AssetBundlePath
    {
        private static string _host = string.Empty;
        public static string Host
        { 
            get
            {
                if (!Game.Core.Common.GameRuntime.LoadFromAbd)
                {
                    return "Assets/Game/";
                }

                if (Game.Core.Common.GameRuntime.LoadAssetBundleFromPatchServer)
                {
                    if (!_host.EndsWith("/"))
                        _host += "/";

                    if (_host.IndexOf("http://") < 0)
                    {
                        return string.Format("http://{0}", _host);
                    }
                }

                return _host;  
            }
            set { _host = value; }
        }

        public static string LocalHost { get { return "Assets/Game/"; } }
        public static string AssetBundleHolderPath { get { return string.Format("{0}holder/assetbundleHolder{1}", Host, ".unity3d"); } }
    }
}
