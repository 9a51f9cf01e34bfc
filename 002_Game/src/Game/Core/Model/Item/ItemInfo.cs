/*
 * Holds an item's serialized build settings: named materials, its hard points, and the flat mesh
 * shadow values that ItemBuilder.BuildModel reads. Materials and hard points are looked up by name
 * through dictionaries that are filled from the arrays on first use and then kept. GetMaterial and
 * GetHp throw ItemException numbers 2 and 1 when a name is absent; HasMaterial and HasHp only
 * report presence.
 */
using Game.Core.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Core.Model.Item
{
    /// <summary>
    /// 道具配置資訊客戶端。
    /// </summary>
    [Serializable()]
    public sealed class ItemInfo : IHardpointConfigurable
    {
        #region Hardpoint configuration

        /// <summary>
        /// 道具材質陣列。
        /// </summary>
        [SerializeField()]
        private Material[] _materials = new Material[0];

        /// <summary>
        /// 其它掛接點。
        /// </summary>
        [SerializeField()]
        private Hardpoint[] _hpOthers = new Hardpoint[0];

        #endregion

        #region Shadow configuration

        /// <summary>
        /// Read by ItemBuilder.BuildModel: when enabled, the color and the two offsets go into an
        /// extra shadow material on the item's first MeshRenderer.
        /// </summary>
        [SerializeField()]
        private Boolean _flatMeshShadowEnabled = false;

        [SerializeField()]
        private Color _flatMeshShadowColor;

        [SerializeField()]
        private Single _flatMeshShadowPosX = 0f;

        [SerializeField()]
        private Single _flatMeshShadowPosZ = 0f;

        #endregion

        /// <summary>
        ///	道具材質陣列參考。用於物件材質更換。
        /// </summary>
        private Dictionary<String, Material> _materialLookup = null;

        /// <summary>
        /// 道具掛接點陣列參考。用於物件綁定。
        /// </summary>
        private Dictionary<String, Hardpoint> _hpLookup = null;



        #region Accessors

        /// <summary>
        /// 取得或設定道具材質陣列。
        /// </summary>
        public Material[] Materials
        {
            // The live array is returned; edits made after the first material lookup are not
            // reflected in the cached dictionary.
            get
            {
                return _materials;
            }
            set
            {
                _materials = value;
            }
        }

        /// <summary>
        /// 取得或設定其它掛接點。
        /// </summary>
        public Hardpoint[] HpOthers
        {
            // The same caching rule as Materials applies here through HpLookup.
            get
            {
                return _hpOthers;
            }
            set
            {
                _hpOthers = value;
            }
        }

        #endregion

        #region Shadow

        /// <summary>
        /// 取得或設定啟用簡易陰影。
        /// </summary>
        public Boolean FlatMeshShadowEnabled
        {
            get
            {
                return _flatMeshShadowEnabled;
            }
            set
            {
                _flatMeshShadowEnabled = value;
            }
        }

        /// <summary>
        /// 取得或設定簡易陰影顏色。
        /// </summary>
        public Color FlatMeshShadowColor
        {
            get
            {
                return _flatMeshShadowColor;
            }
            set
            {
                _flatMeshShadowColor = value;
            }
        }

        /// <summary>
        /// 取得或設定簡易陰影貼圖 X 軸偏移。
        /// </summary>
        public Single FlatMeshShadowPosX
        {
            get
            {
                return _flatMeshShadowPosX;
            }
            set
            {
                _flatMeshShadowPosX = value;
            }
        }

        /// <summary>
        /// 取得或設定簡易陰影貼圖 Z 軸偏移。
        /// </summary>
        public Single FlatMeshShadowPosZ
        {
            get
            {
                return _flatMeshShadowPosZ;
            }
            set
            {
                _flatMeshShadowPosZ = value;
            }
        }

        #endregion

        /// <summary>
        /// 查詢道具材質陣列參考。
        /// </summary>
        private Dictionary<String, Material> MaterialLookup
        {
            get
            {
                // Built once and cached; later changes to Materials are ignored. Empty slots are
                // left out; a duplicate name throws on the first lookup.
                if (_materialLookup == null)
                {
                    // Filled only while _materialLookup is still null, so once per instance.
                    _materialLookup = new Dictionary<String, Material>();
                    Material[] arr = _materials;
                    // E.g. materials named {"Blade", null} yield one entry, keyed "Blade".
                    for (Int32 i = 0; i < arr.Length; i++)
                    {
                        Material mm = arr[i];
                        if (mm == null)
                        {
                            continue;
                        }
                        _materialLookup.Add(mm.name, mm);
                    }
                }
                return _materialLookup;
            }
        }

        /// <summary>
        ///	查詢指定材質是否存在於道具材質陣列中。
        /// </summary>
        /// <param name="materialName">材質名稱。</param>
        /// <returns>
        /// true 表示存在；false 則否。
        /// </returns>
        public Boolean HasMaterial(String materialName)
        {
            // Matches the name case-sensitively and ordinally; a null name throws
            // ArgumentNullException.
            return MaterialLookup.ContainsKey(materialName);
        }

        /// <summary>
        ///	取得指定材質從道具材質陣列中。
        /// </summary>
        /// <param name="materialName">材質名稱。</param>
        /// <returns>
        /// 材質; null 表示不存在。
        /// </returns>
        public Material GetMaterial(String materialName)
        {
            // A miss throws rather than returning null, so use HasMaterial first to test a name;
            // ItemCtrl.AlterMainMaterial relies on this throwing.
            Material matFound = TryGetMaterial(materialName);
            if (matFound == null)
            { 
                // Number 2 formats as "No material '{0}' found at '{1}'", with this info object as
                // the location.
                throw new ItemException(2, materialName, this);
            }
            return matFound;
        }

        private Material TryGetMaterial(String materialName)
        {
            Material matFound;
            // TryGetValue leaves matFound null on a miss.
            MaterialLookup.TryGetValue(materialName, out matFound);
            return matFound;
        }

        /// <summary>
        /// 查詢道具掛接點陣列參考。
        /// </summary>
        private Dictionary<String, Hardpoint> HpLookup
        {
            get
            {
                if (_hpLookup == null)
                {
                    // 組合所有掛接點
                    List<Hardpoint> displays = new List<Hardpoint>();
                    // Unlike CharPartInfo, there are no fixed hand or mount points; only _hpOthers
                    // feeds the lookup, and a null array makes AddRange throw
                    // ArgumentNullException.
                    displays.AddRange(_hpOthers);

                    _hpLookup = new Dictionary<String, Hardpoint>();
                    foreach (Hardpoint display in displays)
                    {
                        // Unset entries and hard points with no Hp object are skipped.
                        if (display == null || display.Hp == null)
                        {
                            continue;
                        }
                        // Keyed by the Hp object's name; two entries whose Hp objects share a name
                        // make Add throw ArgumentException.
                        _hpLookup.Add(display.Hp.name, display);
                    }
                }
                return _hpLookup;
            }
        }

        /// <summary>
        /// 查詢指定掛接點是否存在於道具掛接點陣列中。
        /// </summary>
        /// <param name="hpName">掛接點名稱。</param>
        /// <returns>
        /// true 表示存在；false 則否。
        /// </returns>
        public Boolean HasHp(String hpName)
        {
            return HpLookup.ContainsKey(hpName);
        }

        /// <summary>
        /// 取得指定掛接點從道具掛接點陣列中。
        /// </summary>
        /// <param name="hpName">掛接點名稱。</param>
        /// <returns>
        /// 掛接點; null 表示不存在。
        /// </returns>
        public Hardpoint GetHp(String hpName)
        {
            // Throws on a miss, so ItemCtrl.GetHp throws too; HasHp is the check that does not
            // throw.
            Hardpoint hpFound = TryGetHp(hpName);
            if (hpFound == null)
            { 
                // Number 1 formats as "No hard point '{0}' found at '{1}'".
                throw new ItemException(1, hpName, this);
            }
            return hpFound;
        }
        

        private Hardpoint TryGetHp(String hpName)
        {
            Hardpoint hpFound;
            // hpFound stays null when the name is absent.
            HpLookup.TryGetValue(hpName, out hpFound);
            return hpFound;
        }
    }
}
