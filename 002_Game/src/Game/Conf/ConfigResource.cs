/*
 * Resource-loading settings: whether to load assets from AssetBundles, whether to fetch them
 * through the patch server, and the build platform and nationality that form the bundle version
 * path.
 */
using Game.Common;
using UnityEngine;

namespace Game.Conf
{
    /// <summary>
    /// 資源讀取的設定檔
    /// </summary>
    public class ConfigResource : ScriptableObject
    {
        [SerializeField]
        private bool _loadAssetFromAssetBundle;

        [SerializeField]
        private bool _useServerPatch;

        [SerializeField]
        private BuildPlatform _buildPlatform = BuildPlatform.AndroidFree;

        [SerializeField]
        private BuildNationality _buildNationality = BuildNationality.Taiwan;

        public bool LoadAssetFromAssetBundle
        {
            get { return _loadAssetFromAssetBundle; }
        }

        public bool UsePatchServerToLoadAbd
        {
            get { return _useServerPatch; }
        }

        /// <summary>
        /// Joins the nationality and the platform group in lower case. Taiwan with AndroidFree,
        /// AndroidPay or Mycard gives "taiwan.android", and Taiwan with IosFree or IosPay gives
        /// "taiwan.ios". A platform missing from the switch leaves the head empty, giving
        /// "taiwan.".
        /// </summary>
        public string BundleVersionPath
        {
            get
            {
                string platformHead = string.Empty;
                switch (_buildPlatform)
                {
                    case BuildPlatform.AndroidFree:
                    case BuildPlatform.AndroidPay:
                    case BuildPlatform.Mycard:
                        platformHead = AssetBundlePathHead.Android.ToString();
                        break;
                    case BuildPlatform.IosFree:
                    case BuildPlatform.IosPay:
                        platformHead = AssetBundlePathHead.Ios.ToString();
                        break;
                }
                return string.Format("{0}.{1}", _buildNationality, platformHead).ToLower();
            }
        }
    }
}
