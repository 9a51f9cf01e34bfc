using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Game.Map
{
    /// <summary>
    /// 地图项
    /// </summary>
    public class MapItem : MonoBehaviour
    {
        #region Field
        /// <summary>
        /// 地图Id
        /// </summary>
        [SerializeField]
        private int _mapId;
        /// <summary>
        /// Assigned in the inspector; only exposed through TipButton.
        /// </summary>
        [SerializeField]
        private UIButton _tipBtn;
        /// <summary>
        /// Read from the same GameObject in Awake, so Button is null before Awake runs.
        /// </summary>
        private UIButton _btn;
        #endregion


        #region Properties

        /// <summary>
        /// 地图ID。
        /// Id =1 章节序数1；
        /// Id =2 章节序数2。
        /// </summary>
        public int MapId
        {
            get
            {
                return _mapId;
            }
        }

        public UIButton Button
        {
            get
            {
                return _btn;
            }
        }

        public UIButton TipButton
        {
            get
            {
                return _tipBtn;
            }
        }
        #endregion

        #region UnityMessage
        // Use this for initialization
        void Awake()
        {
            _btn = this.GetComponent<UIButton>();
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
        #endregion

    }
}
